/*
 * Tests the settings page on the phone (login method, automatic logout, notifications, test
 * notification and theme) and the list of remembered users on the LoginPage. The helpers log in as
 * jan, open the settings menu and fill in the dialogs in order. Restarts with nieuweTelefoon:
 * false and nieuweServer: false then check that choices stored in SecureStorage or on the server
 * are still in effect.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using AlviVio.Models;
using AlviVio.Pages;
using AlviVio.Styles;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // InstellingenPage on the phone (login method, auto-logout, notifications, theme) and
    // the remembered users on the LoginPage.
    [Collection("PhoneData")]
    public class InstellingenTests
    {
        static string Instellingen() => KiesMenu(LogIn("jan"), "Instellingen");

        /// <summary>
        /// Picks entry index in the login-method picker, then answers each dialog that follows in
        /// order. Setting a PIN, for example, passes "123456" twice: once to enter it and once to
        /// confirm it.
        /// </summary>
        static string KiesInlogmethode(int index, params string[] antwoorden)
        {
            var scherm = Doe($"pick {Nummer(Instellingen(), "Kies een manier")} {index}");
            foreach (var a in antwoorden) scherm = Doe("answer 0 " + a);
            return scherm;
        }

        /// <summary>
        /// Returns the server's raw answer for the user's push registrations. The notification test
        /// expects "=1" after switching on and "=0" after switching off.
        /// </summary>
        static string Registraties() => new HttpClient().GetStringAsync($"{ServerUrl}/Mobile/User/RegistrationsForUser?token={App.CurrentUser.Token}").Result;

        /// <summary>
        /// A correct PIN logs in. A different six-digit PIN and a three-digit PIN each fail with
        /// their own message in the toast.
        /// </summary>
        [Theory]
        [InlineData("123456", null)]
        [InlineData("654321", "verkeerde pincode")]
        [InlineData("123", "te korte pincode")]
        public void Pincode_Instellen_EnInloggenVanafDeLijst(string pin, string melding)
        {
            Start();
            Assert.Contains("Toast: Voor gebruiker jan is een pincode ingesteld", KiesInlogmethode(1, "123456", "123456"));
            var scherm = KiesMenu(Doe(""), "Afmelden");
            // Once a PIN is set and the user logs out, jan is remembered as row 0, above the
            // "Andere gebruiker" row.
            Assert.Matches(@"0: jan \|.*\n +1: Andere gebruiker", scherm);

            Doe($"select {Nummer(scherm, "lijst:")} 0");
            Assert.Equal("NumericPassword", Dialoog.InputType);
            scherm = Doe("answer 0 " + pin);
            if (melding == null) Assert.IsType<AppContainer>(Application.Current.MainPage);
            else Assert.Matches("Toast: Inloggen mislukt.*" + melding, scherm);
        }

        /// <summary>
        /// Method 2 asks for a fingerprint, which is answered with an empty string. Method 0 asks
        /// for the password, "geheim".
        /// </summary>
        [Theory]
        [InlineData(2, "fingerprint", "")]
        [InlineData(0, "prompt", "geheim")]
        public void FaceIDOfWachtwoord_GebruikerInLijst_LogtInViaZijnVraag(int methode, string soort, string antwoord)
        {
            Start();
            KiesInlogmethode(methode);
            // Only the fingerprint method opens a dialog while it is being set, so the password
            // case skips this answer.
            if (Dialoog != null) Doe("answer 0");  // the fingerprint that sets FaceID
            var scherm = KiesMenu(Doe(""), "Afmelden");

            Doe($"select {Nummer(scherm, "lijst:")} 0");
            Assert.Equal(soort, Dialoog.Kind);
            scherm = Doe("answer 0 " + antwoord);
            Assert.IsType<AppContainer>(Application.Current.MainPage);
            Assert.Contains("Jan Jansen", scherm);
        }

        [Fact]
        public void VergeetGebruiker_NaBevestiging_LijstNieuwsteEerst()
        {
            Start();
            LocalPincodeModel.AddUser(new LocalPincodeModel { Gebruikersnaam = "jan", Wachtwoord = "geheim", LoginType = UserInlogType.PINCode, LastLogin = DateTime.Now.AddDays(-1) }, "123456");
            LocalPincodeModel.AddUser(new LocalPincodeModel { Gebruikersnaam = "werkgever1", Wachtwoord = "", LoginType = UserInlogType.Wachtwoord, LastLogin = DateTime.Now }, "x");
            // jan's last login is a day older than werkgever1's, so after the restart werkgever1
            // comes first in the list.
            var scherm = Start(nieuweTelefoon: false, nieuweServer: false);
            Assert.Matches(@"0: werkgever1 \|.*\n +1: jan \|.*\n +2: Andere gebruiker", scherm);

            var menu = $"menu {Nummer(scherm, "lijst:")} 1 Vergeet gebruiker";
            Doe(menu);
            // Answering the first confirmation with 1 leaves jan in the list, because the same
            // menu on row 1 opens again for jan. Answer 0 then forgets jan and leaves werkgever1
            // as the only stored user.
            Doe("answer 1");
            Doe(menu);
            Assert.Equal("jan vergeten", Dialoog.Title);
            scherm = Doe("answer 0");
            Assert.Contains("Toast: De gebruiker jan kan niet meer inloggen met PINCode.", scherm);
            Assert.Equal(new[] { "werkgever1" }, LocalPincodeModel.GetUsers().Result.Select(u => u.Gebruikersnaam));
        }

        [Fact]
        public void AutomatischUitloggen_Uit_BewaardEnNaSlapenIngelogd()
        {
            Start();
            // The first switch on the settings page is automatic logout. Turning it off stores
            // "False", so sleeping and resuming keeps the user on the AppContainer.
            var scherm = Doe($"toggle {Nummer(Instellingen(), "schakelaar")}");
            Assert.Contains("Automatisch uitloggen  UIT", scherm);
            Assert.Equal("False", SecureStorage.GetAsync(App.AppKeys.AUTOMATISCH_UITLOGGEN_BOOL).Result);
            Doe("sleep");
            Doe("resume");
            Assert.IsType<AppContainer>(Application.Current.MainPage);

            // Not logged out, so the restarted app restores the session and shows the switch as stored.
            Assert.Contains("Automatisch uitloggen  UIT", KiesMenu(Start(nieuweTelefoon: false, nieuweServer: false), "Instellingen"));
        }

        [Fact]
        public void Notificaties_AanEnUit_BereikenDeServer()
        {
            Start();
            // Takes the number of the notification switch while it is off. The same toggle command
            // switches it on and then off again.
            var schakelaar = $"toggle {Regex.Match(Instellingen(), @"Notificaties:  UIT  \[(\d+)\]").Groups[1].Value}";
            Assert.Contains("Toast: Het registreren voor notificaties is gelukt.", Doe(schakelaar));
            Assert.Equal("=1", Registraties());
            // The on state is also stored per user, under the username followed by "-PUSH", and it
            // is removed when notifications are switched off.
            Assert.Equal("true", SecureStorage.GetAsync("jan-PUSH").Result);

            Assert.Contains("Toast: Het afmelden voor notificaties is gelukt.", Doe(schakelaar));
            Assert.Equal("=0", Registraties());
            Assert.Null(SecureStorage.GetAsync("jan-PUSH").Result);

            // A registration the server refuses leaves the switch, the choice and the stored flag off.
            new HttpClient().GetStringAsync($"{ServerUrl}/LoginToken/DeleteToken?username=jan&token={App.CurrentUser.Token}").Wait();
            Assert.Contains("Notificaties:  UIT", Doe(schakelaar));
            Assert.False(App.CurrentUser.ReceivesNotifications);
            Assert.Null(SecureStorage.GetAsync("jan-PUSH").Result);
        }

        [Fact]
        public void TestNotificatie_BijDeServer_DaarnaBeperkt()
        {
            Start();
            var scherm = Doe($"toggle {Regex.Match(Instellingen(), @"Notificaties:  UIT  \[(\d+)\]").Groups[1].Value}");
            Tik(scherm, "[Stuur een test-notificatie]");
            Assert.Equal("Test-Notificatie", Dialoog.Title);
            Assert.Contains("Toast: Er is een testnotificatie aangemaakt voor gebruiker Jan Jansen", Doe("answer 0"));

            // After a restart on the same phone and server, a second test notification is refused
            // at once with the five-minute message, and no confirmation dialog opens.
            Start(nieuweTelefoon: false, nieuweServer: false);
            scherm = Tik(Instellingen(), "[Stuur een test-notificatie]");
            Assert.Contains("Toast: Het versturen van een test-notificatie kan eens in de 5 minuten.", scherm);
            Assert.Null(Dialoog);
        }

        [Fact]
        public void Weergave_Donker_BewaardEnToegepast_OokNaAfmelden()
        {
            Start();
            // Entry 2 of the theme picker stores "DARK". The dark theme is still applied on the
            // LoginPage after logout and again after a restart.
            var scherm = Doe($"pick {Nummer(Instellingen(), "Kies een Weergavemodus")} 2");
            KiesMenu(scherm, "Afmelden");
            Doe("");
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Equal("DARK", SecureStorage.GetAsync(App.AppKeys.THEME_MODE).Result);
            Assert.IsType<MLDDarkTheme>(Application.Current.Resources);

            Start(nieuweTelefoon: false, nieuweServer: false);
            Assert.IsType<MLDDarkTheme>(Application.Current.Resources);
        }
    }
}
