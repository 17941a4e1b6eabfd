using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AlviVio.Models;
using AlviVio.Mobile.Web;
using AlviVio.Utils;
using Newtonsoft.Json;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static AlviVio.App;

namespace AlviVio
{
    public partial class LoginPage : ContentPage
    {
        List<LocalPincodeModel> Users;
        List<string> LoonPortaalUsers;

        public LoginPage()
        {
            CurrentAppPage = AppPageEnum.Login;
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// This is async void and runs from the constructor, so the page can appear and OnAppearing
        /// can run before Users and LoonPortaalUsers are filled. Handlers that read these fields
        /// rely on this having finished first.
        /// </summary>
        private async void Initialize()
        {
            //Vult lijst met users uit Database (gevuld met claims uit de AppCode)
            Users = await LocalPincodeModel.GetUsers();
            // Sorts newest LastLogin first, so the most recently used account heads the list. This
            // runs before the "Andere gebruiker" entry is added, so that entry is never sorted and
            // always stays last.
            Users.Sort((u1, u2) => u2.LastLogin.CompareTo(u1.LastLogin));

            //LoAdding the Loon Portaal pages if the user has a Loon Portaal account
            var loonPortAalUsersString = await SecureStorage.GetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE);
            if (!string.IsNullOrEmpty(loonPortAalUsersString))
            {
                LoonPortaalUsers = JsonConvert.DeserializeObject<List<string>>(loonPortAalUsersString);
            }
            else
            {
                LoonPortaalUsers = new List<string>();
            }

            LoonPortaalSettingsButton.IsVisible = (IS_DEBUG_MODE || LoonPortaalUsers.Count > 0) ? true : false;
            LoonPortaalSettingsButton.IsEnabled = (IS_DEBUG_MODE || LoonPortaalUsers.Count > 0) ? true : false;

            // The list view is shown only when at least one remembered account exists; otherwise
            // the page opens straight on username and password.
            VisibleView = Users.Count >= 1 ? LoginViewEnum.Gebruikerslijst : LoginViewEnum.UsernameWachtwoord;

            //Button enabled als er users in de lijst staan
            SelecteerGebruikerButton.IsVisible = (Users.Count >= 1);

            //Zichtbaarheid controles aanpassingen
            LayoutLoginWithCode.IsVisible = VisibleView == LoginViewEnum.Gebruikerslijst;
            LayoutLoginWithUsername.IsVisible = VisibleView == LoginViewEnum.UsernameWachtwoord;

            //Nieuw element voor het toevoegen van een nieuwe user
            LocalPincodeModel lpm = new LocalPincodeModel {
                Gebruikersnaam = "Andere gebruiker",
                LastLogin = DateTime.MinValue,
                LoginType = UserInlogType.Geen,
                Wachtwoord = "XXX"
            };
            // This placeholder has LoginType Geen, so selecting it falls through to the
            // username/password view in OnUserSelected. Its LastLogin of DateTime.MinValue would
            // also place it last in any later sort.
            Users.Add(lpm);

            loginListView.ItemsSource = Users;

            //Toont de lange uitleg over pinCode en gelijke info
            langeInformatiePinCodeLabel.IsVisible = VersionTracking.IsFirstLaunchEver;

            //Voor mijn test users ook inloggen met het wachtwoord
            DebugAccountsLayout.IsVisible = IS_DEBUG_MODE;
        }

        void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) { return; }

            // Clearing the selection straight away lets the same row be tapped again. Setting it
            // to null raises this handler once more with a null item, which the guard above
            // ignores.
            loginListView.SelectedItem = null;

            LocalPincodeModel lpm = (LocalPincodeModel)e.SelectedItem;
            //Kijken of de geselecteerde user een pincode heeft. Haal het wachtwoord uit het device en probeer in te loggen
            if (lpm.LoginType == UserInlogType.FaceID)
            {
                PrepareLoginBiometric(lpm);

            }
            else if (lpm.LoginType == UserInlogType.PINCode)
            {
                PrepareLoginPincode(lpm);

            }
            else if (lpm.LoginType == UserInlogType.Wachtwoord)
            {
                PrepareLoginWachtwoord(lpm);

            }
            else
            {
                LayoutLoginWithCode.IsVisible = false;
                LayoutLoginWithUsername.IsVisible = true;

                VisibleView = LoginViewEnum.UsernameWachtwoord;
            }

        }



        async void OnRemoveUserFromDevice(object sender, EventArgs ea)
        {
            var ImageSource = ((MenuItem)sender).CommandParameter;
        }

        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(gebruikersnaam.Text) && !string.IsNullOrEmpty(wachtwoord.Text))
            {
                await InlogPogingUitvoeren(gebruikersnaam.Text, wachtwoord.Text);
            }
            else
            {
                InloggenMislukt(InlogfoutEnum.GeenGegevens);
            }
        }

        private void OnKiesGebruikerClicked(object sender, EventArgs e)
        {
            LayoutLoginWithUsername.IsVisible = false;
            LayoutLoginWithCode.IsVisible = true;

            gebruikersnaam.Unfocus();
            wachtwoord.Unfocus();
            VisibleView = LoginViewEnum.Gebruikerslijst;
        }

        private void PrepareLoginPincode(LocalPincodeModel lpm)
        {
            var input = new PromptConfig
            {
                Title = "Code",
                Message = "De gebruiker '" + lpm.Gebruikersnaam + "' kan inloggen met behulp van een pincode. Geef deze code op,",
                Placeholder = "Minimaal 6 cijfers",
                CancelText = "Annuleren",
                OkText = "Inloggen",
                InputType = InputType.NumericPassword
            };

            input.SetAction(async pr =>
            {
                // Cancelling, or pressing OK with no input, does nothing and shows no message.
                if (!string.IsNullOrEmpty(pr.Text) && pr.Ok)
                {
                    // An empty result is taken to mean the PIN did not match the stored value.
                    string password = await lpm.GetPassword(pr.Text);

                    if (string.IsNullOrEmpty(password))
                    {
                        InloggenMislukt(InlogfoutEnum.VerkeerdePincode);
                    }
                    else 
                    {
                        await InlogPogingUitvoeren(lpm.Gebruikersnaam, password, lpm);
                    }
                }
            });

            UserDialogs.Instance.Prompt(input);

        }

        async void PrepareLoginBiometric(LocalPincodeModel lpm)
        {
            // When biometrics are unavailable, selecting such an account silently does nothing.
            if (App.canUseBiometricAuthentication == false) return;

            var request = new AuthenticationRequestConfiguration("Inloggen met FaceID of TouchID", "Login op Mijn AlviVio met FaceID of TouchID");
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            if (result.Authenticated)

            {
                string wachtwoord;

                //Sinds model version 2, is het wachtwoord na login het deviceid gevolgd door de tijd van inloggen
                if (lpm.ModelVersion < 2)
                {
                    wachtwoord = await lpm.GetPassword(DevicePushNotificationToken);
                }
                else
                {
                    wachtwoord = await lpm.GetPassword(AppKeys.DUMMY_DEVICE_ID);
                }

                if (string.IsNullOrEmpty(wachtwoord))
                {
                    InloggenMislukt(InlogfoutEnum.VerkeerdeGegevens);
                }
                else
                {
                    await InlogPogingUitvoeren(lpm.Gebruikersnaam, wachtwoord, lpm);
                }

            }
            else
            {
                InloggenMislukt(InlogfoutEnum.GeenFaceIDMatch);
            }
        }
        async void PrepareLoginWachtwoord(LocalPincodeModel lpm)
        {
            var ww = await UserDialogs.Instance.PromptAsync("Geef het wachtwoord voor gebruiker " + lpm.Gebruikersnaam + " op.", "Wachtwoord " + lpm.Gebruikersnaam, "Inloggen", "Annuleren", "", InputType.Password);

            // Cancelling does nothing. Pressing OK with an empty field is reported as wrong
            // credentials.
            if (ww.Ok)
            {
                if (string.IsNullOrEmpty(ww.Text))
                {
                    InloggenMislukt(InlogfoutEnum.VerkeerdeGegevens);
                }
                else 
                {
                    await InlogPogingUitvoeren(lpm.Gebruikersnaam, ww.Text, lpm);
                }
            }
        }

        async Task<bool> InlogPogingUitvoeren(string gebruikersnaam, string wachtwoord, LocalPincodeModel lpm = null)
        {
            try
            {
                StartLoadingData("Inloggen");

                var validUser = await AlviVioUser.GetAsync(gebruikersnaam, wachtwoord, UserType.Auto, null);

                // A null user returns false without calling StopLoadingData, so the loading dialog
                // and disabled button stay as they were set by StartLoadingData.
                if (validUser != null)
                {
                    // Two-factor is asked for only on a manual login (lpm is null). Logins through
                    // a remembered account's PIN, biometric or stored password skip it.
                    if (lpm == null && validUser.Uses2FA)
                    {
                        //Pas 2FA vragen als de gebruiker handmatig inlogt en 2FA geconfigureerd heeft
                        var validCode = await CheckTwoFactorAuthentication(validUser);

                        if (!validCode)
                        {
                            // The "Two-Factor" text in this message is what the catch block
                            // matches to show the two-factor error. Changing the wording changes
                            // which toast appears.
                            throw new Exception("Two-Factor Authentication: Unauthorized");
                        }
                    }

                    //Inloggen was geslaagd
                    var inlogResult = await InloggenGeslaagd(validUser, wachtwoord, lpm);

                    return inlogResult;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Errors are told apart by substrings of the exception message, so these checks
                // depend on the exact wording of the exceptions thrown further down. Unmatched
                // messages hide the loading indicator without telling the user anything.
                Mobile.Logging.Log.WriteLine(e.Message, e.StackTrace);

                string exception = e.Message;

                //Inlog is mislukt
                if (exception.Contains("NameResolutionFailure"))
                {
                    InloggenMislukt(InlogfoutEnum.GeenVerbinding);
                }
                else if (exception.Contains("Two-Factor"))
                {
                    InloggenMislukt(InlogfoutEnum.TweeFactorAuthenticatie);
                }
                else if (exception.Contains("Geen Login"))
                {
                    InloggenMislukt(InlogfoutEnum.VerkeerdeGegevens);
                }
                else if (exception.Contains("Klantgegevens onjuist"))
                {
                    InloggenMislukt(InlogfoutEnum.VerkeerdeGegevens);
                }
                else if (exception.Contains("Geblokkeerd"))
                {
                    //Gebruiker heeft in een opgegeven tijd te vaak een verkeerde pincode ingegeven
                    InloggenMislukt(InlogfoutEnum.TijdelijkGeblokkeerd);
                }
                else
                { 
                    StopLoadingData();
                }
                return false;
            }
        }

        async Task<bool> InloggenGeslaagd(AlviVioUser validUser, string ww, LocalPincodeModel lpm = null)
        {
            var userModel = new LocalUserModel(validUser, ww);

            // Notifications count as enabled when a value is stored under the username followed by
            // "-PUSH"; an empty or absent value means off.
            userModel.ReceivesNotifications = !string.IsNullOrEmpty(await SecureStorage.GetAsync(userModel.Username + "-PUSH"));

            if (lpm == null)
            {
                //Zoek bij de ingevoerde username een eventuele PincodeModel
                var lPm = Users.Find(u => u.Gebruikersnaam.Equals(validUser.UserName));

                if (lPm != null)
                {
                    //Als de gebruiker bij jezelf bekend is, voer deze mee in het UserModel voor later hergebruik
                    lpm = lPm;
                }
            }

            userModel.InlogType = lpm == null ? UserInlogType.Geen : lpm.LoginType;

            //Als de gebruiker in kan loggen met behulp van een Pincode/FaceID/Anders
            if (userModel.InlogType != UserInlogType.Geen)
            {
                // lpm cannot be null here, because InlogType is Geen whenever lpm is null.
                lpm.LastLogin = DateTime.Now;
                // The remembered password is stored again under AppKeys.DUMMY_DEVICE_ID, so after
                // this login the biometric path reads it with that key (ModelVersion 2 and later).
                lpm.VersionUpdate(ww, AppKeys.DUMMY_DEVICE_ID);
                LocalPincodeModel.SaveUserChanges(lpm);
            }

            CurrentUser = userModel;

            //Succesvol ingelogd!
            StopLoadingData();
            // Replacing MainPage ends this page. StopLoadingData is called just before so the
            // loading dialog does not stay over the new page.
            Application.Current.MainPage = new Pages.AppContainer();

            return true;
        }

        bool InloggenMislukt(InlogfoutEnum foutCode)
        {
            string msg = "Inloggen mislukt. ";

            // The numeric value of the error code is shown in brackets so a user can report it.
            // The default case has no code prefix.
            msg += foutCode switch
            {
                InlogfoutEnum.GeenVerbinding => string.Format($"[{(int)foutCode}] Er is geen verbinding met de server mogelijk."),
                InlogfoutEnum.GeenGegevens => string.Format($"[{(int)foutCode}] Er ontbreken gegevens om in te kunnen loggen. Gebruikersnaam en wachtwoord zijn verplichte velden."),
                InlogfoutEnum.VerkeerdeGegevens => string.Format($"[{(int)foutCode}] Er zijn verkeerde gegevens ingevuld. Controleer of u de juiste gebruikersnaam en het bijhorende wachtwoord heeft ingevuld."),
                InlogfoutEnum.TweeFactorAuthenticatie => string.Format($"[{(int)foutCode}] U heeft niet de juiste authenticatiecode ingevuld. Het kan zijn dat deze net verlopen is."),
                InlogfoutEnum.VerkeerdePincode => string.Format($"[{(int)foutCode}] Er is een verkeerde pincode ingevuld. Controleer of u de juiste gebruiker heeft geselecteerd."),
                InlogfoutEnum.TeKortePincode => string.Format($"[{(int)foutCode}] Er is een te korte pincode opgegeven. De minimale lengte is {LocalPincodeModel.AantalCijfers} cijfers."),
                InlogfoutEnum.TijdelijkGeblokkeerd => string.Format($"[{(int)foutCode}] Door meerdere mislukte inlogpogingen is de toegang vanuit de app tijdelijk geblokkeerd."),
                InlogfoutEnum.GeenFaceIDMatch => string.Format($"[{(int)foutCode}] Inloggen met FaceID of TouchID is helaas niet gelukt. Probeer het nogmaals of log in met uw gebruikersnaam en wachtwoord."),
                _ => "Er heeft zich een onbekende fout voorgedaan. Probeer het (later) nog eens.",
            };

            UserDialogs.Instance.Toast(new ToastConfig(msg)
            {
                Duration = TOAST_TIME_IN_SECONDS,
                BackgroundColor = Color.FromHex(Utilities.HexColors.Afgekeurd),
                MessageTextColor = Color.White,
                Position = ToastPosition.Bottom
            });

            // Every failure path ends here, which brings the login button and busy state back even
            // if loading was never started.
            StopLoadingData();
            return false;
        }

        private async Task<bool> CheckTwoFactorAuthentication(AlviVioUser user)
        {
            //Vraag om een authentificatie code en probeer vervolgens opnieuw in te loggen
            var code = await DisplayPromptAsync("Authentificatie in twee stappen", "Voor deze gebruiker is authenticatie in twee stappen ingeschakeld. Gebruik uw authenticator-app om de bijhorende code op te zoeken.", "OK", "Annuleren", "Code", 10, Keyboard.Numeric);

            if (string.IsNullOrEmpty(code))
            {
                // "Geen code" matches none of the catch branches, so cancelling or leaving the
                // code empty only hides the loading indicator and shows no toast.
                throw new Exception("Geen code");
            }

            var success = await user.EenmaligeCode(code);

            // The login counts only when the server reply equals "=OK" exactly; any other reply is
            // treated as a wrong code.
            return success.Equals("=OK");
        }


        async void OnLoonPortaalSettingsPressed(object sender, EventArgs ea)
        {
            var nameString = "";

            //Kijken of er al un username is opgegeven
            if (App.IS_DEBUG_MODE && LoonPortaalUsers.Count == 0)
            {
                //Eerste keer im debug mode. username opvragen als deze nog niet is opgegeven
                var promptResult = await UserDialogs.Instance.PromptAsync("username?", "geef username", "GO!", "Annuleren", "", InputType.Default);
                nameString = promptResult.Text;
            }
            else
            {
                //App is in prod mode of er is al een username bekend
                if (LoonPortaalUsers.Count == 1)
                {
                    nameString = LoonPortaalUsers[0];
                }
                else if (LoonPortaalUsers.Count > 1)
                {
                    // ActionSheetAsync returns the cancel text when cancelled, which is why
                    // "Annuleren" is filtered out below.
                    nameString = await UserDialogs.Instance.ActionSheetAsync("Welke gebruiker?", "Annuleren", null, null, LoonPortaalUsers.ToArray());
                }
            }

            // With zero portal users in production mode, nameString stays empty and no page opens.
            if (!string.IsNullOrEmpty(nameString) && !nameString.Equals("Annuleren"))
            {
                await this.Navigation.PushModalAsync(new NavigationPage(new Pages.LoonPortaalPage(nameString)), true);
            }

        }

        async void OnInformatieClicked(object sender, EventArgs ea)
        {
            await this.Navigation.PushModalAsync(new NavigationPage(new Pages.InformatiePage()), true);
        }

        private void OnGebruikersnaamEnterPressed(object sender, EventArgs e)
        {
            //As soon as the Go <-- button is pressed, move focus to the password entry
            wachtwoord.Focus();
        }

        private void OnWachtwoordEnterPressed(object sender, EventArgs e)
        {
            // The Enter key on the password field runs the same checks and login as the button.
            OnLoginButtonClicked(sender, e);
        }

        /// <summary>
        /// Disabling the button while a login runs stops a second attempt from starting at the same
        /// time.
        /// </summary>
        private void StartLoadingData(string msg = null)
        {
            UserDialogs.Instance.ShowLoading(string.IsNullOrEmpty(msg) ? "Laden..." : msg);
            aanmeldButton.IsEnabled = false;
            this.IsBusy = true;
        }

        private void StopLoadingData()
        {
            this.IsBusy = false;
            aanmeldButton.IsEnabled = true;
            UserDialogs.Instance.HideLoading();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (VisibleView == LoginViewEnum.UsernameWachtwoord)
            {
                //Focus on the gebruikersnaam entry, hides the keyboard with autocomplete
                gebruikersnaam.Focus();
            }

            // Read again each time the page appears, so accounts added on the portal page show the
            // settings button on return. Invalid JSON here would throw inside an async void
            // method.
            var loonPortAalUsersString = await SecureStorage.GetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE);
            if (!string.IsNullOrEmpty(loonPortAalUsersString))
            {
                LoonPortaalUsers = JsonConvert.DeserializeObject<List<string>>(loonPortAalUsersString);
            }
            else
            {
                LoonPortaalUsers = new List<string>();
            }
            LoonPortaalSettingsButton.IsVisible = (IS_DEBUG_MODE || LoonPortaalUsers.Count > 0) ? true : false;
            LoonPortaalSettingsButton.IsEnabled = (IS_DEBUG_MODE || LoonPortaalUsers.Count > 0) ? true : false;
        }
    }
}
