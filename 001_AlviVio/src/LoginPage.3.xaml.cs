using Acr.UserDialogs;
using AlviVio.Models;
using AlviVio.Pages.Help;
using AlviVio.Utils.Utilities;
using AlviVio.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio
{
    public partial class LoginPage : ContentPage
    {
        // Het bevat het huidige inzicht, de gebruikersnaam/wachtwoord velden of pincode invoer velden.
        private static LoginViewEnum VisibleView = LoginViewEnum.NogNietBepaald;

        /// <summary>
        /// Handler for the context-menu delete of a saved login; the menu item's CommandParameter
        /// carries the username, matched case-sensitively.
        /// </summary>
        private async void DeleteLoginAsync(object sender, EventArgs e)
        {
            // De gebruikersnaam van de optie, hoofdletter gevoelig.
            var naam = (sender as MenuItem).CommandParameter as string;

            // The "Andere gebruiker" entry is the switch to type a different user, not a saved
            // login, so it has nothing to delete.
            if (naam.Equals("Andere gebruiker"))
            {
                // Dit is de switch voor andere gebruiker, geen actie.
                return;
            }

            // Zoek de unieke user zodat we kunnen bepalen met wat hij kan inloggen.
            var inlogType = Users.Find(u => u.Gebruikersnaam.Equals(naam)).LoginType;

            // The login type's enum name is shown as-is in both the confirm dialog and the toast,
            // so renaming the enum changes the user-visible text.
            var pincodeTekst = inlogType.ToString();

            var gebruikerAction = await UserDialogs.Instance.ConfirmAsync("Door op OK te drukken, kan " + naam + " niet meer inloggen met " + pincodeTekst + ". Wilt u dat?", naam + " vergeten", "OK, vergeten", "Annuleren");

            // Nothing is deleted unless the user presses the confirm button; Annuleren leaves the
            // login intact.
            if (gebruikerAction)
            {
                // Verwijder de unieke user naam.
                LocalPincodeModel.DeleteUser(naam);

                // Geef feedback aan de gebruiker dat het is gelukt.
                UserDialogs.Instance.Toast(new ToastConfig("De gebruiker " + naam + " kan niet meer inloggen met " + pincodeTekst + ".")
                {
                    MessageTextColor = (System.Drawing.Color)Color.White,
                    BackgroundColor = (System.Drawing.Color)Color.FromHex(HexColors.Gewijzigd),
                    Position = ToastPosition.Bottom,
                    Duration = App.TOAST_TIME_IN_SECONDS
                });

                // Ververs het scherm met de gebruikersnamen en pincode logins.
                Initialize();
            }
        }
    }
}
