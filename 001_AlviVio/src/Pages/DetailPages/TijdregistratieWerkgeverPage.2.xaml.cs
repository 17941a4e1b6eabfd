using AlviVio.Layouts;
using AlviVio.Services.Classes.ApiServices;
using AlviVio.Services.Classes.SortServices;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages.DetailPages
{
    public partial class TijdregistratieWerkgeverPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(25, 8, 0, 5),
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                };
                // "Header" is resolved against each group object, so every group type shown here
                // needs a Header property.
                headerLabel.SetBinding(Label.TextProperty, "Header");
                // Dynamic resources follow the theme, so the header colours change when
                // "TitleColor" or "Primary" is replaced at runtime, without rebuilding the list.
                headerLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
                headerLayout.Children.Add(headerLabel);

                // The list expects a cell as a header template, so the layout is wrapped in a
                // ViewCell.
                return new ViewCell { View = headerLayout };
            });
        }
    }

}
