using System;
using System.Threading.Tasks;

using AlviVio.Helpers;
using AlviVio.Models;
using AlviVio.Screen;
using AlviVio.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstellingenPage : ContentPage
    {
        public InstellingenPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The widgets are created in code; the Clicked handler at the bottom is never attached
        /// here, and the test button starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(BackgroundColorProperty, "ListviewBackgroundColor");

            loginTypePicker = CreatePicker("Kies een manier om in te loggen");
            autoLogoutSwitch = CreateSwitch();
            notificatieSwitch = CreateSwitch();
            notificatieSwitch.IsToggled = false;
            themePicker = CreatePicker("Kies een Weergavemodus");

            testNotificatieButton = new Button
            {
                IsVisible = false,
                Text = "Stuur een test-notificatie",
                Margin = new Thickness(5, 5)
            };
            testNotificatieButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
            testNotificatieButton.SetDynamicResource(BackgroundColorProperty, "Primary");

            darkLightThemeLabel = CreateInfoLabel(
                "Kies hiermee of de app opstart in de donkere weergave, de lichte weergave of met de systeeminstellingen.");

            var autoLogoutRow = CreateRow("Primary", new Thickness(15, 5),
                CreateSwitchLabel("Automatisch uitloggen"),
                CreateOnOffLabel(autoLogoutSwitch, LayoutOptions.Center),
                autoLogoutSwitch);
            autoLogoutRow.Margin = new Thickness(0, 15, 0, 0);

            var loginSection = new TableSection("Inloggen / Uitloggen")
            {
                new ViewCell
                {
                    View = CreateRow("Primary", new Thickness(5, 5),
                        CreateTitleLabel("Inloggen met "),
                        loginTypePicker)
                },
                new ViewCell
                {
                    View = CreateInfoRow(CreateInfoLabel(
                        "U kunt inloggen met alleen uw wachtwoord, pincode of met FaceID / TouchID (mits uw toestel dit ondersteunt). Bovenstaand kunt u deze mogelijkheden kiezen"))
                },
                new ViewCell { View = autoLogoutRow },
                new ViewCell
                {
                    View = CreateInfoRow(CreateInfoLabel(
                        "Met deze optie wordt u automatisch uitgelogd als u de app verlaat"))
                }
            };

            var notificationSection = new TableSection("Ontvangen van notificaties")
            {
                new ViewCell
                {
                    View = CreateRow("Primary", new Thickness(15, 5),
                        CreateSwitchLabel("Notificaties:"),
                        CreateOnOffLabel(notificatieSwitch, LayoutOptions.Fill),
                        notificatieSwitch)
                },
                new ViewCell
                {
                    View = CreateInfoRow(CreateInfoLabel(
                        "Hiermee ontvangt u push-notificaties (berichtjes) als er bijvoorbeeld een nieuwe loonstrook in uw dossier is gezet."))
                },
                new ViewCell { View = testNotificatieButton }
            };

            var otherSection = new TableSection("Overige instellingen")
            {
                new ViewCell
                {
                    View = CreateRow("Primary", new Thickness(5, 5),
                        CreateTitleLabel("Weergavemodus"),
                        themePicker)
                },
                new ViewCell { View = CreateInfoRow(darkLightThemeLabel) }
            };

            TableViewRoot = new TableRoot
            {
                loginSection,
                notificationSection,
                otherSection
            };

            Content = new TableView
            {
                Intent = TableIntent.Settings,
                HasUnevenRows = true,
                Root = TableViewRoot
            };
        }

        /// <summary>
        /// Children are added in the given order, so the label comes first and the picker or switch
        /// follows it.
        /// </summary>
        private static StackLayout CreateRow(string backgroundKey, Thickness padding, params View[] children)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Padding = padding
            };
            row.SetDynamicResource(BackgroundColorProperty, backgroundKey);

            foreach (var child in children)
            {
                row.Children.Add(child);
            }

            return row;
        }

        private static StackLayout CreateInfoRow(Label label)
        {
            return CreateRow("Info", new Thickness(10), label);
        }

        private static Label CreateTitleLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 15
            };
            label.SetDynamicResource(Label.TextColorProperty, "TitleColor");
            return label;
        }

        private static Label CreateSwitchLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 15
            };
            label.SetDynamicResource(Label.TextColorProperty, "TitleColor");
            return label;
        }

        /// <summary>
        /// Shows AAN or UIT next to a switch; the triggers compare IsToggled with "True" and
        /// "False", and "???" stays only until one of them matches.
        /// </summary>
        private static Label CreateOnOffLabel(Switch source, LayoutOptions horizontalOptions)
        {
            var label = new Label
            {
                Text = "???",
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(3, 5, 10, 5),
                FontSize = 15
            };
            label.SetDynamicResource(Label.TextColorProperty, "TitleColor");
            label.Triggers.Add(CreateToggledTrigger(source, "True", "AAN"));
            label.Triggers.Add(CreateToggledTrigger(source, "False", "UIT"));
            return label;
        }

        private static DataTrigger CreateToggledTrigger(Switch source, string value, string text)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsToggled", source: source),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = text });
            return trigger;
        }

        private static Label CreateInfoLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                FontAttributes = FontAttributes.None,
                FontSize = 15
            };
            label.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            return label;
        }

        private static Picker CreatePicker(string title)
        {
            var picker = new Picker
            {
                Title = title,
                FontAttributes = FontAttributes.Italic,
                TextColor = Color.White
            };
            picker.SetDynamicResource(Picker.TitleColorProperty, "TitleColor");
            picker.SetDynamicResource(BackgroundColorProperty, "Primary");
            return picker;
        }

        private static Switch CreateSwitch()
        {
            var toggle = new Switch
            {
                HorizontalOptions = LayoutOptions.End
            };
            toggle.SetDynamicResource(Switch.OnColorProperty, "SwitchIsOnColor");
            toggle.SetDynamicResource(BackgroundColorProperty, "Primary");
            return toggle;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The items are loaded here rather than in the constructor, so the stored selection is
            // applied again each time the page is shown.
            loginTypePicker.ItemsSource =
                EnumHelper.GetDescriptions(typeof(Models.LoginType));
            loginTypePicker.OnPropertyChanged();

            // The stored login type is cast to an index, so LoginType values must run from zero in
            // the same order as the descriptions given to the picker.
            loginTypePicker.SelectedIndex =
                (int)Helpers.Settings.GetLoginType();


            themePicker.ItemsSource =
                EnumHelper.GetDescriptions(typeof(AppTheme));
            themePicker.OnPropertyChanged();

            // This label shows the current theme setting instead of its help text; if UserAppTheme
            // has none of these three values, the label keeps its earlier text.
            if (App.Current.UserAppTheme == OSAppTheme.Unspecified)
            {
                this.darkLightThemeLabel.Text = "OSAppTheme.Unspecified";
            }
            else if (App.Current.UserAppTheme == OSAppTheme.Dark)
            {
                this.darkLightThemeLabel.Text = "OSAppTheme.Dark";
            }
            else if (App.Current.UserAppTheme == OSAppTheme.Light)
            {
                this.darkLightThemeLabel.Text = "OSAppTheme.Light";
            }

            // Set after ItemsSource, because a selected index only refers to an item once the list
            // has been filled.
            themePicker.SelectedIndex =
                (int)Helpers.Settings.GetTheme();
        }

        protected override async void OnDisappearing()
        {
            // Computed before SetTheme stores the new index; after that call the stored theme and
            // the picker would always match and no restart would happen.
            bool hasToRestartAfterChange =
                (int)Helpers.Settings.GetTheme() != this.themePicker.SelectedIndex;

            DebugHelper.WriteAppCenterLogs("INSTELLINGEN",
                $"Going to change:" +
                $"EnumHelper.GetDescriptions(typeof(AppTheme))[this.themePicker.SelectedIndex] '{EnumHelper.GetDescriptions(typeof(AppTheme))[this.themePicker.SelectedIndex]}'");


            DebugHelper.WriteAppCenterLogs("INSTELLINGEN",
                $"hasToRestartAfterChange '{hasToRestartAfterChange.ToString()}'");

            Helpers.Settings.SetTheme(
                this.themePicker.SelectedIndex);

            // The saved theme is applied to the app only after this five-second wait, and because
            // the method is async void, base.OnDisappearing below runs after the wait too, not
            // when the page leaves.
            await Task.Delay(5000);

            // The picker index is cast straight to OSAppTheme, so the AppTheme description order
            // must match OSAppTheme's values for the chosen theme to be the one applied.
            App.Current.UserAppTheme = (OSAppTheme)this.themePicker.SelectedIndex;

            if (hasToRestartAfterChange)
            {
                // Replacing the main page rebuilds the UI so pages that are already built pick up
                // the new theme.
                App.Current.MainPage = new MainMasterPage();


            }

            base.OnDisappearing();
        }

        private void testNotificatieButton_Clicked(object sender, EventArgs e)
        {
            Notification.SetLocalNotification(-11, "Testy", "Lorem Ipsum.");
        }
    }
}
