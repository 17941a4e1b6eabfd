/*
 * A WebView subclass with no members of its own; it only provides a separate type.
 */
using Xamarin.Forms;

namespace AlviVio.Renderers
{
    public class PdfWebView : WebView
    {
    }
}
