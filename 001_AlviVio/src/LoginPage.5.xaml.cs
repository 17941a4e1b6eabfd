using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

using AlviVio.Mobile.Web;
using AlviVio.Models;
using AlviVio.Utils;
using AlviVio.Utils.Services;

namespace AlviVio
{
    public partial class LoginPage : ContentPage
    {
        #region InnerClass(es)
        /// <summary>
        /// Selects which login view is shown. NogNietBepaald is -1 so it can never equal either
        /// real view.
        /// </summary>
        private enum LoginViewEnum
        {
            NogNietBepaald = -1,
            Gebruikerslijst = 1,
            UsernameWachtwoord = 2
        }
        #endregion

    }
}
