/*
 * Drives the app through the TestTelefoon helpers and checks what survives sleep, resume and
 * restart: logout on resume when automatic logout is on, a session restored without login, the
 * stored login method and notification setting, the theme mode saved in SecureStorage and applied
 * as MLDDarkTheme or MLDLightTheme, a new push token reaching server and storage, autofill hints,
 * a download into Documents, and a push without ID. Each test begins with Start(), which gives
 * fresh server data and a fresh phone data folder. Restarts pass nieuweTelefoon: false,
 * nieuweServer: false so the stored phone data and server state carry over. PHONE_NIGHT_MODE is
 * process-wide, so every test that sets it clears it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using AlviVio.Models;
using AlviVio.Pages;
using AlviVio.Stubs;
using AlviVio.Styles;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // Sleep, resume and restart, the theme, the push token and the head's classes.
    [Collection("PhoneData")]
    public class LifecycleTests
    {
        /// <summary>
        /// One shared client asks the server directly, outside the app, so the tests can check the
        /// server's side of a session or registration.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Goes through KiesMenu, which opens the flyout first whenever the screen has no "-- menu
        /// --".
        /// </summary>
        static string Instellingen(string scherm) => KiesMenu(scherm, "Instellingen");

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Slapen_LogtUitAlleenMetAutomatischUitloggen(bool automatisch)
        {
            Start();
            var scherm = LogIn("jan");
            var token = App.CurrentUser.Token;
            // Automatic logout shows as switched on after login, so only the false case toggles it
            // off and the session then has to outlast the sleep.
            if (!automatisch) Doe("toggle " + Nummer(Instellingen(scherm), "schakelaar: aan"));
            Doe("sleep");
            Doe("resume");
            Assert.Equal(automatisch, Application.Current.MainPage is LoginPage);
            // The token read before sleep gets "*Ongeldig token" only when the logout also ended
            // the session on the server, so both the page and the server are checked.
            Assert.Equal(automatisch, http.GetStringAsync($"{ServerUrl}/Mobile/User?token={token}&username=jan").Result == "*Ongeldig token");
        }

        [Fact]
        public void NaSlapenEnOpnieuwStarten_HerstelZonderLogin()
        {
            Start();
            // Automatic logout is switched off before sleep; the restart below keeps the phone
            // data and the server, and the app must reopen in the container with the user's name
            // and dossier file.
            Doe("toggle " + Nummer(Instellingen(LogIn("jan")), "schakelaar: aan"));
            Doe("sleep");
            var scherm = Start(nieuweTelefoon: false, nieuweServer: false);
            Assert.IsType<AppContainer>(Application.Current.MainPage);
            Assert.Contains("Jan Jansen", scherm);
            Assert.Contains("Doktersverklaring.txt", scherm);
        }

        [Fact]
        public void HerstelVanPincodeGebruiker_InstellingenEnGeenNieuweInlogmethode()
        {
            Start();
            var scherm = Instellingen(LogIn("jan"));
            // Login method 1 is chosen and both PIN prompts get the same six-digit code.
            Doe($"pick {Nummer(scherm, "Kies een manier")} 1");
            Doe("answer 0 123456");
            Doe("answer 0 123456");
            Doe("toggle " + Nummer(scherm, "schakelaar: uit"));   // notificaties
            Doe("toggle " + Nummer(scherm, "schakelaar: aan"));   // automatisch uitloggen
            Doe("sleep");

            // After the restart the settings page has to reflect what was stored before sleep:
            // method Pincode and notifications on.
            scherm = Instellingen(Start(nieuweTelefoon: false, nieuweServer: false));
            Assert.Contains("Kies een manier om in te loggen: Pincode", scherm);
            Assert.Contains("Notificaties:  AAN", scherm);
            // Choosing method 2 has to fail with a titled dialog and leave both
            // SetFaceIDAsLoginMethod and the stored LoginType unchanged.
            Doe($"pick {Nummer(scherm, "Kies een manier")} 2");
            Assert.Equal("Inlogmethode instellen mislukt", Dialoog?.Title);
            Assert.False(InstellingenPage.SetFaceIDAsLoginMethod);
            Assert.Equal(UserInlogType.PINCode, LocalPincodeModel.GetUsers().Result.Single(u => u.Gebruikersnaam == "jan").LoginType);
        }

        [Fact]
        public void SysteemWeergave_VolgtDeTelefoonBijHervatten()
        {
            Start();
            Doe("sleep");
            // Night mode is set while the app sleeps, so the dark theme can only come from the
            // phone's mode being read again on resume.
            Environment.SetEnvironmentVariable("PHONE_NIGHT_MODE", "1");
            try
            {
                Doe("resume");
                Assert.IsType<MLDDarkTheme>(Application.Current.Resources);
            }
            finally { Environment.SetEnvironmentVariable("PHONE_NIGHT_MODE", null); }
        }

        [Theory]
        [InlineData(2, "DARK")]
        [InlineData(1, "SYSTEM")]   // the phone goes to night mode: System follows it
        public void WeergavemodusInInstellingen_WordtOpgeslagenEnToegepast(int keuze, string opgeslagen)
        {
            Start();
            try
            {
                var scherm = Instellingen(LogIn("jan"));
                // Night mode is set before the pick. Choice 2 stores "DARK"; choice 1 stores
                // "SYSTEM", and the dark theme then follows only from the phone's night mode, so
                // the stored value is the mode and not the resolved theme.
                Environment.SetEnvironmentVariable("PHONE_NIGHT_MODE", "1");
                Doe($"pick {Nummer(scherm, "Kies een Weergavemodus:")} {keuze}");
                // Leaves the settings page through the first menu entry and renders the screen
                // once more before the theme is checked.
                Doe($"select {Nummer(Doe("flyout"), "lijst:")} 0");
                Doe("");
                Assert.IsType<MLDDarkTheme>(Application.Current.Resources);
                Assert.Equal(opgeslagen, SecureStorage.GetAsync(App.AppKeys.THEME_MODE).Result);
            }
            finally { Environment.SetEnvironmentVariable("PHONE_NIGHT_MODE", null); }
        }

        [Fact]
        public void DonkereWeergaveInHetMenu_SchakeltEnSlaatOp()
        {
            Start();
            // Right after login the first switch reading "schakelaar: uit" is the dark-mode
            // switch; each toggle both applies the theme and stores it, DARK then LIGHT.
            var schakelaar = Nummer(LogIn("jan"), "schakelaar: uit");
            Assert.Contains($"[{schakelaar}] schakelaar: aan", Doe("toggle " + schakelaar));
            Assert.IsType<MLDDarkTheme>(Application.Current.Resources);
            Assert.Equal("DARK", SecureStorage.GetAsync(App.AppKeys.THEME_MODE).Result);
            Doe("toggle " + schakelaar);
            Assert.IsType<MLDLightTheme>(Application.Current.Resources);
            Assert.Equal("LIGHT", SecureStorage.GetAsync(App.AppKeys.THEME_MODE).Result);
        }

        [Fact]
        public void NieuwPushToken_GaatNaarDeServerEnWordtBewaard()
        {
            Start();
            // At start the app copies the phone's current push token into
            // App.DevicePushNotificationToken.
            Assert.Equal(CrossPushNotification.Phone.Token, App.DevicePushNotificationToken);
            var scherm = Instellingen(LogIn("jan"));
            // Turning notifications on registers the device with the server, and the screen
            // reports that it worked.
            Assert.Contains("registreren voor notificaties is gelukt", Doe("toggle " + Nummer(scherm, "schakelaar: uit")));
            // The "token" command makes the phone hand out a new token, which the app has to take
            // over.
            Doe("token");
            var nieuw = CrossPushNotification.Phone.Token;
            Assert.Equal(nieuw, App.DevicePushNotificationToken);
            // The expected "=1" for an UpdateID that names the new token as the old ID shows the
            // server already holds that token, so the app has passed it on.
            var registratie = new FormUrlEncodedContent(new Dictionary<string, string> { ["oldDeviceID"] = nieuw, ["newDeviceID"] = nieuw, ["OS"] = "Android" });
            Assert.Equal("=1", http.PostAsync(ServerUrl + "/Mobile/Apparaat/UpdateID", registratie).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(nieuw, SecureStorage.GetAsync(App.AppKeys.SERVER_REGISTERED_DEVICE_TOKEN).Result);
        }

        [Fact]
        public void Autofill_HintsOpDeInvoer_CommitNaGetypteLogin()
        {
            var scherm = Start();
            // Each login field shows its autofill hint, and a typed login ends with an autofill
            // commit.
            Assert.Contains("Gebruikersnaam:   (autofill: username)", scherm);
            Assert.Contains("Wachtwoord:   (autofill: password)", scherm);
            Assert.Contains("Autofill: invoer vastgelegd (commit)", LogIn("jan"));
            // LogIn types "geheim" by default, and CurrentUser keeps that password.
            Assert.Equal("geheim", App.CurrentUser.Password);
        }

        [Fact]
        public void BestandUitMijnDossier_DoorDeFileProviderInDocuments()
        {
            Start();
            LogIn("jan");
            // Selecting the first menu entry after login downloads the file into Documents under
            // the phone data folder. The reported size follows from the text: the 50 characters of
            // the sentence give 50 bytes.
            var scherm = Doe($"select {Nummer(Doe("flyout"), "lijst:")} 0");
            var pad = Path.Combine(PhoneData.Folder, "Documents", "Doktersverklaring.txt");
            Assert.Equal("Doktersverklaring, tweede versie met handtekening.", File.ReadAllText(pad));
            Assert.Contains($"web: {pad} (50 bytes)", scherm);
        }

        [Fact]
        public void PushZonderID_HoudtDeVolgendeNietTegen()
        {
            Start();
            // A push without notificationID is delivered straight to the phone; the MFA push after
            // it must still raise its confirm dialog.
            CrossPushNotification.Phone.Receive(new Dictionary<string, object> { ["notificationType"] = "Algemeen", ["content"] = "{}" });
            Doe("push MFA {\"Klantnummer\":\"1001\",\"Username\":\"portaal1\",\"LoginCode\":\"482913\"}");
            Assert.Equal("confirm", Dialoog?.Kind);
        }
    }
}
