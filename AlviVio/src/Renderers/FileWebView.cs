/*
 * A WebView subclass that adds a bindable string Uri property, null by default, so pages can set
 * or bind it in XAML.
 */
using Xamarin.Forms;

namespace AlviVio.Renderers
{
    public class FileWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(FileWebView),
            defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
