/*
 * Runs the sign-in screen: it lists users stored on the device with their saved login method, or
 * shows username and password fields when none are stored. Picking a stored user leads to a PIN
 * prompt, a biometric check or a password prompt; each of these gets a password and passes it,
 * with the stored entry, to InlogPogingUitvoeren. Typed credentials take the same path without an
 * entry, and only then is two-factor checked. A success builds the current user, updates the
 * stored entry and replaces the main page, while failures become a toast through InloggenMislukt.
 * The handlers share the Users list, the static VisibleView and the loading state that
 * StartLoadingData sets and StopLoadingData clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AlviVio.Interfaces;
using AlviVio.Models;
using AlviVio.Mobile.Web;
using AlviVio.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static AlviVio.App;
using static AlviVio.Utils.Utilities;

namespace AlviVio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
		string username;
		string password;
		bool foundmatch;

		/// <summary>
		/// Controls created in code by InitializeComponent; every handler below assumes they exist,
		/// so InitializeComponent must have run first.
		/// </summary>
		private Button LoonPortaalSettingsButton;
		private Label langeInformatiePinCodeLabel;
		private StackLayout LayoutLoginWithUsername;
		private Button SelecteerGebruikerButton;
		private Entry gebruikersnaam;
		private Entry wachtwoord;
		private Xamarin.Forms.Switch isWachtwoordZichtbaarSwitch;
		private Button aanmeldButton;
		private StackLayout LayoutLoginWithCode;
		private ListView loginListView;
		private FlexLayout DebugAccountsLayout;
		private Button loginKroket;
		private Button loginBoef;
		private Button loginTestWG;
		private Button loginTestKlant;

        /// <summary>
        /// Stored users sorted newest login first, followed by one extra "Andere gebruiker" entry
        /// that Initialize appends; it is also the list bound to loginListView.
        /// </summary>
        List<LocalPincodeModel> Users;
        /// <summary>
        /// Names read from secure storage as a JSON string array; always non-null once Initialize
        /// or OnAppearing has run, empty when nothing is stored.
        /// </summary>
        List<string> LoonPortaalUsers;

        public LoginPage()
        {
            // InitializeComponent comes before Initialize because Initialize writes to the
            // controls it creates. Initialize is async void, so the constructor returns before the
            // user list is loaded.
            CurrentAppPage = AppPageEnum.Login;
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Rebuilds the screen state from storage: loads and sorts users, reads the Loon Portaal
        /// names, picks the list view or the credentials view, and binds the list. Deleting a user
        /// calls it again to refresh.
        /// </summary>
        private async void Initialize()
        {
            //Vult lijst met users uit Database (gevuld met claims uit de AppCode)
            Users = await LocalPincodeModel.GetUsers();
            // Compares u2 to u1, so the order is descending: a user last seen today comes before
            // one last seen a week ago.
            Users.Sort((u1, u2) => u2.LastLogin.CompareTo(u1.LastLogin));

            //LoAdding the Loon Portaal pages if the user has a Loon Portaal account
            var loonPortaalUsersString = await SecureStorage.GetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE);
            // A missing or empty stored value gives an empty list instead of a deserialization
            // call, so the Count checks below never see null.
            if (!string.IsNullOrEmpty(loonPortaalUsersString))
            {
                LoonPortaalUsers = JsonConvert.DeserializeObject<List<string>>(loonPortaalUsersString);
            }
            else
            {
                LoonPortaalUsers = new List<string>();
            }

            // In debug mode the button shows even with no stored names, which lets
            // OnLoonPortaalSettingsPressed prompt for one.
            LoonPortaalSettingsButton.IsVisible = IS_DEBUG_MODE || LoonPortaalUsers.Count > 0;
            LoonPortaalSettingsButton.IsEnabled = IS_DEBUG_MODE || LoonPortaalUsers.Count > 0;

            // The count is taken before the "Andere gebruiker" entry is added, so that entry alone
            // never switches the screen to the list view.
            VisibleView = Users.Count >= 1 ? LoginViewEnum.Gebruikerslijst : LoginViewEnum.UsernameWachtwoord;

            //Button enabled als er users in de lijst staan
            SelecteerGebruikerButton.IsVisible = (Users.Count >= 1);

            //Zichtbaarheid controles aanpassingen
            LayoutLoginWithCode.IsVisible = VisibleView == LoginViewEnum.Gebruikerslijst;
            // Both layouts share grid row 5, column 1, so exactly one of them should be visible at
            // a time.
            LayoutLoginWithUsername.IsVisible = VisibleView == LoginViewEnum.UsernameWachtwoord;

            //Nieuw element voor het toevoegen van een nieuwe user
            LocalPincodeModel lpm = new LocalPincodeModel {
                Gebruikersnaam = "Andere gebruiker",
                LastLogin = DateTime.MinValue,
                LoginType = UserInlogType.Geen,
                Wachtwoord = "XXX"
            };
            // Added after the sort so it is always the last row; its LastLogin of
            // DateTime.MinValue and type Geen make the row templates and OnUserSelected treat it
            // as the switch to manual login.
            Users.Add(lpm);

            loginListView.ItemsSource = Users;

            //Toont de lange uitleg over pinCode en gelijke info
            langeInformatiePinCodeLabel.IsVisible = VersionTracking.IsFirstLaunchEver;

            //Voor mijn test users ook inloggen met het wachtwoord
            DebugAccountsLayout.IsVisible = IS_DEBUG_MODE;
        }

        /// <summary>
        /// Routes a tapped row to the login flow that matches its stored LoginType; any other type,
        /// such as the "Andere gebruiker" row, opens the username and password fields.
        /// </summary>
        void OnUserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with a null item; this return
            // ends that second call.
            if (e.SelectedItem == null) { return; }

            // Clearing the selection lets the same row be tapped again after a failed or cancelled
            // attempt.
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
                // Switching views here also updates VisibleView, so OnAppearing focuses the
                // username entry the next time the page shows.
                LayoutLoginWithCode.IsVisible = false;
                LayoutLoginWithUsername.IsVisible = true;

                VisibleView = LoginViewEnum.UsernameWachtwoord;
            }

        }



        async void OnRemoveUserFromDevice(object sender, EventArgs ea)
        {
            // Called from the "Vergeet gebruiker" context action that CreateUserTemplate adds to
            // each row; this sender is the MenuItem that DeleteLoginAsync reads.
            DeleteLoginAsync(sender, ea);
        }

        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            // Both fields must be filled; otherwise a GeenGegevens toast is shown and no request
            // is sent. No stored entry is passed, so two-factor checking applies.
            if (!string.IsNullOrEmpty(gebruikersnaam.Text) && !string.IsNullOrEmpty(wachtwoord.Text))
            {
                await InlogPogingUitvoeren(gebruikersnaam.Text, wachtwoord.Text);
            }
            else
            {
                InloggenMislukt(InlogfoutEnum.GeenGegevens);
            }
        }

        /// <summary>
        /// Goes back from the credentials fields to the stored-user list and removes focus from
        /// both entries so the keyboard closes.
        /// </summary>
        private void OnKiesGebruikerClicked(object sender, EventArgs e)
        {
            LayoutLoginWithUsername.IsVisible = false;
            LayoutLoginWithCode.IsVisible = true;

            gebruikersnaam.Unfocus();
            wachtwoord.Unfocus();
            VisibleView = LoginViewEnum.Gebruikerslijst;
        }

        /// <summary>
        /// Shows a numeric password prompt and, when it is confirmed, turns the PIN into the stored
        /// password through lpm.GetPassword.
        /// </summary>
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

            // The callback runs after the dialog closes; cancelling or confirming an empty field
            // does nothing.
            input.SetAction(async pr =>
            {
                if (!string.IsNullOrEmpty(pr.Text) && pr.Ok)
                {
                    // A PIN shorter than LocalPincodeModel.AantalCijfers is rejected before
                    // GetPassword is called.
                    if (pr.Text.Length < LocalPincodeModel.AantalCijfers) { InloggenMislukt(InlogfoutEnum.TeKortePincode); return; }
                    string password = await lpm.GetPassword(pr.Text);

                    // An empty result from GetPassword is handled as a wrong PIN.
                    if (string.IsNullOrEmpty(password))
                    {
                        InloggenMislukt(InlogfoutEnum.VerkeerdePincode);
                    }
                    else 
                    {
                        // Passing lpm skips two-factor and lets InloggenGeslaagd update this
                        // entry's LastLogin.
                        await InlogPogingUitvoeren(lpm.Gebruikersnaam, password, lpm);
                    }
                }
            });

            UserDialogs.Instance.Prompt(input);

        }

        /// <summary>
        /// Returns silently when App.canUseBiometricAuthentication is false; a failed or cancelled
        /// scan shows GeenFaceIDMatch.
        /// </summary>
        async void PrepareLoginBiometric(LocalPincodeModel lpm)
        {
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

                // An empty recovered password gives VerkeerdeGegevens before any server call is
                // made.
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
        /// <summary>
        /// Asks for the typed password of a stored user. Cancel does nothing, and OK with an empty
        /// field gives VerkeerdeGegevens.
        /// </summary>
        async void PrepareLoginWachtwoord(LocalPincodeModel lpm)
        {
            var ww = await UserDialogs.Instance.PromptAsync("Geef het wachtwoord voor gebruiker " + lpm.Gebruikersnaam + " op.", "Wachtwoord " + lpm.Gebruikersnaam, "Inloggen", "Annuleren", "", InputType.Password);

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

        /// <summary>
        /// Validates the credentials against the server and ends in either InloggenGeslaagd or a
        /// failure path. Each path clears the loading state that StartLoadingData sets here,
        /// through InloggenGeslaagd, InloggenMislukt or a direct StopLoadingData call.
        /// </summary>
        async Task<bool> InlogPogingUitvoeren(string gebruikersnaam, string wachtwoord, LocalPincodeModel lpm = null)
        {
            try
            {
                StartLoadingData("Inloggen");

                var validUser = await AlviVioUser.GetAsync(gebruikersnaam, wachtwoord, UserType.Auto, null);

                // A null user returns false after StopLoadingData, like the failed logins below.
                if (validUser != null)
                {
                    // lpm is null only for logins typed into the fields, so two-factor is asked
                    // only there. Stored PIN, biometric and password logins skip it.
                    if (lpm == null && validUser.Uses2FA)
                    {
                        //Pas 2FA vragen als de gebruiker handmatig inlogt en 2FA geconfigureerd heeft
                        var validCode = await CheckTwoFactorAuthentication(validUser);

                        if (!validCode)
                        {
                            // The message contains "Two-Factor", so the catch below maps it to
                            // TweeFactorAuthenticatie.
                            throw new Exception("Two-Factor Authentication: Unauthorized");
                        }
                    }

                    //Inloggen was geslaagd
                    return await InloggenGeslaagd(validUser, wachtwoord, lpm);
                }
                else
                {
                    StopLoadingData();
                    return false;
                }
            }
            catch (Exception e)
            {
                Mobile.Logging.Log.WriteLine(e.Message, e.StackTrace);

                // Failures are told apart only by text in the exception message, checked in this
                // order. A message that matches none of them, such as "Geen code" from
                // CheckTwoFactorAuthentication, only stops the loading indicator and shows no
                // toast.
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

        /// <summary>
        /// Turns a validated server user into the app's current user, links it to a stored entry
        /// when one exists, and opens the main container.
        /// </summary>
        async Task<bool> InloggenGeslaagd(AlviVioUser validUser, string ww, LocalPincodeModel lpm = null)
        {
            // The notification flag is true only when secure storage holds a non-empty value under
            // the username followed by "-PUSH".
            var userModel = new LocalUserModel(validUser, ww);

            userModel.ReceivesNotifications = !string.IsNullOrEmpty(await SecureStorage.GetAsync(userModel.Username + "-PUSH"));

            // For a typed login, the autofill manager is told to commit, and the Users list is
            // searched for an entry whose name equals the server's UserName exactly
            // (case-sensitive).
            if (lpm == null)
            {
                // A typed login: the autofill service may now offer to save it.
                DependencyService.Get<ICrossAutofillManager>().Commit();
                //Zoek bij de ingevoerde username een eventuele PincodeModel
                var bekendeGebruiker = Users.Find(u => u.Gebruikersnaam.Equals(validUser.UserName));

                if (bekendeGebruiker != null)
                {
                    //Als de gebruiker bij jezelf bekend is, voer deze mee in het UserModel voor later hergebruik
                    lpm = bekendeGebruiker;
                }
            }

            // InlogType is Geen only when no stored entry applies, so inside the next block lpm is
            // never null.
            userModel.InlogType = lpm == null ? UserInlogType.Geen : lpm.LoginType;

            //Als de gebruiker in kan loggen met behulp van een Pincode/FaceID/Anders
            if (userModel.InlogType != UserInlogType.Geen)
            {
                lpm.LastLogin = DateTime.Now;
                // Uses the password that just worked together with AppKeys.DUMMY_DEVICE_ID;
                // PrepareLoginBiometric reads entries with ModelVersion 2 or higher using that
                // same key.
                lpm.VersionUpdate(ww, AppKeys.DUMMY_DEVICE_ID);
                LocalPincodeModel.SaveUserChanges(lpm);
            }

            // CurrentUser is set before MainPage is replaced, so the new container can read it.
            CurrentUser = userModel;

            //Succesvol ingelogd!
            StopLoadingData();
            Application.Current.MainPage = new Pages.AppContainer();

            return true;
        }

        /// <summary>
        /// Shows a red toast at the bottom, prefixed with "[n]" where n is the integer value of
        /// foutCode, then stops the loading indicator. It always returns false so callers can
        /// return its result.
        /// </summary>
        bool InloggenMislukt(InlogfoutEnum foutCode)
        {
            string msg = "Inloggen mislukt. ";

            msg += foutCode switch
            {
                InlogfoutEnum.GeenVerbinding => $"[{(int)foutCode}] Er is geen verbinding met de server mogelijk.",
                InlogfoutEnum.GeenGegevens => $"[{(int)foutCode}] Er ontbreken gegevens om in te kunnen loggen. Gebruikersnaam en wachtwoord zijn verplichte velden.",
                InlogfoutEnum.VerkeerdeGegevens => $"[{(int)foutCode}] Er zijn verkeerde gegevens ingevuld. Controleer of u de juiste gebruikersnaam en het bijhorende wachtwoord heeft ingevuld.",
                InlogfoutEnum.TweeFactorAuthenticatie => $"[{(int)foutCode}] U heeft niet de juiste authenticatiecode ingevuld. Het kan zijn dat deze net verlopen is.",
                InlogfoutEnum.VerkeerdePincode => $"[{(int)foutCode}] Er is een verkeerde pincode ingevuld. Controleer of u de juiste gebruiker heeft geselecteerd.",
                InlogfoutEnum.TeKortePincode => $"[{(int)foutCode}] Er is een te korte pincode opgegeven. De minimale lengte is {LocalPincodeModel.AantalCijfers} cijfers.",
                InlogfoutEnum.TijdelijkGeblokkeerd => $"[{(int)foutCode}] Door meerdere mislukte inlogpogingen is de toegang vanuit de app tijdelijk geblokkeerd.",
                InlogfoutEnum.GeenFaceIDMatch => $"[{(int)foutCode}] Inloggen met FaceID of TouchID is helaas niet gelukt. Probeer het nogmaals of log in met uw gebruikersnaam en wachtwoord.",
                _ => "Er heeft zich een onbekende fout voorgedaan. Probeer het (later) nog eens.",
            };

            UserDialogs.Instance.Toast(new ToastConfig(msg)
            {
                Duration = TOAST_TIME_IN_SECONDS,
                BackgroundColor = Color.FromHex(Utilities.HexColors.Afgekeurd),
                MessageTextColor = Color.White,
                Position = ToastPosition.Bottom
            });

            StopLoadingData();
            return false;
        }

        /// <summary>
        /// Asks for a one-time code of at most 10 characters on a numeric keyboard. It returns true
        /// only when EenmaligeCode answers exactly "=OK". An empty or cancelled prompt throws, and
        /// the caller's catch handles it.
        /// </summary>
        private async Task<bool> CheckTwoFactorAuthentication(AlviVioUser user)
        {
            //Vraag om een authentificatie code en probeer vervolgens opnieuw in te loggen
            var code = await DisplayPromptAsync("Authentificatie in twee stappen", "Voor deze gebruiker is authenticatie in twee stappen ingeschakeld. Gebruik uw authenticator-app om de bijhorende code op te zoeken.", "OK", "Annuleren", "Code", 10, Keyboard.Numeric);

            if (string.IsNullOrEmpty(code))
            {
                throw new Exception("Geen code");
            }

            var success = await user.EenmaligeCode(code);

            return success.Equals("=OK");
        }


        /// <summary>
        /// Picks which Loon Portaal name to open: a prompt in debug mode when none are stored, the
        /// only name when there is one, or an action sheet when there are several. With no names
        /// outside debug mode, nameString stays empty and nothing opens.
        /// </summary>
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
                    nameString = await UserDialogs.Instance.ActionSheetAsync("Welke gebruiker?", "Annuleren", null, null, LoonPortaalUsers.ToArray());
                }
            }

            // Skips the modal when the choice is empty or is the sheet's "Annuleren" cancel text.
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

        /// <summary>
        /// Pressing return in the password field runs the same checks as the login button.
        /// </summary>
        private void OnWachtwoordEnterPressed(object sender, EventArgs e)
        {
            OnLoginButtonClicked(sender, e);
        }

        /// <summary>
        /// Shows the loading dialog and disables aanmeldButton until StopLoadingData enables it
        /// again, so each call here needs a matching StopLoadingData on every outcome.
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

        /// <summary>
        /// Runs each time the page shows, including after the Loon Portaal or information modal
        /// closes. It refreshes the stored Loon Portaal names so the settings button matches what
        /// is now in storage.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // VisibleView is still NogNietBepaald until Initialize has set it, and then no focus
            // is given.
            if (VisibleView == LoginViewEnum.UsernameWachtwoord)
            {
                //Focus on the gebruikersnaam entry, hides the keyboard with autocomplete
                gebruikersnaam.Focus();
            }

            var loonPortaalUsersString = await SecureStorage.GetAsync(AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE);
            if (!string.IsNullOrEmpty(loonPortaalUsersString))
            {
                LoonPortaalUsers = JsonConvert.DeserializeObject<List<string>>(loonPortaalUsersString);
            }
            else
            {
                LoonPortaalUsers = new List<string>();
            }
            LoonPortaalSettingsButton.IsVisible = IS_DEBUG_MODE || LoonPortaalUsers.Count > 0;
            LoonPortaalSettingsButton.IsEnabled = IS_DEBUG_MODE || LoonPortaalUsers.Count > 0;
        }

        // Het bevat het huidige inzicht, de gebruikersnaam/wachtwoord velden of pincode invoer velden.
        private static LoginViewEnum VisibleView = LoginViewEnum.NogNietBepaald;

        /// <summary>
        /// Removes the stored login method of the user whose row was swiped, after the user
        /// confirms. It then rebuilds the list through Initialize.
        /// </summary>
        private async void DeleteLoginAsync(object sender, EventArgs e)
        {
            // De gebruikersnaam van de optie, hoofdletter gevoelig.
            var naam = (sender as MenuItem).CommandParameter as string;

            // The name comes from the MenuItem's CommandParameter, which CreateUserTemplate binds
            // to Gebruikersnaam; the appended "Andere gebruiker" row cannot be deleted.
            if (naam.Equals("Andere gebruiker"))
            {
                // Dit is de switch voor andere gebruiker, geen actie.
                return;
            }

            // Zoek de unieke user zodat we kunnen bepalen met wat hij kan inloggen.
            var inlogType = Users.Find(u => u.Gebruikersnaam.Equals(naam)).LoginType;

            // The enum name of the login type is placed into both the confirmation text and the
            // success toast.
            var pincodeTekst = inlogType.ToString();

            var gebruikerAction = await UserDialogs.Instance.ConfirmAsync("Door op OK te drukken, kan " + naam + " niet meer inloggen met " + pincodeTekst + ". Wilt u dat?", naam + " vergeten", "OK, vergeten", "Annuleren");

            if (gebruikerAction)
            {
                // Verwijder de unieke user naam.
                LocalPincodeModel.DeleteUser(naam);

                // Geef feedback aan de gebruiker dat het is gelukt.
                UserDialogs.Instance.Toast(new ToastConfig("De gebruiker " + naam + " kan niet meer inloggen met " + pincodeTekst + ".")
                {
                    MessageTextColor = Color.White,
                    BackgroundColor = Color.FromHex(HexColors.Gewijzigd),
                    Position = ToastPosition.Bottom,
                    Duration = App.TOAST_TIME_IN_SECONDS
                });

                // Ververs het scherm met de gebruikersnamen en pincode logins.
                Initialize();
            }
        }

        /// <summary>
        /// Builds each list row: a context action that forgets the user, an icon, the name and the
        /// last login time. Triggers on LoginType change how the row looks.
        /// </summary>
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
                // Rows whose LoginType matches "0" get a transparent background instead of the
                // translucent white set above.
                rowLayout.Triggers.Add(CreateLoginTypeTrigger(typeof(StackLayout), "0", VisualElement.BackgroundColorProperty, new Color(1, 1, 1, 0)));

                var iconLabel = new Label
                {
                    Text = "\uF234",
                    FontFamily = "FAS",
                    FontSize = 35,
                    Padding = new Thickness(0, 0, 5, 0)
                };
                iconLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
                // These three triggers replace the default icon glyph, one for each of the
                // LoginType values "1", "2" and "3".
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
                // For "0" rows the name keeps size 17, and the date line below is replaced with a
                // prompt text, so the DateTime.MinValue of the "Andere gebruiker" row is never
                // shown.
                userNameLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "0", Label.FontSizeProperty, 17d));
                textLayout.Children.Add(userNameLabel);

                var lastLoginLabel = new Label
                {
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The format prints weekday, day, short month, year and 24-hour time with seconds,
                // and the names follow the current culture.
                lastLoginLabel.SetBinding(Label.TextProperty, new Binding("LastLogin", stringFormat: "{0:dddd dd MMM yyyy, HH\\:mm\\:ss}"));
                lastLoginLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
                lastLoginLabel.Triggers.Add(CreateLoginTypeTrigger(typeof(Label), "0", Label.TextProperty, "Log in als een andere gebruiker"));
                textLayout.Children.Add(lastLoginLabel);

                rowLayout.Children.Add(textLayout);
                cell.View = rowLayout;
                return cell;
            });
        }

        /// <summary>
        /// Builds a DataTrigger on the item's LoginType binding that sets property to value while
        /// the binding equals loginType. The loginType value is given as a string.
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

        #region InnerClass(es)
        /// <summary>
        /// Which of the two overlapping layouts is shown; NogNietBepaald is the starting value
        /// before Initialize has chosen.
        /// </summary>
        private enum LoginViewEnum
        {
            NogNietBepaald = -1,
            Gebruikerslijst = 1,
            UsernameWachtwoord = 2
        }
        #endregion

		/// <summary>
		/// Builds the whole page in code. Row 0 is 30 units tall on iOS and 0 elsewhere, rows 1 to
		/// 7 size to their content, and row 8 takes the rest. Both login layouts sit in row 5, the
		/// test-account buttons in row 7, and the 5-unit outer columns frame the content.
		/// </summary>
		private void InitializeComponent()
		{
			Title = "Mijn AlviVio";
			this.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");

			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Device.RuntimePlatform == Device.iOS ? 30 : 0) });
			for (int rij = 0; rij < 7; rij++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });

			// Bovenbalk met de knoppen voor instellingen en informatie
			StackLayout bovenbalkLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetRow(bovenbalkLayout, 1);
			Grid.SetColumn(bovenbalkLayout, 1);

			LoonPortaalSettingsButton = new Button
			{
				Text = "\uE4E5",
				FontFamily = "FAS",
				FontSize = 26,
				Padding = new Thickness(20, 15),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			LoonPortaalSettingsButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			LoonPortaalSettingsButton.SetDynamicResource(BackgroundColorProperty, "Success");
			LoonPortaalSettingsButton.Pressed += OnLoonPortaalSettingsPressed;
			bovenbalkLayout.Children.Add(LoonPortaalSettingsButton);

			Button informatieButton = new Button
			{
				Text = "\uF05A",
				FontFamily = "FAS",
				FontSize = 26,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			informatieButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			informatieButton.SetDynamicResource(BackgroundColorProperty, "Primary");
			informatieButton.Pressed += OnInformatieClicked;
			bovenbalkLayout.Children.Add(informatieButton);
			grid.Children.Add(bovenbalkLayout);

			langeInformatiePinCodeLabel = new Label
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Text = "Via 'Instellingen' kunt u aangeven dat u met een pincode of met FaceID of TouchID wilt inloggen. Dan is deze knop ook beschikbaar.",
				Padding = new Thickness(5)
			};
			langeInformatiePinCodeLabel.SetDynamicResource(BackgroundColorProperty, "Info");
			langeInformatiePinCodeLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");
			Grid.SetRow(langeInformatiePinCodeLabel, 2);
			Grid.SetColumn(langeInformatiePinCodeLabel, 0);
			Grid.SetColumnSpan(langeInformatiePinCodeLabel, 3);
			grid.Children.Add(langeInformatiePinCodeLabel);

			Label titelLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				FontSize = 50,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				FormattedText = new FormattedString
				{
					Spans =
					{
						new Span { Text = "Mijn\n" },
						new Span { Text = "Alvivio" }
					}
				}
			};
			titelLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			Grid.SetRow(titelLabel, 3);
			Grid.SetColumn(titelLabel, 1);
			grid.Children.Add(titelLabel);

			// Inloggen met gebruikersnaam en wachtwoord
			LayoutLoginWithUsername = new StackLayout();
			Grid.SetRow(LayoutLoginWithUsername, 5);
			Grid.SetColumn(LayoutLoginWithUsername, 1);

			SelecteerGebruikerButton = new Button
			{
				Text = "Kies een gebruiker",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsVisible = true,
				Margin = new Thickness(0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			SelecteerGebruikerButton.Pressed += OnKiesGebruikerClicked;
			SelecteerGebruikerButton.SetDynamicResource(BackgroundColorProperty, "LoginButtonColor");
			SelecteerGebruikerButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			LayoutLoginWithUsername.Children.Add(SelecteerGebruikerButton);

			StackLayout gebruikersnaamLayout = new StackLayout { Spacing = 10 };
			Label gebruikersnaamLabel = new Label
			{
				Text = "Gebruikersnaam",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			gebruikersnaamLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			gebruikersnaamLayout.Children.Add(gebruikersnaamLabel);

			gebruikersnaam = new Entry
			{
				Keyboard = Keyboard.Email,
				PlaceholderColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default,
				BackgroundColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#11ffffff") : Color.Default,
				TextColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default
			};
			gebruikersnaam.Completed += OnGebruikersnaamEnterPressed;
			gebruikersnaam.Effects.Add(new AutofillEffect { Type = AutofillContentType.Username });
			gebruikersnaamLayout.Children.Add(gebruikersnaam);
			LayoutLoginWithUsername.Children.Add(gebruikersnaamLayout);

			isWachtwoordZichtbaarSwitch = new Xamarin.Forms.Switch
			{
				HorizontalOptions = LayoutOptions.Start,
				IsToggled = false
			};
			isWachtwoordZichtbaarSwitch.SetDynamicResource(Xamarin.Forms.Switch.OnColorProperty, "SwitchIsOnColor");

			StackLayout wachtwoordLayout = new StackLayout { Spacing = 10 };
			Label wachtwoordLabel = new Label
			{
				Text = "Wachtwoord",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			wachtwoordLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			wachtwoordLayout.Children.Add(wachtwoordLabel);

			wachtwoord = new Entry
			{
				Keyboard = Keyboard.Default,
				IsPassword = true,
				BackgroundColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#11ffffff") : Color.Default,
				TextColor = Device.RuntimePlatform == Device.Android ? Color.White : Color.Default
			};
			wachtwoord.Completed += OnWachtwoordEnterPressed;
			wachtwoord.Effects.Add(new AutofillEffect { Type = AutofillContentType.Password });

			// Het wachtwoord wordt getoond zolang de schakelaar 'Toon wachtwoord' aan staat
			DataTrigger toonWachtwoordTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("IsToggled", source: isWachtwoordZichtbaarSwitch),
				Value = "True"
			};
			toonWachtwoordTrigger.Setters.Add(new Setter { Property = Entry.IsPasswordProperty, Value = false });
			wachtwoord.Triggers.Add(toonWachtwoordTrigger);

			DataTrigger verbergWachtwoordTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("IsToggled", source: isWachtwoordZichtbaarSwitch),
				Value = "False"
			};
			verbergWachtwoordTrigger.Setters.Add(new Setter { Property = Entry.IsPasswordProperty, Value = true });
			wachtwoord.Triggers.Add(verbergWachtwoordTrigger);

			wachtwoordLayout.Children.Add(wachtwoord);
			LayoutLoginWithUsername.Children.Add(wachtwoordLayout);

			StackLayout toonWachtwoordLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				IsVisible = false,
				Spacing = 10
			};
			toonWachtwoordLayout.Children.Add(isWachtwoordZichtbaarSwitch);
			Label toonWachtwoordLabel = new Label
			{
				Text = "Toon wachtwoord",
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 15
			};
			toonWachtwoordLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			toonWachtwoordLayout.Children.Add(toonWachtwoordLabel);
			LayoutLoginWithUsername.Children.Add(toonWachtwoordLayout);

			aanmeldButton = new Button
			{
				Margin = new Thickness(0, 20),
				Text = "Aanmelden",
				FontSize = 20,
				HeightRequest = 85
			};
			aanmeldButton.SetDynamicResource(Button.TextColorProperty, "TitleColor");
			aanmeldButton.SetDynamicResource(BackgroundColorProperty, "LoginButtonColor");
			aanmeldButton.Clicked += OnLoginButtonClicked;
			LayoutLoginWithUsername.Children.Add(aanmeldButton);
			grid.Children.Add(LayoutLoginWithUsername);

			// Inloggen als een eerder opgeslagen gebruiker
			LayoutLoginWithCode = new StackLayout();
			Grid.SetRow(LayoutLoginWithCode, 5);
			Grid.SetColumn(LayoutLoginWithCode, 1);

			Label inloggenAlsLabel = new Label
			{
				Text = "Inloggen als ...",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = 21,
				Margin = new Thickness(5, 15, 5, 5)
			};
			inloggenAlsLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
			LayoutLoginWithCode.Children.Add(inloggenAlsLabel);

			loginListView = new ListView
			{
				HasUnevenRows = true
			};
			loginListView.SetDynamicResource(BackgroundColorProperty, "Primary");
			loginListView.ItemTemplate = CreateUserTemplate();
			loginListView.ItemSelected += OnUserSelected;
			LayoutLoginWithCode.Children.Add(loginListView);
			grid.Children.Add(LayoutLoginWithCode);

			// Knoppen voor de test-accounts
			DebugAccountsLayout = new FlexLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				HeightRequest = 50
			};
			Grid.SetColumn(DebugAccountsLayout, 1);
			Grid.SetRow(DebugAccountsLayout, 7);

			Button maakTestAccountButton(string tekst)
			{
				return new Button
				{
					Margin = new Thickness(5),
					Padding = new Thickness(5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = tekst,
					TextColor = Color.White,
					BackgroundColor = Color.Red
				};
			}

			loginKroket = maakTestAccountButton("F. Kroket");
			DebugAccountsLayout.Children.Add(loginKroket);
			loginBoef = maakTestAccountButton("B. Boef");
			DebugAccountsLayout.Children.Add(loginBoef);
			loginTestWG = maakTestAccountButton("Test Beheer");
			DebugAccountsLayout.Children.Add(loginTestWG);
			loginTestKlant = maakTestAccountButton("123456");
			DebugAccountsLayout.Children.Add(loginTestKlant);
			grid.Children.Add(DebugAccountsLayout);

			Content = grid;
		}
    }
}
