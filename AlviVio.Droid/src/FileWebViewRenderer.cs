/*
 * Configures the native WebView behind the shared FileWebView to load local files and content URIs
 * and run scripts, while keeping file pages from reaching other origins, and keeps parent views
 * from taking its touch gestures.
 */
using Android.Content;
using AlviVio.Droid;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;

[assembly: ExportRenderer(typeof(AlviVio.Renderers.FileWebView), typeof(AlviVio.Droid.FileWebViewRenderer))]


namespace AlviVio.Droid
{
    public class FileWebViewRenderer : WebViewRenderer
    {
        public FileWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.AllowContentAccess = true;
                Control.Settings.JavaScriptEnabled = true;
            }
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {           
            // Asking the parent not to intercept stops an enclosing scroll view from taking over
            // drags, so they stay in the page.
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
