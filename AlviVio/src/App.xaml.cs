/*
 * Runs the application lifecycle: it loads settings from SecureStorage, applies a light, dark or
 * system theme, restores or logs out the signed-in user as the app goes to the background and
 * comes back, and routes push notifications and app links to portal screens and dialogs. GetData
 * fills the static settings fields that OnStart, OnSleep and OnResume then read. SetTheme and the
 * ThemeModeChanged subscription keep the applied theme and its stored choice in step. Every push
 * event that carries data goes through OnNotificatieOntvangen, which picks a handler by
 * notification type. The portal handlers first unlock stored portal login settings through
 * GetLoonPortaalSettings and then post the user's answer with LoonPortaalWebClient. CurrentAppPage
 * is shared state: OnSleep reads it to decide on automatic logout, and the unlock step changes it
 * while it prompts.
 */
using AlviVio.Interfaces;
using AlviVio.Mobile.Logging;
using AlviVio.Mobile.Web;
using AlviVio.Models;
using AlviVio.Pages;
using AlviVio.Styles;
using static AlviVio.Utils.Utilities;
using AlviVio.ViewModels;
using LoonPortaal;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.PushNotification;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlviVio
{
    public partial class App : Application
    {
        /// <summary>
        /// Signed-in user, shared across the app. RestoreApp fills it from saved state only while
        /// it is null, and OnSleep either saves its state or logs it out.
        /// </summary>
        public static LocalUserModel CurrentUser;

        /// <summary>
        /// Set by GetData from SecureStorage, or to ten days before now when nothing is stored yet.
        /// </summary>
        public static DateTime LastRequestedNotification;

        /// <summary>
        /// Read by OnSleep: on Login or DO_NOT_AUTO_LOGOUT_RIGHT_NOW the user is not logged out
        /// when the app goes to the background. GetLoonPortaalSettings changes it while it prompts.
        /// </summary>
        public static AppPageEnum CurrentAppPage = AppPageEnum.Login;
        /// <summary>
        /// Display duration for every toast shown by the notification handlers.
        /// </summary>
        public static TimeSpan TOAST_TIME_IN_SECONDS = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Defaults to true and is overwritten by GetData from the stored flag. When false, OnSleep
        /// keeps the session and OnResume calls RestoreApp.
        /// </summary>
        public static bool AutomatischUitloggenOpAchtergrond = true;

        /// <summary>
        /// Names of the SecureStorage entries used for settings, plus the fallback device id.
        /// </summary>
        public static class AppKeys
        {
            public static readonly string THEME_MODE = "MLD-DEFAULT-THEME";
            public static readonly string AUTOMATISCH_UITLOGGEN_BOOL = "MLD-automatisch-uitloggen";
            public static readonly string LAST_TEST_NOTIFICATION_TIMESTAMP = "MLD-last-requested-notification";
            /// <summary>
            /// Not a storage key. It is returned as the push token when none is known, it is
            /// refused by SyncDeviceToken as a new token, and it is passed to GetPassword for users
            /// with ModelVersion 2 or higher.
            /// </summary>
            public static readonly string DUMMY_DEVICE_ID = "Mijn AlviVio Simulator Dummy Device ID";
            /// <summary>
            /// Holds the last push token reported to the server; GetData reads it back into
            /// DevicePushNotificationToken.
            /// </summary>
            public static readonly string SERVER_REGISTERED_DEVICE_TOKEN = "DEVICE_TOKEN_VOOR_PUSH_NOTIFICATIONS";
            public static readonly string LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE = "LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE_LIST";
        }

        /// <summary>
        /// Filled by GetData from CrossFingerprint.IsAvailableAsync; GetWachtwoordVoorPortaal_OUD
        /// offers biometrics only when it is true.
        /// </summary>
        public static bool canUseBiometricAuthentication = false;
        public static readonly bool IS_DEBUG_MODE = false;

        /// <summary>
        /// AppTheme is the stored choice and may be System. CurrentAppTheme is what SetTheme
        /// actually applied, with System replaced by the operating system's theme.
        /// </summary>
        public static Interfaces.Theme AppTheme { get; set; }
        public static Interfaces.Theme CurrentAppTheme { get; set; }

        /// <summary>
        /// Backing field for the push token; null until GetData or a later assignment sets it.
        /// </summary>
        static string _appDeviceToken = null;
        /// <summary>
        /// The getter never returns null: without a known token it yields DUMMY_DEVICE_ID. The
        /// setter calls SyncDeviceToken only when a non-empty token was already known. The first
        /// assignment, such as the one GetData makes from storage, just stores the value. A later
        /// change from "A" to "B" also hands the pair A, B to SyncDeviceToken.
        /// </summary>
        public static string DevicePushNotificationToken
        {
            get
            {
                return _appDeviceToken ?? AppKeys.DUMMY_DEVICE_ID;
            }
            set
            {
                if (!String.IsNullOrEmpty(_appDeviceToken))
                {
                    SyncDeviceToken(_appDeviceToken, value);
                }

                _appDeviceToken = value;
            }
        }

        /// <summary>
        /// Light theme resources are set before InitializeComponent, so the login page has styles
        /// before the stored theme is known. GetData is async void and is not awaited here, so its
        /// values may not be set yet when the constructor returns.
        /// </summary>
        public App()
        {
            Resources = new MLDLightTheme();
            GetData();

            MainPage = new LoginPage();
            InitializeComponent();
            // The menu's dark-mode switch sends its choice; SetTheme's own message comes from "App".
            MessagingCenter.Subscribe<string, Interfaces.Theme>(this, "ThemeModeChanged", (sender, theme) =>
            {
                // Without this check, every SetTheme call would re-enter SetTheme through this
                // handler and loop.
                if (sender == "App") return;
                AppTheme = theme;
                // The theme is stored upper-cased, e.g. Theme.Dark becomes "DARK", which is the
                // spelling GetData's switch reads back. The write is not awaited.
                SecureStorage.SetAsync(AppKeys.THEME_MODE, theme.ToString().ToUpperInvariant());
                SetTheme(theme);
            });
        }

        protected override void OnStart()
        {
            // After tracking the version, the stored theme is applied, push events are wired to
            // the handlers below, and a saved session is restored if one exists.
            VersionTracking.Track();  //Cross Platform Version Number
            CurrentAppTheme = AppTheme;
            SetTheme(CurrentAppTheme);

            // Received, Opened and Action all lead to OnNotificatieOntvangen; Deleted and Error
            // are only logged.
            CrossPushNotification.Current.OnNotificationReceived += OnNotficationReceived;
            CrossPushNotification.Current.OnNotificationOpened += OnNotficationOpened;
            CrossPushNotification.Current.OnNotificationDeleted += OnNotficationDeleted;
            CrossPushNotification.Current.OnNotificationAction += OnNotificationAction;  //IOS
            CrossPushNotification.Current.OnNotificationError += OnNotificationError;

            RestoreApp();
        }

        protected override void OnSleep()
        {
            // While InstellingenPage.SetFaceIDAsLoginMethod is true, going to sleep neither logs
            // out nor saves state.
            if (InstellingenPage.SetFaceIDAsLoginMethod) return;

            // Automatic logout applies only away from the login page, outside the
            // DO_NOT_AUTO_LOGOUT_RIGHT_NOW window, and when the setting is on. The saved state is
            // deleted too, so RestoreApp cannot bring the session back.
            if (CurrentAppPage != AppPageEnum.Login && CurrentAppPage != AppPageEnum.DO_NOT_AUTO_LOGOUT_RIGHT_NOW && AutomatischUitloggenOpAchtergrond)
            {
                if (CurrentUser != null)
                {
                    CurrentUser.Logout();
                    CurrentUser.DeleteUserState();
                }
                MainPage = new LoginPage();
                return;
            }

            // Otherwise the session is kept: the user's state is saved for RestoreApp, and the
            // application properties are persisted without awaiting.
            CurrentUser?.SaveUserState();
            Current.SavePropertiesAsync();
        }

        /// <summary>
        /// ID of the notification being handled. OnNotificatieOntvangen ignores a repeat of this ID
        /// and clears it when a handler reports the notification as done.
        /// </summary>
        public string currentNotificationID = "";

        protected override void OnResume()
        {
            // GetData is not awaited, so the auto-logout check and SetTheme below may still see
            // the values from before this call.
            GetData();

            if (!AutomatischUitloggenOpAchtergrond)
            {
                RestoreApp();
            }

            SetTheme(AppTheme);
        }

        /// <summary>
        /// Handles the incoming app links. To get this feature working, a few things are needed:
        /// * All relevant platform stuff, i.e. on Android the intent-filter (in the AndroidManifests) for the MainActivity
        /// * The server should serve a assetlinks (<a href="https://developer.android.com/training/app-links/verify-android-applinks">Android</a>) 
        /// and a apple-app-site-association (<a href="https://developer.apple.com/documentation/xcode/supporting-associated-domains">iOS</a>) file, to ensure security
        /// * The serverside to generate a correct link.
        /// </summary>
        /// <param name="uri">The passed hyperlink</param>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            // Only paths containing "open-app", in any case, are handled. For example, a link
            // ending in open-app?Type=loonportaal matches, and its whole query collection is
            // passed to LoonPortaalPage, shown modally over the current page. Any other Type is
            // only logged.
            if (uri.LocalPath.Contains("open-app", StringComparison.InvariantCultureIgnoreCase))
            {
                NameValueCollection parts = HttpUtility.ParseQueryString(uri.Query);
                // A missing Type parameter becomes an empty string, so the Equals below never runs
                // on null.
                var type = parts.Get("Type") ?? "";
                if (type.Equals("LoonPortaal", StringComparison.InvariantCultureIgnoreCase))
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new LoonPortaalPage(parts)));
                    return;
                }
                Log.WriteLine("Open app from URL");
            }
        }

        /// <summary>
        /// Get the stored settings from the SecureStorage.
        /// </summary>
        public async void GetData()
        {
            canUseBiometricAuthentication = await CrossFingerprint.Current.IsAvailableAsync(true);

            // Get  the AutoLogOff flag
            var autoLogOut = await SecureStorage.GetAsync(AppKeys.AUTOMATISCH_UITLOGGEN_BOOL);
            // Only the first read takes the token from storage; once a token is known, it is not
            // reloaded. Because the field is null here, the setter does not call SyncDeviceToken.
            if (_appDeviceToken == null)
            {
                DevicePushNotificationToken = await SecureStorage.GetAsync(AppKeys.SERVER_REGISTERED_DEVICE_TOKEN);
            }

            // A missing flag is written as "true", so automatic logout is on by default. Otherwise
            // any value containing "true" in any case counts as on, e.g. "True" gives true and
            // "false" gives false.
            if (String.IsNullOrEmpty(autoLogOut))
            {
                await SecureStorage.SetAsync(AppKeys.AUTOMATISCH_UITLOGGEN_BOOL, "true");
                AutomatischUitloggenOpAchtergrond = true;
            }
            else
            {
                AutomatischUitloggenOpAchtergrond = (autoLogOut.ToLowerInvariant().Contains("true"));
            }

            var laastTijdTestNotification = await SecureStorage.GetAsync(AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP);
            // On the first run the timestamp is set ten days back and stored in the fixed
            // yyyy-MM-dd HH:mm:ss format, which ParseExact below requires on later reads.
            if (String.IsNullOrEmpty(laastTijdTestNotification))
            {
                LastRequestedNotification = DateTime.Now.AddDays(-10);
                await SecureStorage.SetAsync(AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP, LastRequestedNotification.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                LastRequestedNotification = DateTime.ParseExact(laastTijdTestNotification, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            var themeMode = await SecureStorage.GetAsync(AppKeys.THEME_MODE);
            // No stored theme means following the operating system; an unknown value falls back to
            // Light.
            themeMode = string.IsNullOrEmpty(themeMode) ? "SYSTEM" : themeMode;
            switch (themeMode.ToUpperInvariant())
            {
                case "LIGHT":
                    AppTheme = Interfaces.Theme.Light;
                    break;
                case "SYSTEM":
                    AppTheme = Interfaces.Theme.System;
                    break;
                case "DARK":
                    AppTheme = Interfaces.Theme.Dark;
                    break;
                default:
                    AppTheme = Interfaces.Theme.Light;
                    break;
            }
        }

        /// <summary>
        /// Reports a changed push token to the services that send to it. Nothing happens when the
        /// token is unchanged or the new one is the dummy device id. Otherwise the account service
        /// is updated and the token is stored. Each stored portal user's settings are rewritten
        /// only when LoonPortaalLoginSettings.Update reports a change. Being async void, it gives
        /// callers no completion or error.
        /// </summary>
        public static async void SyncDeviceToken(string oldDevice, string newDevice)
        {
            Log.WriteLine("Werk device tokens bij", oldDevice, newDevice);

            // Platform name, e.g. "Android" or "iOS", sent with both token updates.
            var deviceOS = DeviceInfo.Platform.ToString();
            if (oldDevice != newDevice && newDevice != AppKeys.DUMMY_DEVICE_ID)
            {
                await AlviVioUser.UpdateDeviceIDs(oldDevice, newDevice, deviceOS);
                await SecureStorage.SetAsync(AppKeys.SERVER_REGISTERED_DEVICE_TOKEN, DevicePushNotificationToken);

                // The portal sends to the token too: it is told once, and each stored portal user's
                // settings take the new token (a FaceID secret is keyed with it).
                var portaalGebruikers = await LoonPortaalPage.GetGebruikers();
                if (portaalGebruikers.Count > 0)
                    await new LoonPortaalWebClient().UpdateToken(oldDevice, newDevice, deviceOS);
                foreach (var gebruiker in portaalGebruikers)
                {
                    var key = LoonPortaalLoginSettings.GetSecureStorageKeyForUser(gebruiker);
                    var prefs = Newtonsoft.Json.JsonConvert.DeserializeObject<LoonPortaalLoginSettings>(await SecureStorage.GetAsync(key));
                    if (LoonPortaalLoginSettings.Update(prefs, newDevice))
                        await SecureStorage.SetAsync(key, Newtonsoft.Json.JsonConvert.SerializeObject(prefs));
                }
            }
        }

        /// <summary>
        /// Loads a portal user's stored login settings and makes the device user prove access by
        /// biometrics, PIN or password, according to InlogType. Returns null when nothing is
        /// stored, when a check fails or is cancelled, or on any other error; in those cases
        /// CurrentAppPage goes back to its earlier value. On success it becomes
        /// LoonPortaalSettings. Any other InlogType passes without a prompt.
        /// </summary>
        private async Task<LoonPortaalLoginSettings> GetLoonPortaalSettings(string username)
        {
            LoonPortaalLoginSettings loginSettings = null;
            var vorigePagina = CurrentAppPage;
            try
            {
                var deSettingsJSON = await SecureStorage.GetAsync(LoonPortaalLoginSettings.GetSecureStorageKeyForUser(username));

                if (!String.IsNullOrEmpty(deSettingsJSON))
                {
                    loginSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<LoonPortaalLoginSettings>(deSettingsJSON);
                    // While this value is set, OnSleep does not log out, so the prompts below can
                    // take the app to the background without ending the session.
                    CurrentAppPage = AppPageEnum.DO_NOT_AUTO_LOGOUT_RIGHT_NOW;

                    if (loginSettings.InlogType == UserInlogType.FaceID)
                    {
                        var authRequestConfig = new AuthenticationRequestConfiguration("Gebruiker controleren", "Instellen openen voor deze gebruiker");
                        var authResult = await CrossFingerprint.Current.AuthenticateAsync(authRequestConfig);
                        if (!authResult.Authenticated)
                        {
                            // Every failed or cancelled check throws, so all of them end in the
                            // catch below, which restores the page and returns null.
                            throw new Exception("Not authorized");
                        }

                        // After a successful biometric check, the stored secret is also checked
                        // with the device token it was set with (LoonPortaalLoginSettings.Update).
                        if (!loginSettings.CheckGeheim(loginSettings.DeviceToken))
                        {
                            throw new Exception("Not authorized");
                        }
                    }
                    else if (loginSettings.InlogType == UserInlogType.PINCode)
                    {
                        string message = "Geef de PINcode op die hoort bij gebruiker " + loginSettings.Gebruikersnaam;
                        // The entered PIN is compared with the stored secret by CheckGeheim.
                        // Pressing Annuleren throws "canceled" and leads to a null result.
                        var pinCodeFromUser = await UserDialogs.Instance.PromptAsync(message, @"Pincode instellen", "OK", "Annuleren", "XX XX XX",
                            InputType.Number);
                        if (pinCodeFromUser.Ok)
                        {
                            if (!loginSettings.CheckGeheim(pinCodeFromUser.Text))
                            {
                                throw new Exception("Not authorized");
                            }
                        }
                        else
                        {
                            throw new Exception("canceled");
                        }
                    }
                    else if (loginSettings.InlogType == UserInlogType.Wachtwoord)
                    {
                        string message = "Geef het wachtwoord op die hoort bij gebruiker " + loginSettings.Gebruikersnaam;
                        // Same scheme as the PIN branch, but the prompt hides the typed password.
                        var wachtwoordFromUser = await UserDialogs.Instance.PromptAsync(message, @"Wachtwoord controleren", "OK", "Annuleren", "Wachtwoord",
                            InputType.Password);
                        if (wachtwoordFromUser.Ok)
                        {
                            if (!loginSettings.CheckGeheim(wachtwoordFromUser.Text))
                            {
                                throw new Exception("Not authorized");
                            }
                        }
                        else
                        {
                            throw new Exception("canceled");
                        }
                    }

                    CurrentAppPage = AppPageEnum.LoonPortaalSettings;
                }

                return loginSettings;
            }
            catch (Exception ex)
            {
                CurrentAppPage = vorigePagina;
                Log.WriteLine("Fout bij openen gegevens", ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Asks the user to confirm a portal login attempt and sends the confirmation. Returns true
        /// when the user declines or when the portal answers "=OK". The fallback path for users
        /// without portal settings always returns false, which keeps the notification ID recorded.
        /// </summary>
        private async Task<bool> HandelLoonPortaalMFANotificatieAf(string mfaJSON)
        {
            Log.WriteLine("Binnenkomende notificatie gaat over MFA voor Loon Portaal");
            var mfaModel = Newtonsoft.Json.JsonConvert.DeserializeObject<LoonPortaalMFANotification>(mfaJSON);

            bool doLoadData = await UserDialogs.Instance.ConfirmAsync(mfaModel.Message, mfaModel.Title, mfaModel.Bevestig, mfaModel.Cancel);
            if (!doLoadData) { return true; }

            // With unlocked portal settings the portal confirms directly. A null result, from
            // missing settings or a failed or cancelled check, falls through to the account-based
            // path below.
            var loonPortaalSettings = await GetLoonPortaalSettings(mfaModel.Username);
            if (loonPortaalSettings != null)
            {
                StartLoadingData("Bevestigen Loon Portaal");
                var webClient = new LoonPortaalWebClient();
                var responseString = await webClient.BevestigInlogPoging(mfaModel.Username, mfaModel.LoginCode);
                // The push list is cleared only on an "=OK" reply.
                if (responseString.Equals("=OK", StringComparison.InvariantCultureIgnoreCase))
                {
                    UserDialogs.Instance.Toast(new ToastConfig($"Loon Portaal aanmeldpoging voor {mfaModel.Username} bevestigd.")
                    {
                        Position = ToastPosition.Bottom,
                        BackgroundColor = Xamarin.Forms.Color.FromHex(HexColors.Goedgekeurd),
                        MessageTextColor = Xamarin.Forms.Color.White,
                        Duration = TOAST_TIME_IN_SECONDS
                    });

                    CrossPushNotification.Current.ClearAllNotifications(); //verwijder de push rits
                }
                else
                {
                    UserDialogs.Instance.Toast(new ToastConfig($"Loon Portaal aanmeldpoging voor {mfaModel.Username} mislukt.")
                    {
                        Position = ToastPosition.Bottom,
                        BackgroundColor = Xamarin.Forms.Color.FromHex(HexColors.Afgekeurd),
                        MessageTextColor = Xamarin.Forms.Color.White,
                        Duration = TOAST_TIME_IN_SECONDS
                    });
                }

                StopLoadingData();
                return responseString.Equals("=OK");
            }

            // else
            {
                // Looks up the local account whose Gebruikersnaam equals the notification's
                // Klantnummer. Find yields null when none matches; GetWachtwoordVoorPortaal_OUD
                // then returns an empty string, so nothing is sent.
                var user = await LocalPincodeModel.GetUsers().ContinueWith(users => {
                    return users.Result.Find(u => u.Gebruikersnaam.Equals(mfaModel.Klantnummer));
                });
                var pw = await GetWachtwoordVoorPortaal_OUD(user, "Loon Portaal inlogpoging", $"inloggen als '{mfaModel.Username}' op het Loon Portaal");
                if (!String.IsNullOrEmpty(pw))
                {
                    StartLoadingData("Bevestigen Loon Portaal");
                    // The customer is fetched with the recovered password, and the customer object
                    // sends the confirmation for this MFA model.
                    var klant = await AlviVioUser.GetAsync<AlviVioKlant>(mfaModel.Klantnummer, pw, UserType.Auto);
                    string responseString = "";
                    // If the AlviVioUser lookup gives null, responseString stays empty and the
                    // "geannuleerd" toast is shown.
                    if (klant != null)
                    {
                        responseString = klant.BevestigLoonPortaalInlogpoging(mfaModel);
                    }

                    if (responseString.Equals("=OK"))
                    {

                        UserDialogs.Instance.Toast(new ToastConfig($"Loon Portaal aanmeldpoging voor {mfaModel.Username} bevestigd.")
                        {
                            Position = ToastPosition.Bottom,
                            BackgroundColor = Xamarin.Forms.Color.FromHex(HexColors.Goedgekeurd),
                            MessageTextColor = Xamarin.Forms.Color.White,
                            Duration = TOAST_TIME_IN_SECONDS
                        });
                        Log.WriteLine($"Loon Portaal aanmeldpoging voor {mfaModel.Username} bevestigd.");

                        CrossPushNotification.Current.ClearAllNotifications(); //verwijder de push rits
                    }
                    else if (responseString.Equals("*invalid LO-user"))
                    {
                        // The "*invalid LO-user" reply is reported as an expired attempt; any
                        // other reply, including the empty one, is reported as cancelled.
                        UserDialogs.Instance.Toast(new ToastConfig($"Loon Portaal aanmeldpoging voor {mfaModel.Username} mislukt: poging verlopen")
                        {
                            Position = ToastPosition.Bottom,
                            BackgroundColor = Xamarin.Forms.Color.FromHex(HexColors.Afgekeurd),
                            MessageTextColor = Xamarin.Forms.Color.White,
                            Duration = TOAST_TIME_IN_SECONDS
                        });
                        Log.WriteLine($"Loon Portaal aanmeldpoging voor {mfaModel.Username} mislukt: code verlopen: .");
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(new ToastConfig($"Loon Portaal aanmeldpoging voor {mfaModel.Username} geannuleerd")
                        {
                            Position = ToastPosition.Bottom,
                            BackgroundColor = Xamarin.Forms.Color.FromHex(HexColors.Afgekeurd),
                            MessageTextColor = Xamarin.Forms.Color.White,
                            Duration = TOAST_TIME_IN_SECONDS
                        });
                        Log.WriteLine($"Loon Portaal aanmeldpoging voor {mfaModel.Username} geannuleerd");
                    }

                    StopLoadingData();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false, so OnNotificatieOntvangen keeps the ID and ignores a second delivery of
        /// the same notification.
        /// </summary>
        private async Task<bool> HandelAlgemeneNotificatieAf(string algJSON)
        {
            await Task.Run(() =>
            {
                // We doen hier tot nu toe niks, maar dit is denkbaar in de toekomst.
                return;
            });
            return false;
        }

        /// <summary>
        /// Shows a portal question with the buttons sent in the notification and posts the value of
        /// the chosen button. Exactly two buttons give a confirm dialog; any other count, including
        /// zero or one, gives an action sheet. Returns true even when the settings could not be
        /// unlocked, so the ID is cleared and a redelivery is handled again.
        /// </summary>
        private async Task<bool> HandelQueryNotificatieAf(string confirmJson)
        {
            var cnfrmData = Newtonsoft.Json.JsonConvert.DeserializeObject<LoonBevestigingsNotification>(confirmJson);
            int result = -1;
            var settings = await GetLoonPortaalSettings(cnfrmData.Username);
            if (settings != null)
            {
                if (cnfrmData.Buttons.Count == 2)
                {
                    // The first button is OK. E.g. with buttons Ja = 1 and Nee = 0, OK posts 1 and
                    // cancel posts 0.
                    result = await UserDialogs.Instance.ConfirmAsync(cnfrmData.Message, cnfrmData.Title, okText: cnfrmData.Buttons[0].text, cancelText: cnfrmData.Buttons[1].text) ? cnfrmData.Buttons[0].value : cnfrmData.Buttons[1].value;

                    // process action...
                    await VerwerkQueryNotificatieKeuze(cnfrmData, result);
                }
                else
                {
                    var options = new List<ActionSheetOption>();
                    ActionSheetOption destructive = null;
                    // Only the first button marked dangerous becomes the destructive option, and
                    // only non-dangerous buttons become normal options, so a second dangerous
                    // button is not listed.
                    if (cnfrmData.Buttons.Exists(opt => (opt.dangerous == true)))
                    {
                        var opt = cnfrmData.Buttons.Find(opt => (opt.dangerous == true));
                        destructive = new ActionSheetOption(opt.text, async () =>
                        {
                            await VerwerkQueryNotificatieKeuze(cnfrmData, opt.value);
                        }, null);
                    }
                    cnfrmData.Buttons.FindAll(opt => (opt.dangerous != true)).ForEach(opt => options.Add(
                        new ActionSheetOption(opt.text, async () =>
                        {
                            await VerwerkQueryNotificatieKeuze(cnfrmData, opt.value);
                        }, null)));
                    // The action sheet is not awaited: each option posts its value later from its
                    // own callback, and Annuleren posts -1.
                    UserDialogs.Instance.ActionSheet(new ActionSheetConfig()
                    {
                        Title = cnfrmData.Title,
                        Message = cnfrmData.Message,
                        Options = options,
                        Destructive = destructive,
                        Cancel = new ActionSheetOption("Annuleren", async () =>
                        {
                            await VerwerkQueryNotificatieKeuze(cnfrmData, -1);
                        }, null)
                    });
                }
            }

            return true;
        }


        /// <summary>
        /// Sends the user's choice for the notification's Code to the portal; the action sheet uses
        /// -1 for cancel.
        /// </summary>
        private async Task VerwerkQueryNotificatieKeuze(LoonBevestigingsNotification notificatie, int resultaat)
        {
            var webClient = new LoonPortaalWebClient();
            await webClient.PostQueryResult(notificatie.Username, notificatie.Code, resultaat);
        }


        /// <summary>
        /// Gets the account password needed by the account-based confirmation path. Returns an
        /// empty string for a null user, failed authentication or cancel.
        /// </summary>
        private async Task<string> GetWachtwoordVoorPortaal_OUD(LocalPincodeModel user, string title, string msg)
        {
            if (user != null && canUseBiometricAuthentication && user.LoginType == UserInlogType.FaceID)
            {
                var authRequestConfig = new AuthenticationRequestConfiguration(title, "bevestig met FaceID of TouchID dat u wilt " + msg);
                var authResult = await CrossFingerprint.Current.AuthenticateAsync(authRequestConfig);
                // For biometric users the stored password is read with the key LoginPage uses: the
                // device push token before ModelVersion 2, the device id since.
                return (authResult.Authenticated) ? await user.GetPassword(user.ModelVersion < 2 ? DevicePushNotificationToken : AppKeys.DUMMY_DEVICE_ID) : "";
            }
            else if (user != null && user.LoginType == UserInlogType.PINCode)
            {
                // The PIN is passed to user.GetPassword, and that result is returned instead of
                // the PIN.
                var pin1 = await UserDialogs.Instance.PromptAsync("Geef uw pincode op als u wilt " + msg, title, "Bevestig", "Annuleren", "Minimaal 6 cijfers", InputType.NumericPassword);
                if (pin1.Ok)
                {
                    return await user.GetPassword(pin1.Text);
                }
                return "";


            }
            else if (user != null)  //dus  LocalUserModel.UserInlogType.Wachtwoord
            {
                // Reached by any non-null user not handled above, so a FaceID user on a device
                // without biometrics is asked for the password here. The typed text is returned as
                // is.
                var pin1 = await UserDialogs.Instance.PromptAsync("Geef uw wachtwoord voor Mijn AlviVio op als u wilt " + msg + "'.", title, "Bevestig", "Annuleren", "Wachtwoord", InputType.Password);
                return pin1.Ok ? pin1.Text : "";
            }
            return "";
        }

        /// <summary>
        /// Restore the app from the SecureStorage. This method will start the complete application if succesful
        /// </summary>
        public bool RestoreApp()
        {
            try
            {
                // Restore the CurrentUser from the storage.
                // This returns true if a user is restored

                bool didRestoreUser = false;
                // Runs only when no user is loaded. After a failed restore, CurrentUser keeps the
                // new empty model, so later calls skip this block.
                if (CurrentUser == null)
                {
                    CurrentUser = new LocalUserModel();
                    didRestoreUser = CurrentUser.RestoreUserState();
                    if (didRestoreUser)
                    {
                        // The saved state is removed once read, so it can restore a session only
                        // once.
                        CurrentUser.DeleteUserState();
                        // As a login sets them (LoginPage.InloggenGeslaagd); the password is not restored.
                        CurrentUser.InlogType = LocalPincodeModel.GetUsers().Result.Find(u => u.Gebruikersnaam.Equals(CurrentUser.Username))?.LoginType ?? UserInlogType.Geen;
                        // Push counts as on when a value exists under the username followed by
                        // "-PUSH"; .Result waits synchronously for the storage read.
                        CurrentUser.ReceivesNotifications = !string.IsNullOrEmpty(SecureStorage.GetAsync(CurrentUser.Username + "-PUSH").Result);
                        MainPage = new AppContainer();
                    }
                }

                return didRestoreUser;
            }
            catch (Exception ex)
            {
                // Any failure drops back to the login page.
                Log.WriteLine(ex.Message, ex.StackTrace);
                MainPage = new LoginPage();
                return false;
            }
        }

        /// <summary>
        /// Sets the theme of the application for runtime switchingn
        /// </summary>
        /// <param name="theme">The selected theme</param>
        public void SetTheme(Interfaces.Theme theme)
        {
            CurrentAppTheme = theme;
            switch (CurrentAppTheme)
            {
                case Interfaces.Theme.System:
                    // System is resolved to the operating system theme and applied by a recursive
                    // call, which also sends the message with the resolved theme. The return skips
                    // a second send.
                    CurrentAppTheme = DependencyService.Get<IEnvironment>().GetOperatingSystemTheme();
                    SetTheme(CurrentAppTheme);
                    return;

                case Interfaces.Theme.Light:
                    Application.Current.Resources = new MLDLightTheme();
                    break;

                case Interfaces.Theme.Dark:
                    Application.Current.Resources = new MLDDarkTheme();
                    break;
                default:
                    Application.Current.Resources = new MLDLightTheme();
                    break;
            }

            // The sender "App" lets the constructor's subscriber skip this message; other
            // subscribers receive the applied theme.
            MessagingCenter.Send("App", "ThemeModeChanged", theme);
        }

        public void OnNotficationOpened(object sender, PushNotificationResponseEventArgs ea)
        {
            Log.WriteLine("App.cs: notification Opened");
            // Opening a notification is handled the same way as receiving one.
            OnNotificatieOntvangen(ea.Data);
        }
        public void OnNotficationReceived(object sender, PushNotificationDataEventArgs ea)
        {
            Log.WriteLine("App.cs: notification received");
            OnNotificatieOntvangen(ea.Data);  //frm iOS or if app is the foreground frm Android
        }

        public void OnNotificationAction(object sender, PushNotificationResponseEventArgs ea)  //IOS
        {
            Log.WriteLine("App.cs: Notification action", ea);
            OnNotificatieOntvangen(ea.Data);
        }

        public void OnNotificationError(object sender, PushNotificationErrorEventArgs ea)
        {
            // Errors are only logged; nothing is retried.
            Log.WriteLine("App.cs: Notification error", ea.Message);
        }

        public void OnNotficationDeleted(object sender, PushNotificationDataEventArgs ea)
        {
            // Dismissed notifications need no action.
            Log.WriteLine("App.cs: notification deleted");
        }

        /// <summary>
        /// Handles all push data in one place. The work runs on the main thread because the
        /// handlers show dialogs and toasts. It reads notificationID, notificationType and content;
        /// content must be present and non-null. A known type picks its handler, and an unknown or
        /// missing type counts as handled. When the handler returns true the stored ID is cleared;
        /// when it returns false the ID stays, so a later delivery with the same ID returns at
        /// once.
        /// </summary>
        private void OnNotificatieOntvangen(IDictionary<string, object> data)
        {
            Log.WriteLine("Handle notificatie als die binnen komt");
            try
            {

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        data.TryGetValue("notificationID", out object nID);
                        // Example: Received and Opened both deliver ID "7". The first call stores
                        // "7". A second call made while the first handler still awaits a dialog,
                        // or after it returned false, returns here.
                        if (currentNotificationID.Equals(nID as string))
                        {
                            return; //controle op iOS dat de notificatie niet  2 keer wordt afgehandeld.
                        }
                        currentNotificationID = nID as string ?? "";

                        data.TryGetValue("notificationType", out object nType);

                        if (data.TryGetValue("content", out object content))
                        {
                            if (content != null)
                            {
                                bool didHandleNotification = nType as string switch
                                {
                                    "MFA" => await HandelLoonPortaalMFANotificatieAf(content as string),
                                    "Query" => await HandelQueryNotificatieAf(content as string),
                                    "Algemeen" => await HandelAlgemeneNotificatieAf(content as string),
                                    _ => true
                                };
                                if (didHandleNotification)
                                {
                                    currentNotificationID = "";
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Hides any loading indicator a handler left open when it threw.
                        Log.WriteLine("Inner Exception HandleNotificatieGevolgen", ex.Message, ex.StackTrace);
                        StopLoadingData();
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches failures in scheduling the work; errors inside the handlers are caught
                // by the inner block.
                Log.WriteLine("Outer Exception HandleNotificatieGevolgen", ex.Message, ex.StackTrace);
                StopLoadingData();
            }
        }

        private void StartLoadingData(string msg = null)
        {
            // A null or empty message shows "Laden...".
            UserDialogs.Instance.ShowLoading((String.IsNullOrEmpty(msg) ? "Laden..." : msg));
        }

        private void StopLoadingData()
        {
            // Paired with StartLoadingData and also called from the error paths in
            // OnNotificatieOntvangen.
            UserDialogs.Instance.HideLoading();
        }
    }
}
