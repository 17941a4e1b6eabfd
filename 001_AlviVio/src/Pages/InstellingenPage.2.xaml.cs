using AlviVio.Models;
using AlviVio.Mobile.Data;
using AlviVio.Mobile.Logging;
using AlviVio.Resources;
using AlviVio.Utils.Utilities;
using AlviVio.ViewModel;
using AlviVio.Mobile.Web;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.PushNotification;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstellingenPage : ContentPage
    {
        public async void Notificaties_OnToggled(object sender, ToggledEventArgs tea)
        {
            if (IsBusy) return;
            try
            {
                IPushRegistration registration = null;
                // The user's choice is stored before any check, so it stays set to the switch
                // value even when the simulator check or registration below throws.
                App.CurrentUser.ReceivesNotifications = tea.Value;
                // Push registration is not attempted on a virtual device; the exception lands in
                // the catch below, which turns the switch back off.
                if (DeviceInfo.DeviceType == DeviceType.Virtual) throw new Exception("No notifications on the simulator!");
                if (App.CurrentUser.ReceivesNotifications) // De gebruiker wil notificaties
                {
                    StartLoadingData("Aanmelden voor notificaties");

                    CrossPushNotification.Current.RegisterForPushNotifications();

                    // The per-user "-PUSH" key records the opt-in on this device; it is keyed by
                    // username so several accounts on one device keep separate choices.
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "true");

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

                    this.testNotificatieButton.IsEnabled = true;
                }
                else // De gebruiker wil het niet
                {
                    StartLoadingData("Afmelden voor notificaties");

                    SecureStorage.Remove(App.CurrentUser.Username + "-PUSH");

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

                // A null registration result from either branch counts as failure, so the catch
                // block resets the switch and disables the test button.
                if (registration == null) throw new Exception("Registreren voor notificaties mislukt");
            }
            catch (Exception e)
            {
                Log.WriteLine(e.Message, e.StackTrace);
                UserDialogs.Instance.Toast(new ToastConfig(e.Message)
                {
                    MessageTextColor = Color.White,
                    BackgroundColor = Color.FromHex(HexColors.Verwijdert),
                    Position = ToastPosition.Bottom,
                    Duration = App.TOAST_TIME_IN_SECONDS
                });
                // Setting IsToggled here raises Toggled again; the IsBusy guard at the top only
                // stops that re-entry while loading is still active.
                this.notificatieSwitch.IsToggled = false;
                this.testNotificatieButton.IsEnabled = false;
            }
            finally
            {
                // Runs on every path, including the early throw for virtual devices, so the
                // loading state is always cleared.
                StopLoadingData();
            }
        }

        public async void TestNotificatieButton_Clicked(object? sender, EventArgs args)
        {
            // The test button does nothing while loading or on a simulator, where no push token is
            // available.
            if (IsBusy || DeviceInfo.DeviceType == DeviceType.Virtual) return;

            // The test button is throttled per app session clock: a request is refused until
            // NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN have passed since
            // App.LastRequestedNotification, e.g. with 5 minutes and a last request at 10:00,
            // clicks before 10:05 only show this toast.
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

            if (await DisplayAlert("Test-Notificatie",
                "Door op 'OK' te drukken, wordt er een test-notificatie naar dit apparaat gestuurd. " +
                "\nDeze notificatie gaat naar alle apparaten die geregistreerd zijn voor notificaties met dit account." +
                "\nHet kan enkele minuten duren voordat deze aankomt.", "OK", "Annuleren"))
            {
                StartLoadingData("Notificatie aanvragen");

                // Unregistering and registering again before the request makes the backend hold
                // the current device token when the test notification is created.
                await App.CurrentUser.UnregisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                await App.CurrentUser.RegisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                string notificatieResultaat = await App.CurrentUser.RequestNotificatie(Device.RuntimePlatform);

                StopLoadingData();

                // The server reply is treated as success only when it contains "=OK"; any other
                // text is shown to the user from its second character on.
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

                    App.LastRequestedNotification = DateTime.Now;
                    this.testNotificatieButton.IsEnabled = false;

                    // The timestamp is persisted so the throttle can outlive this page; the format
                    // has no time zone and uses local time from DateTime.Now.
                    await SecureStorage.SetAsync(App.AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP, App.LastRequestedNotification.ToString("yyyy-MM-dd HH:mm:ss"));

                    // Re-enables the button once the throttle interval has elapsed, converted to
                    // milliseconds: 5 minutes gives 5 * 60 * 1000 = 300000.
                    WaitAndExecute(NOTIFICATION_TIJDSVERSCHIL_IN_MINUTEN * 60 * 1000, () => this.testNotificatieButton.IsEnabled = true);
                }
                else if(await DisplayAlert("Testnotificatie", 
                                            "Het maken van een notificatie is mislukt: " + notificatieResultaat.Substring(1, notificatieResultaat.Length - 1) + ". Wilt u opnieuw registreren voor notificaties?", "Opnieuw registreren", "Annuleren"))
                {
                    StartLoadingData("Opnieuw registreren voor notificaties");

                    // Writing "false" and then "true" leaves the stored flag at "true"; only the
                    // final value remains in SecureStorage.
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "false");
                    await SecureStorage.SetAsync(App.CurrentUser.Username + "-PUSH", "true");

                    await App.CurrentUser.UnregisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);
                    await App.CurrentUser.RegisterForNotifications(Device.RuntimePlatform, App.DevicePushNotificationToken);

                    await SecureStorage.SetAsync("MLD-last-requested-notification", App.LastRequestedNotification.ToString("yyyy-MM-dd HH:mm:ss"));

                    StopLoadingData();
                }
            }
        }

        public async void LoginTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(IsBusy) return;

            int loginTypeIndex = loginTypePicker.SelectedIndex;
            // When biometric login is active and the user picks anything other than the PIN
            // option, any locally stored PIN entry for this user is deleted.
            if (DeviceSecurityHelper.IsBiometricSupported() && App.CurrentUser.FingerPrintAuthentication && loginTypeIndex != 1) // Verwijder opgeslagen pincode en wachtwoord 
            {
                LocalPincodeModel.DeleteUser(App.CurrentUser.Username);
            }

            if (loginTypeIndex == 0 && App.CurrentUser.InlogType != UserInlogType.EMail) // E-mail en wachtwoord invoeren
            {
                // Picker positions are zero-based while App.InlogTypes is compared one-based, so
                // index 0 maps to EMail only when that enum value is 1.
                App.CurrentUser.InlogType = (this.loginTypePicker.SelectedIndex + 1) == (int)App.InlogTypes.EMail ? UserInlogType.EMail : UserInlogType.None;
            }
            else if (loginTypeIndex == 1) // Pincode
            {
                UserDialogs.Instance.Alert("Pincode instellen", "Deze optie is nog niet beschikbaar. Neem contact op met het Loon-team voor hulp.");
            }
        }

        /// <summary>
        /// Returns 1 when a PIN was stored and -1 when busy, cancelled, too short or not confirmed.
        /// </summary>
        private async Task<int> RegisterForPincodeAsync()
        {
            if (IsBusy) return - 1;
            LocalPincodeModel pincodeModel = new LocalPincodeModel()
            {
                Gebruikersnaam = App.CurrentUser.Username,
                Wachtwoord = App.CurrentUser.Password,
                LastLogin = App.CurrentUser.LoginTimeStamp,
                LoginType = UserInlogType.PINCode
            };

            var promptResult = await UserDialogs.Instance.PromptAsync(
                    "Geef een pincode op om mee in te loggen. Kies een getal van minimaal 6 cijfers.",
                    "Pincode instellen", "OK", "Annuleren", "XX XX XX", InputType.Number);

            if (!promptResult.Ok || string.IsNullOrEmpty(promptResult.Text)) return -1;
            // Only the length is checked; InputType.Number limits the keyboard, not the content.
            if(promptResult.Text.Length < 6)
            {
                UserDialogs.Instance.Alert("Pincode instellen mislukt", "Een pincode moet uit minimaal 6 cijfers bestaan.", "OK");
                return -1;
            }

            var promptCheckResult = await UserDialogs.Instance.PromptAsync("Geef de zojuist ingestelde pincode op", "Pincode controleren", "OK", "Annuleren", "XX XX XX", InputType.NumericPassword);

            if (!promptCheckResult.Ok || string.IsNullOrEmpty(promptCheckResult.Text))
            {
                // Cancelling the confirmation resets the picker to the first option; the earlier
                // failure exits leave the picker unchanged.
                loginTypePicker.SelectedIndex = 0;
                return -1;
            }

            int result = -1;
            string message = "De twee opgegeven pincodes komen niet overeen. Probeer nogmaals de pincode in te stellen";
            
            if(promptCheckResult.Text.Equals(promptResult.Text)) 
            {
                // Any existing entry is removed first so the user has at most one stored PIN
                // record.
                LocalPincodeModel.DeleteUser(App.CurrentUser.Username);
                LocalPincodeModel.AddUser(pincodeModel, promptResult.Text);
                App.CurrentUser.InlogType = UserInlogType.PINCode;
                result = 1;
                message = "Voor gebruiker " + App.CurrentUser.Username + " is een pincode ingesteld op dit toestel.";
            }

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

        /// <summary>
        /// Returns 1 only after a successful biometric check; on failure the picker falls back to
        /// the first option.
        /// </summary>
        private async Task<int> RegisterForBiometricCheckAsync()
        {
            if (IsBusy) return -1;
            var result = await CrossFingerprint.Current.AuthenticateAsync("Autoriseer om deze gebruiker te kunnen gebruiken op dit apparaat.", "Online MijnAdministratie");
            if (result.Authenticated)
            {
                App.CurrentUser.InlogType = UserInlogType.Biometrisch;
            }
            else
            {
                this.loginTypePicker.SelectedIndex = 0;
            }
            return result.Authenticated ? 1 : -1;
        }

        public async void AutoLogout_OnToggled(object sender, ToggledEventArgs e)
        {
            if (IsBusy) return;
            // Only the in-memory user setting changes; nothing is persisted here.
            App.CurrentUser.AutoLogout = e.Value;
        }
    }
}
