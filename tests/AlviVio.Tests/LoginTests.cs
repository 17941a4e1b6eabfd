/*
 * Logs in on the rendered LoginPage through TestTelefoon.LogIn and checks the outcome. Each role
 * lands in AppContainer with its name, its own menu item and Afmelden. Failures stay on LoginPage
 * with a toast that gives the reason. A two-step account first needs a code in a prompt. The info
 * icon opens the information page with version "1.0 (1)".
 */
using AlviVio.Pages;
using AlviVio.Stubs;
using Xamarin.Forms;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // Logging in on the real LoginPage against the server stand-in.
    [Collection("PhoneData")]
    public class LoginTests
    {
        [Theory]
        [InlineData("jan", "Jan Jansen", "Tijdregistratie")]
        [InlineData("werkgever1", "Bakkerij De Korenschoof", "Werknemers")]
        [InlineData("1001", "Administratiekantoor Van Dijk", "Werkgevers")]
        public void LogIn_ToontContainerMetMenuVanDeRol(string gebruiker, string naam, string menuItem)
        {
            Start();
            var scherm = LogIn(gebruiker);
            Assert.IsType<AppContainer>(Application.Current.MainPage);
            Assert.Contains(naam, scherm);
            // Menu entries render as "n: title", so the ": " prefix limits the match to a menu
            // line.
            Assert.Contains(": " + menuItem, scherm);
            Assert.Contains(": Afmelden", scherm);
        }

        [Theory]
        [InlineData("jan", "fout", "verkeerde gegevens")]
        [InlineData("geblokkeerd", "geheim", "tijdelijk geblokkeerd")]
        [InlineData("jan", "", "ontbreken gegevens")]
        public void MislukteLogin_ToontToast(string gebruiker, string wachtwoord, string melding)
        {
            Start();
            var scherm = LogIn(gebruiker, wachtwoord);
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            // Regex: the toast starts with "Inloggen mislukt" and the reason follows anywhere
            // after it.
            Assert.Matches("Toast: Inloggen mislukt.*" + melding, scherm);
        }

        [Fact]
        public void TweeStapsCode_FouteCodeToast_GoedeCodeGaatDoor()
        {
            Start();
            LogIn("otp");
            // The two-step account gets a prompt dialog instead of the container.
            Assert.Equal("prompt", Dialoog.Kind);
            var scherm = Doe("answer 0 999999");
            Assert.Contains("niet de juiste authenticatiecode", scherm);
            Assert.IsType<LoginPage>(Application.Current.MainPage);

            // After a wrong code the page stays on login, so Aanmelden has to be tapped again
            // before the right code is accepted.
            Tik(scherm, "Aanmelden");
            scherm = Doe("answer 0 123456");
            Assert.IsType<AppContainer>(Application.Current.MainPage);
            Assert.Contains("Piet de Vries", scherm);
        }

        [Fact]
        public void InformatieKnop_OpentInformatiePage()
        {
            var scherm = Start();
            // The information button is found by its icon glyph text.
            scherm = Tik(scherm, "<F05A>");
            Assert.Contains("== Informatie ==", scherm);
            Assert.Contains("Versie", scherm);
            Assert.Contains("1.0 (1)", scherm);
        }
    }
}
