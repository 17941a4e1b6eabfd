/*
 * Starts the app through Telefoon.StartApp with its own data folder and with night mode cleared,
 * without going through TestTelefoon.Start. It then checks the login page, the settings App stores
 * at start (automatic logout "true", a test-notification timestamp, theme System resolved to
 * Light) and the toast shown when the password is missing.
 */
using System;
using System.IO;
using AlviVio.Droid;
using AlviVio.Interfaces;
using AlviVio.Stubs;
using Xamarin.Essentials;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // The phone starts the head's MainActivity, App loads its settings, the login page shows.
    [Collection("PhoneData")]
    public class PhoneStartTests
    {
        [Fact]
        public void MainActivity_ToontLoginPage_MetOpgeslagenInstellingen()
        {
            // A new folder means the stored settings checked below can only have been written by
            // this start.
            Environment.SetEnvironmentVariable("PHONE_DATA_DIR", Path.Combine(Path.GetTempPath(), "alvivio-start-" + Guid.NewGuid()));
            // Without night mode, theme System has to resolve to Light.
            Environment.SetEnvironmentVariable("PHONE_NIGHT_MODE", null);
            Telefoon.StartApp(typeof(MainActivity).Assembly);

            var scherm = PhoneScreen.Execute("");
            Assert.IsType<LoginPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.Contains("== Mijn AlviVio ==", scherm);
            Assert.Contains("Wachtwoord:   (autofill: password)", scherm);
            Assert.Equal("true", SecureStorage.GetAsync(App.AppKeys.AUTOMATISCH_UITLOGGEN_BOOL).Result);
            Assert.False(string.IsNullOrEmpty(SecureStorage.GetAsync(App.AppKeys.LAST_TEST_NOTIFICATION_TIMESTAMP).Result));
            Assert.Equal(Theme.System, App.AppTheme);
            Assert.Equal(Theme.Light, App.CurrentAppTheme);  // System, resolved by Environment_Droid: no night mode

            scherm = PhoneScreen.Execute("type " + Nummer(scherm, "Gebruikersnaam:") + " jan");
            Assert.Contains("Gebruikersnaam: jan  (autofill: username)", scherm);
            // Only the username has been typed, so the missing password gives the "[1] Er
            // ontbreken gegevens" toast.
            scherm = Tik(scherm, "Aanmelden");
            Assert.Contains("Toast: Inloggen mislukt. [1] Er ontbreken gegevens", scherm);
        }
    }
}
