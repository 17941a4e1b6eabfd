using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TijdregistratieWerknemerPage : ContentPage
    {
        /// <summary>
        /// Each group in the list gets this header; the template factory runs once per header cell,
        /// so every group gets its own label instance.
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Padding = new Thickness(25, 8, 0, 5),
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");
                // Dynamic resources follow theme changes at runtime; a missing key leaves the
                // default colour.
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
                headerLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");

                // Header cells must be cells, not bare views.
                return new ViewCell { View = headerLabel };
            });
        }
    }
}
