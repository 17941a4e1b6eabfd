// Stand-in for Android's views (Android.Views, Android.Widget, Android.Webkit, autofill): only the
// members the head calls. The views keep what they are set to, so the phone's screen can show it.
using System;
using System.IO;

namespace Android.Views
{
    public enum ImportantForAutofill { Auto = 0, Yes = 1 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public sealed class MotionEvent : Java.Lang.Object { }

    public class View : Java.Lang.Object
    {
        public IViewParent Parent { get; internal set; }

        // True when the view handles the touch.
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;
    }

    public abstract class ViewGroup : View, IViewParent
    {
        // Set by a child that keeps its touches (e.g. scrolling inside a web view), up the whole chain.
        public bool DisallowIntercept { get; private set; }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }
    }
}

namespace Android.Views.Autofill
{
    // The phone's autofill service: Commit ends the autofill context, so the service may offer to
    // save what the fields with autofill hints hold.
    public sealed class AutofillManager : Java.Lang.Object
    {
        public int Commits { get; private set; }
        public void Commit() => Commits++;
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public Android.Views.ImportantForAutofill ImportantForAutofill { get; set; }
        public string[] AutofillHints { get; private set; }
        public void SetAutofillHints(params string[] autofillHints) => AutofillHints = autofillHints;
    }
}

namespace Android.Webkit
{
    public sealed class WebSettings
    {
        public bool AllowFileAccess { get; set; }  // off by default from Android 11 on
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        string html;

        public void LoadUrl(string url) { Url = url; html = null; }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; html = data; }

        // It scrolls and zooms what it shows.
        public override bool DispatchTouchEvent(Android.Views.MotionEvent e) => true;

        // What the view shows: a file is read when it is drawn, with the settings it has then.
        public override string ToString()
        {
            if (html != null) return $"html ({html.Length} tekens)";
            if (Url == null || !Uri.TryCreate(Url, UriKind.Absolute, out var uri) || !uri.IsFile) return Url ?? "(leeg)";
            if (!Settings.AllowFileAccess) return Url + " (net::ERR_ACCESS_DENIED)";
            return File.Exists(uri.LocalPath) ? $"{Url} ({new FileInfo(uri.LocalPath).Length} bytes)" : Url + " (net::ERR_FILE_NOT_FOUND)";
        }
    }
}
