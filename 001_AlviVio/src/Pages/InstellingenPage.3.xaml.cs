using System;
using Xamarin.Forms;
using System.Threading.Tasks;

using AlviVio.Models;
using AlviVio.ViewModels;
using AlviVio.Utils;
using Acr.UserDialogs;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace AlviVio.Pages
{
    public partial class InstellingenPage : ContentPage
    {
        //Inloggen met FaceID aanzetten
        public async Task<int> SetFaceIDFunction()
        {
            // Returns -1 without prompting when a call is already busy or the device cannot do
            // biometric checks; callers get -1 for both this and a failed check, and 2 only on
            // success.
            if (IsBusy || !App.canUseBiometricAuthentication)
                return -1;

            // The flag stays true only while the biometric prompt and re-save run; a failed check
            // resets it before returning.
            InstellingenPage.SetFaceIDAsLoginMethod = true;

            var request = new AuthenticationRequestConfiguration("FaceID of TouchID instellen", "Instellen inloggen met FaceID of TouchID");
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            if (!result.Authenticated)
            {
                InstellingenPage.SetFaceIDAsLoginMethod = false;
                return -1;
            }

            // The device id comes from the app keys, not from this device.
            string DUMMY_DEVICE_ID;

            // Copies the current user's credentials and last login so the replaced record keeps
            // them, with only the login type changed.
            var user = new LocalPincodeModel();
            user.Gebruikersnaam = App.CurrentUser.Username;
            user.Wachtwoord = App.CurrentUser.Password;
            user.LastLogin = App.CurrentUser.LoginTimeStamp;
            user.LoginType = UserInlogType.FaceID;

            DUMMY_DEVICE_ID = App.AppKeys.DUMMY_DEVICE_ID;

            //Als we het nog hebben staan, eerst verwijderen
            LocalPincodeModel.DeleteUser(App.CurrentUser.Username);

            //Opnieuw een login maken
            LocalPincodeModel.AddUser(user, DUMMY_DEVICE_ID);

            // Updates the in-memory user to match the stored record.
            App.CurrentUser.InlogType = UserInlogType.FaceID;

            UserDialogs.Instance.Toast(new ToastConfig($"Gebruiker '{App.CurrentUser.Username}' kan inloggen met FaceID of TouchID")
            {
                MessageTextColor = Xamarin.Forms.Color.White,
                BackgroundColor = Xamarin.Forms.Color.FromHex(Utilities.HexColors.Goedgekeurd),
                Position = ToastPosition.Bottom,
                Duration = App.TOAST_TIME_IN_SECONDS,
            });

            InstellingenPage.SetFaceIDAsLoginMethod = false;

            return 2;
        }
        
    }
}
