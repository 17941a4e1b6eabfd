/*
 * Gives the shared PdfWebView the same native WebView setup as the file renderer: local file and
 * content access with scripts enabled, no cross-origin access from file pages, and touch events
 * kept from parent views.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AlviVio.Renderers.PdfWebView), typeof(AlviVio.Droid.PdfWebViewRenderer))]

namespace AlviVio.Droid
{
    public class PdfWebViewRenderer : WebViewRenderer
    {
        public PdfWebViewRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Settings are applied only when an element is being attached, not when NewElement is
            // null on detach.
            if (e.NewElement != null)
            {
                this.Control.Settings.AllowFileAccess = true;
                this.Control.Settings.AllowFileAccessFromFileURLs = true;
                this.Control.Settings.AllowUniversalAccessFromFileURLs = false;
                this.Control.Settings.AllowContentAccess = true;
                this.Control.Settings.JavaScriptEnabled = true;
            }
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {
            this.Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }
}
