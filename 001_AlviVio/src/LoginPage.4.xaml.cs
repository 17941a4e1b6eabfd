using System;
using Xamarin.Forms;

namespace AlviVio
{
    public partial class LoginPage : ContentPage
    {
        private DataTemplate CreateUserTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var forgetUserItem = new MenuItem
                {
                    Text = "Vergeet gebruiker",
                    IsDestructive = true
                };
                forgetUserItem.Clicked += OnRemoveUserFromDevice;
                // The swipe handler gets the user name as CommandParameter, so it knows which
                // remembered user to forget; it is not given the row object itself.
                forgetUserItem.SetBinding(MenuItem.CommandParameterProperty, "Gebruikersnaam");
                cell.ContextActions.Add(forgetUserItem);

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(15, 15),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = new Color(1, 1, 1, 0.13333334028720856)
                };
                // Rows with login type "0" drop the translucent white background. They also get
                // the alternate last-login text below, so they read as an entry for logging in as
                // someone else.
                rowLayout.Triggers.Add(CreateLoginTypeTrigger(typeof(StackLayout), "0", VisualElement.BackgroundColorProperty, new Color(1, 1, 1, 0)));

                var iconLabel = new Label
                {
                    Text = "\uF234",
                    FontFamily = "FAS",
                    FontSize = 35,
                    Padding = new Thickness(0, 0, 5, 0)
                };
                iconLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
                // Icon glyphs come from the "FAS" font. Login types 1 to 3 swap the default icon,
                // and type 0 keeps it.
                iconLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "3", Label.TextProperty, "\uF00A"));
                iconLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "1", Label.TextProperty, "\uF13E"));
                iconLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "2", Label.TextProperty, "\uE595"));
                rowLayout.Children.Add(iconLabel);

                var textLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var userNameLabel = new Label
                {
                    FontSize = 17,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center
                };
                userNameLabel.SetBinding(Label.TextProperty, "Gebruikersnaam");
                userNameLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
                userNameLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "0", Label.FontSizeProperty, 17d));
                textLayout.Children.Add(userNameLabel);

                var lastLoginLabel = new Label
                {
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The colons in the time are escaped so they print as literal separators. Day and
                // month names follow the current culture.
                lastLoginLabel.SetBinding(Label.TextProperty, new Binding("LastLogin", stringFormat: "{0:dddd dd MMM yyyy, HH\\:mm\\:ss}"));
                lastLoginLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
                // This replaces the formatted LastLogin text for type "0" rows.
                lastLoginLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "0", Label.TextProperty, "Log in als een andere gebruiker"));
                textLayout.Children.Add(lastLoginLabel);

                rowLayout.Children.Add(textLayout);
                cell.View = rowLayout;
                return cell;
            });
        }

        /// <summary>
        /// The value is compared with the bound LoginType as the string given, so each call passes
        /// "0" to "3" as a string. A DataTrigger converts the bound value before comparing, and any
        /// unmatched type keeps the default set on the element.
        /// </summary>
        private static DataTrigger CreateLoginTypeTrigger(Type targetType, string loginType, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("LoginType"),
                Value = loginType
            };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
