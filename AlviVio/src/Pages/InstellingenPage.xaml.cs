/*
 * Builds a settings page in code with three table sections: login method, automatic logout, push
 * notifications and display theme. OnAppearing copies the current values from App and
 * App.CurrentUser into the widgets. The handlers then write each change back to App state,
 * SecureStorage and LocalPincodeModel. OnDisappearing stores the chosen theme, applies it after a
 * delay and rebuilds the main page when the theme changed. The page's IsBusy flag is the shared
 * guard: OnAppearing and StartLoadingData/StopLoadingData set and clear it, and every handler
 * returns early while it is true.
 */
using System;
using System.Threading.Tasks;

using AlviVio.Models;
using AlviVio.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlviVio.Mobile.Logging;
using static AlviVio.Utils.Utilities;
using AlviVio.Mobile.Web;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Plugin.PushNotification;
using System.Collections.Generic;
using System.Linq;
using AlviVio.Utils;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstellingenPage : ContentPage
    {
        /// <summary>
        /// True while FaceID is being set up (SetFaceIDFunction), so App.OnSleep neither logs out
        /// nor saves when the system prompt sends the app to the background.
        /// </summary>
        public static bool SetFaceIDAsLoginMethod;
        /// <summary>
        /// Minimum gap between two test-notification requests. The button handler checks it, and it
        /// also sets the re-enable timer (5 * 60 * 1000 = 300000 ms).
        /// </summary>
        private const int NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN = 5;

        /// <summary>
        /// The widget fields are assigned in InitializeComponent and later read by OnAppearing,
        /// OnDisappearing and the handlers.
        /// </summary>
        private Picker loginTypePicker;
        private Switch autoLogoutSwitch;
        private Switch notificatieSwitch;
        private Picker themePicker;
        private Button testNotificatieButton;
        private Label darkLightThemeLabel;
        /// <summary>
        /// Holds the three sections in the order they are added: login, notifications, other.
        /// </summary>
        private TableRoot TableViewRoot;

        public InstellingenPage()
        {
            // Calls the private code-built InitializeComponent below, so every widget field is set
            // before OnAppearing reads it.
            InitializeComponent();
        }

        /// <summary>
        /// The widgets are created in code, each wired here to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(BackgroundColorProperty, "ListviewBackgroundColor");

            loginTypePicker = CreatePicker("Kies een manier om in te loggen");
            loginTypePicker.SelectedIndexChanged += LoginTypePicker_SelectedIndexChanged;
            autoLogoutSwitch = CreateSwitch();
            autoLogoutSwitch.Toggled += AutoLogout_OnToggled;
            notificatieSwitch = CreateSwitch();
            notificatieSwitch.IsToggled = false;
            notificatieSwitch.Toggled += Notificaties_OnToggled;
            themePicker = CreatePicker("Kies een Weergavemodus");

            testNotificatieButton = new Button
            {
                IsVisible = true,
                Text = "Stuur een test-notificatie",
                Margin = new Thickness(5, 5)
            };
            testNotificatieButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
            testNotificatieButton.SetDynamicResource(BackgroundColorProperty, "Primary");
            testNotificatieButton.Clicked += TestNotificatieButton_Clicked;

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
        /// Children are added in parameter order, so the argument order is the left-to-right order
        /// in the row.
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
            // A dynamic resource rather than a fixed colour, so the row background follows a theme
            // change at runtime.
            row.SetDynamicResource(BackgroundColorProperty, backgroundKey);

            foreach (var child in children)
            {
                row.Children.Add(child);
            }

            return row;
        }

        private static StackLayout CreateInfoRow(Label label)
        {
            // Info rows share one look: the "Info" background and 10 units of padding on every
            // side.
            return CreateRow("Info", new Thickness(10), label);
        }

        private static Label CreateTitleLabel(string text)
        {
            // FillAndExpand takes the spare width, which pushes the picker that follows it to the
            // end of the row.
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
            // StartAndExpand claims the free space, so the on/off label and the switch after it
            // sit on the right.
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

        private static Label CreateOnOffLabel(Switch source, LayoutOptions horizontalOptions)
        {
            // "???" is only a placeholder; the two triggers below replace it with AAN or UIT from
            // the bound switch.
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
            // One trigger per switch state, so the label text follows every toggle, including ones
            // made in code.
            label.Triggers.Add(CreateToggledTrigger(source, "True", "AAN"));
            label.Triggers.Add(CreateToggledTrigger(source, "False", "UIT"));
            return label;
        }

        private static DataTrigger CreateToggledTrigger(Switch source, string value, string text)
        {
            // The binding's source is the given switch itself, so the trigger tracks that switch
            // and ignores the page's BindingContext.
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
            // Info text uses "LabelColor", while titles use "TitleColor".
            label.SetDynamicResource(Label.TextColorProperty, "LabelColor");
            return label;
        }

        private static Picker CreatePicker(string title)
        {
            // The text colour is fixed to white, while the title colour and background follow the
            // theme resources.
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
            // The on-colour and background come from theme resources; HorizontalOptions.End keeps
            // the switch at the row's end.
            toggle.SetDynamicResource(Switch.OnColorProperty, "SwitchIsOnColor");
            toggle.SetDynamicResource(BackgroundColorProperty, "Primary");
            return toggle;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handlers return while IsBusy, so showing the current values below runs none of them.
            IsBusy = true;

            // ItemsSource is rebuilt on every appearance. The order Wachtwoord, Pincode, FaceID
            // must match the indexes that LoginTypePicker_SelectedIndexChanged branches on.
            loginTypePicker.ItemsSource =
                new List<string> { "Wachtwoord", "Pincode", "FaceID / TouchID" };

            // The picker runs Wachtwoord, Pincode, FaceID; Geen (not remembered) shows the picker's title.
            loginTypePicker.SelectedIndex =
                App.CurrentUser.InlogType == UserInlogType.PINCode ? 1 : App.CurrentUser.InlogType == UserInlogType.FaceID ? 2 : (int)App.CurrentUser.InlogType - 1;
            // Setting these values raises Toggled, but IsBusy is still true, so the handlers
            // neither save anything nor register.
            autoLogoutSwitch.IsToggled = App.AutomatischUitloggenOpAchtergrond;
            // A chained assignment: the switch and the test button's enabled state both take
            // ReceivesNotifications.
            testNotificatieButton.IsEnabled = notificatieSwitch.IsToggled = App.CurrentUser.ReceivesNotifications;


            // Items are the enum names in declaration order, so SelectedIndex = (int)App.AppTheme
            // matches only when the enum values run 0, 1, 2… in that order.
            themePicker.ItemsSource =
                Enum.GetNames(typeof(Interfaces.Theme));

            // This replaces the explanatory text given in InitializeComponent with the name of the
            // current UserAppTheme.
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

            themePicker.SelectedIndex =
                (int)App.AppTheme;
            // Cleared only after all values are shown, so later user changes reach the handlers.
            IsBusy = false;
        }

        protected override async void OnDisappearing()
        {
            // Read before App.AppTheme is overwritten below; otherwise the comparison would always
            // be false.
            bool hasToRestartAfterChange =
                (int)App.AppTheme != this.themePicker.SelectedIndex;

            Log.WriteLine("INSTELLINGEN",
                $"Going to change:" +
                $"Enum.GetNames(typeof(Interfaces.Theme))[this.themePicker.SelectedIndex] '{Enum.GetNames(typeof(Interfaces.Theme))[this.themePicker.SelectedIndex]}'");


            Log.WriteLine("INSTELLINGEN",
                $"hasToRestartAfterChange '{hasToRestartAfterChange}'");

            // The picker index is cast straight back to the enum. SecureStorage keeps the enum
            // name in upper case.
            App.AppTheme = (Interfaces.Theme)this.themePicker.SelectedIndex;
            await SecureStorage.SetAsync(App.AppKeys.THEME_MODE, App.AppTheme.ToString().ToUpperInvariant());

            // The theme is applied only after waiting 5000 ms, while the page is already going
            // away.
            await Task.Delay(5000);

            ((App)App.Current).SetTheme(App.AppTheme);

            // Both conditions are needed: an unchanged theme does not rebuild the UI, and a main
            // page other than AppContainer is left alone.
            if (hasToRestartAfterChange && App.Current.MainPage is AppContainer)
            {
                // Replacing the main page rebuilds the UI so pages that are already built pick up
                // the new theme; after Afmelden the login page stays.
                App.Current.MainPage = new AppContainer();


            }

            // Called only after the awaits above, so base.OnDisappearing runs after the delay and
            // the theme change.
            base.OnDisappearing();
        }

        public async void Notificaties_OnToggled(object sender, ToggledEventArgs tea)
        {
            if (IsBusy) return;
            try
            {
                // Stays null if the server call fails. That null is what triggers the exception at
                // the end of the try block.
                IPushRegistration registration = null;
                // The user's choice is stored before any check; when the simulator check or
                // registration below throws, the catch turns it off with the switch.
                App.CurrentUser.ReceivesNotifications = tea.Value;
                if (DeviceInfo.DeviceType == DeviceType.Virtual) throw new Exception("No notifications on the simulator!");
                if (App.CurrentUser.ReceivesNotifications) // De gebruiker wil notificaties
                {
                    StartLoadingData("Aanmelden voor notificaties");

                    // Platform push registration starts before the server registration that uses
                    // App.DevicePushNotificationToken.
                    CrossPushNotification.Current.RegisterForPushNotifications();

                    // The per-user flag key is the username plus "-PUSH"; the off branch and the
                    // catch remove the same key.
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "true");

                    // A null result means the server registration failed. It picks the red toast
                    // here and leads to the throw below.
                    registration = await App.CurrentUser.RegisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);

                    var message = registration == null ?
                        "Het registreren voor notificaties is mislukt. Probeer het nogmaals."
                        :
                        "Het registreren voor notificaties is gelukt.";

                    UserDialogs.Instance.Toast(new ToastConfig(message)
                    {
                        MessageTextColor = Color.White,
                        BackgroundColor = Color.FromHex(registration == null ? HexColors.Afgekeurd : HexColors.Goedgekeurd),
                        Position = ToastPosition.Bottom,
                        Duration = App.TOAST_TIME_IN_SECONDS
                    });

                    // The test button is enabled right away, even before the null check below; on
                    // failure the catch disables it again.
                    this.testNotificatieButton.IsEnabled = true;
                }
                else // De gebruiker wil het niet
                {
                    StartLoadingData("Afmelden voor notificaties");

                    // The flag is removed before the server call, so the stored choice is off even
                    // if unregistering fails.
                    SecureStorage.Remove(App.CurrentUser.Username + "-PUSH");

                    // Unregistering also returns null on failure, which takes the same
                    // throw-and-reset path as a failed registration.
                    registration = await App.CurrentUser.UnregisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);

                    var message = registration == null ?
                        "Het afmelden voor notificaties is mislukt. Probeer het nogmaals."
                        :
                        "Het afmelden voor notificaties is gelukt. U ontvangt geen notificaties meer voor deze gebruiker.";

                    UserDialogs.Instance.Toast(new ToastConfig(message)
                    {
                        MessageTextColor = Color.White,
                        BackgroundColor = Color.FromHex(registration == null ? HexColors.Afgekeurd : HexColors.Goedgekeurd),
                        Position = ToastPosition.Bottom,
                        Duration = App.TOAST_TIME_IN_SECONDS
                    });

                    this.testNotificatieButton.IsEnabled = false;
                }

                // One check covers both branches. On failure the user sees the result toast and
                // then, from the catch, a second toast with this message.
                if (registration == null) throw new Exception("Registreren voor notificaties mislukt");
            }
            catch (Exception e)
            {
                // The exception message is logged as the tag and the stack trace as the text.
                Log.WriteLine(e.Message, e.StackTrace);
                UserDialogs.Instance.Toast(new ToastConfig(e.Message)
                {
                    MessageTextColor = Color.White,
                    BackgroundColor = Color.FromHex(HexColors.Verwijdert),
                    Position = ToastPosition.Bottom,
                    Duration = App.TOAST_TIME_IN_SECONDS
                });
                // Setting IsToggled here raises Toggled again; the IsBusy guard at the top only
                // stops that re-entry while loading is still active, so the choice and the stored
                // flag are turned off here.
                App.CurrentUser.ReceivesNotifications = false;
                SecureStorage.Remove(App.CurrentUser.Username + "-PUSH");
                this.notificatieSwitch.IsToggled = false;
                this.testNotificatieButton.IsEnabled = false;
            }
            finally
            {
                // Runs on every path. For the simulator throw, no loading dialog was shown, yet
                // HideLoading is still called and IsBusy is cleared.
                StopLoadingData();
            }
        }

        public async void TestNotificatieButton_Clicked(object? sender, EventArgs args)
        {
            // Ignored while another operation holds IsBusy, and always on a simulator, matching
            // the check in Notificaties_OnToggled.
            if (IsBusy || DeviceInfo.DeviceType == DeviceType.Virtual) return;

            // Example: a request 3 minutes ago plus 5 minutes is still after now, so a toast is
            // shown and nothing is sent.
            if (App.LastRequestedNotification.AddMinutes(NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN) > DateTime.Now)
            {
                UserDialogs.Instance.Toast(new ToastConfig(
                        $"Het versturen van een test-notificatie kan eens in de {NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN} minuten.") {
                        MessageTextColor = Color.White,
                        BackgroundColor = Color.FromHex(HexColors.Gewijzigd),
                        Position = ToastPosition.Bottom,
                        Duration = App.TOAST_TIME_IN_SECONDS
                    });
                return;
            }

            // DisplayAlert returns true only for "OK"; "Annuleren" ends the method with nothing
            // sent.
            if (await DisplayAlert("Test-Notificatie",
                "Door op 'OK' te drukken, wordt er een test-notificatie naar dit apparaat gestuurd. " +
                "\nDeze notificatie gaat naar alle apparaten die geregistreerd zijn voor notificaties met dit account." +
                "\nHet kan enkele minuten duren voordat deze aankomt.", "OK", "Annuleren"))
            {
                StartLoadingData("Notificatie aanvragen");

                // Unregistering and then registering again refreshes the server registration with
                // the current token before the test is requested.
                await App.CurrentUser.UnregisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                await App.CurrentUser.RegisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                // The result is a plain string; only a result containing "=OK" counts as success.
                string notificatieResultaat = await App.CurrentUser.RequestNotificatie(Device.RuntimePlatform);

                // Loading stops before any dialog, so IsBusy is already false when the confirm
                // dialog below appears.
                StopLoadingData();

                if(notificatieResultaat.Contains("=OK"))
                {
                    //*** Update de laatste melding tijd en registreer naar verstrijken deze tijd opnieuw ***//
                    UserDialogs.Instance.Toast(new ToastConfig($"Er is een testnotificatie aangemaakt voor gebruiker {App.CurrentUser.Naam}. Deze wordt binnen een paar minuten verstuurd")
                    {
                        MessageTextColor = Color.White,
                        BackgroundColor = Color.FromHex(HexColors.Goedgekeurd),
                        Position = ToastPosition.Bottom,
                        Duration = App.TOAST_TIME_IN_SECONDS
                    });

                    // Saved both in memory and in SecureStorage in a fixed "yyyy-MM-dd HH:mm:ss"
                    // format, so the cooldown survives a restart.
                    App.LastRequestedNotification = DateTime.Now;
                    this.testNotificatieButton.IsEnabled = false;

                    await SecureStorage.SetAsync(App.AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP, App.LastRequestedNotification.ToString("yyyy-MM-dd HH:mm:ss"));

                    // A fire-and-forget timer: after 300000 ms the button is re-enabled on the
                    // main thread, with nothing to cancel it.
                    WaitAndExecute(NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN * 60 * 1000, () => this.testNotificatieButton.IsEnabled = true);
                }
                else if(await DisplayAlert("Testnotificatie", 
                                            "Het maken van een notificatie is mislukt: " + notificatieResultaat.Substring(1, notificatieResultaat.Length - 1) + ". Wilt u opnieuw registreren voor notificaties?", "Opnieuw registreren", "Annuleren"))
                {
                    StartLoadingData("Opnieuw registreren voor notificaties");

                    // Writes "false" and then "true", so after these two lines the stored flag is
                    // "true".
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "false");
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "true");

                    await App.CurrentUser.UnregisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                    await App.CurrentUser.RegisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);

                    // Stores LastRequestedNotification again, a value this path does not change,
                    // so the cooldown does not reset after re-registering.
                    await SecureStorage.SetAsync(App.AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP, App.LastRequestedNotification.ToString("yyyy-MM-dd HH:mm:ss"));

                    StopLoadingData();
                }
            }
        }

        public async void LoginTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(IsBusy) return;

            // Index 0 is Wachtwoord, 1 is Pincode and 2 is FaceID, as set in OnAppearing.
            int loginTypeIndex = loginTypePicker.SelectedIndex;
            // A restored session has no password in memory to store encrypted for PIN or FaceID.
            if (loginTypeIndex > 0 && App.CurrentUser.Password == null)
            {
                UserDialogs.Instance.Alert("Log opnieuw in om deze manier van inloggen in te stellen.", "Inlogmethode instellen mislukt", "OK");
                return;
            }
            // Leaving FaceID for any index other than Pincode deletes the stored local entry. The
            // Pincode path replaces the entry itself, but only after a successful check.
            if (App.canUseBiometricAuthentication && App.CurrentUser.InlogType == UserInlogType.FaceID && loginTypeIndex != 1) // Verwijder opgeslagen pincode en wachtwoord 
            {
                LocalPincodeModel.DeleteUser(App.CurrentUser.Username);
            }

            // Index 0 acts only when the user is not already a password user, so reselecting
            // Wachtwoord does nothing.
            if (loginTypeIndex == 0 && App.CurrentUser.InlogType != UserInlogType.Wachtwoord) // E-mail en wachtwoord invoeren
            {
                // Picker positions are zero-based while UserInlogType is compared one-based, so
                // index 0 maps to Wachtwoord (value 1).
                App.CurrentUser.InlogType = (this.loginTypePicker.SelectedIndex + 1) == (int)UserInlogType.Wachtwoord ? UserInlogType.Wachtwoord : UserInlogType.Geen;
                // Remembered as a password user: the login page asks for the password, so none is kept.
                LocalPincodeModel.DeleteUser(App.CurrentUser.Username);
                // The entry is stored with an empty password and DUMMY_DEVICE_ID as the second
                // argument, where the PIN path passes the entered code.
                LocalPincodeModel.AddUser(new LocalPincodeModel { Gebruikersnaam = App.CurrentUser.Username, Wachtwoord = "", LastLogin = App.CurrentUser.LoginTimeStamp, LoginType = UserInlogType.Wachtwoord }, App.AppKeys.DUMMY_DEVICE_ID);
            }
            else if (loginTypeIndex == 1) // Pincode
            {
                // Both results are discarded here; failures show their own messages inside the
                // called methods.
                await RegisterForPincodeAsync();
            }
            else if (loginTypeIndex == 2) // FaceID
            {
                await SetFaceIDFunction();
            }
        }

        private async Task<int> RegisterForPincodeAsync()
        {
            // Returns -1 on every failure or cancel and 1 on success.
            if (IsBusy) return - 1;
            // Built before the prompts, but stored only after both codes match.
            LocalPincodeModel pincodeModel = new LocalPincodeModel()
            {
                Gebruikersnaam = App.CurrentUser.Username,
                Wachtwoord = App.CurrentUser.Password,
                LastLogin = App.CurrentUser.LoginTimeStamp,
                LoginType = UserInlogType.PINCode
            };

            // The first prompt uses a visible numeric keyboard; the check prompt below masks its
            // input.
            var promptResult = await UserDialogs.Instance.PromptAsync(
                    "Geef een pincode op om mee in te loggen. Kies een getal van minimaal 6 cijfers.",
                    "Pincode instellen", "OK", "Annuleren", "XX XX XX", InputType.Number);

            // Cancelling the first prompt returns without any change, so the picker keeps showing
            // Pincode.
            if (!promptResult.Ok || string.IsNullOrEmpty(promptResult.Text)) return -1;
            // Only the length is checked against AantalCijfers; digits are left to the numeric
            // input type.
            if(promptResult.Text.Length < LocalPincodeModel.AantalCijfers)
            {
                UserDialogs.Instance.Alert("Een pincode moet uit minimaal 6 cijfers bestaan.", "Pincode instellen mislukt", "OK");
                return -1;
            }

            var promptCheckResult = await UserDialogs.Instance.PromptAsync("Geef de zojuist ingestelde pincode op", "Pincode controleren", "OK", "Annuleren", "XX XX XX", InputType.NumericPassword);

            if (!promptCheckResult.Ok || string.IsNullOrEmpty(promptCheckResult.Text))
            {
                // Setting the index raises SelectedIndexChanged with IsBusy false. Its index-0
                // branch then makes the user a Wachtwoord user, unless they already are one.
                loginTypePicker.SelectedIndex = 0;
                return -1;
            }

            int result = -1;
            string message = "De twee opgegeven pincodes komen niet overeen. Probeer nogmaals de pincode in te stellen";
            
            // A plain ordinal string compare: "123456" and "123 456" count as different.
            if(promptCheckResult.Text.Equals(promptResult.Text)) 
            {
                // Delete-then-add leaves exactly one entry for the username, now holding the PIN
                // as its second argument.
                LocalPincodeModel.DeleteUser(App.CurrentUser.Username);
                LocalPincodeModel.AddUser(pincodeModel, promptResult.Text);
                App.CurrentUser.InlogType = UserInlogType.PINCode;
                result = 1;
                message = "Voor gebruiker " + App.CurrentUser.Username + " is een pincode ingesteld op dit toestel.";
            }

            // The colour repeats the equality check, so green goes exactly with result = 1.
            UserDialogs.Instance.Toast(new ToastConfig(message)
            {
                MessageTextColor = Color.White,
                BackgroundColor = Color.FromHex(promptResult.Text.Equals(promptCheckResult.Text) ? HexColors.Goedgekeurd : HexColors.Afgekeurd),
                Position = ToastPosition.Bottom,
                Duration = App.TOAST_TIME_IN_SECONDS
            });

            return result;
        }

        private void OnLoginTypePickerSelectionChanged(object sender, EventArgs e)
        {
        }

        public async void AutoLogout_OnToggled(object sender, ToggledEventArgs e)
        {
            if (IsBusy) return;
            // Applied in memory at once and saved as the bool's text, "True" or "False".
            App.AutomatischUitloggenOpAchtergrond = e.Value;
            await SecureStorage.SetAsync(App.AppKeys.AUTOMATISCH_UITLOGGEN_BOOL, e.Value.ToString());
        }

        //Inloggen met FaceID aanzetten
        public async Task<int> SetFaceIDFunction()
        {
            // Also returns -1 when biometrics are unavailable. The caller ignores that result, so
            // the picker keeps showing FaceID.
            if (IsBusy || !App.canUseBiometricAuthentication)
                return -1;

            // Set before the system prompt, which can send the app to the background.
            InstellingenPage.SetFaceIDAsLoginMethod = true;

            var request = new AuthenticationRequestConfiguration("FaceID of TouchID instellen", "Instellen inloggen met FaceID of TouchID");
            // AuthenticateAsync shows the platform's FaceID/TouchID prompt; only an authenticated
            // result continues.
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            if (!result.Authenticated)
            {
                // Cleared on a failed prompt as well, so a cancel does not leave App.OnSleep
                // suppressed.
                InstellingenPage.SetFaceIDAsLoginMethod = false;
                return -1;
            }

            // The current password is kept with the FaceID entry;
            // LoginTypePicker_SelectedIndexChanged refuses this path when it is null.
            var user = new LocalPincodeModel();
            user.Gebruikersnaam = App.CurrentUser.Username;
            user.Wachtwoord = App.CurrentUser.Password;
            user.LastLogin = App.CurrentUser.LoginTimeStamp;
            user.LoginType = UserInlogType.FaceID;

            //Als we het nog hebben staan, eerst verwijderen
            LocalPincodeModel.DeleteUser(App.CurrentUser.Username);

            //Opnieuw een login maken
            LocalPincodeModel.AddUser(user, App.AppKeys.DUMMY_DEVICE_ID);

            // The in-memory type is set only after the local entry is written.
            App.CurrentUser.InlogType = UserInlogType.FaceID;

            UserDialogs.Instance.Toast(new ToastConfig($"Gebruiker '{App.CurrentUser.Username}' kan inloggen met FaceID of TouchID")
            {
                MessageTextColor = Xamarin.Forms.Color.White,
                BackgroundColor = Xamarin.Forms.Color.FromHex(Utilities.HexColors.Goedgekeurd),
                Position = ToastPosition.Bottom,
                Duration = App.TOAST_TIME_IN_SECONDS,
            });

            InstellingenPage.SetFaceIDAsLoginMethod = false;

            // 2 is the same value as the FaceID picker index.
            return 2;
        }
        
        private void StartLoadingData(string msg = null)
        {
            // A null or empty message falls back to "Laden...".
            UserDialogs.Instance.ShowLoading(string.IsNullOrEmpty(msg) ? "Laden..." : msg);
            // Setting IsBusy makes every handler on the page ignore input until StopLoadingData.
            this.IsBusy = true;
        }

        private void StopLoadingData()
        {
            // IsBusy is cleared before the dialog hides; every handler tests only IsBusy.
            this.IsBusy = false;
            UserDialogs.Instance.HideLoading();
        }

        private async void WaitAndExecute(int milliseconds, Action actie)
        {
            await Task.Delay(milliseconds);
            // Posts the action to the main thread, so it can touch widgets wherever the delay
            // resumes.
            Device.BeginInvokeOnMainThread(actie);
        }
    }
}
