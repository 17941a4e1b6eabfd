using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using AlviVio.Mobile.Logging;
using AlviVio.Stubs;
using Xamarin.Forms;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // The container's menu pages against the server stand-in.
    [Collection("PhoneData")]
    public class AppContainerTests
    {
        // The shown page's list comes last on the screen, after the flyout's.
        static string Lijst(string scherm) => Regex.Matches(scherm, @"\[(\d+)\] lijst:").Last().Groups[1].Value;
        /// <summary>
        /// Finds the row number written as "N: text" for the first row whose text starts with
        /// tekst. If nothing matches, it returns an empty string, and the command built from it
        /// names no row.
        /// </summary>
        static string Rij(string scherm, string tekst) => Regex.Match(scherm, @"(\d+): " + Regex.Escape(tekst)).Groups[1].Value;

        [Fact]
        public void BestandOpenen_ToontHetEnMarkeertGelezen()
        {
            Start();
            var scherm = LogIn("jan");
            // A file nobody has read yet shows "Ongelezen" in the place where its file type goes.
            Assert.Contains("Loonstrook 2026-11.pdf | Ongelezen", scherm);
            scherm = Doe($"select {Lijst(scherm)} {Rij(scherm, "Loonstrook 2026-11.pdf")}");
            Assert.Contains("== Loonstrook 2026-11.pdf ==", scherm);
            Assert.Contains("web: ", scherm);
            Assert.Contains("Loonstrook 2026-11.pdf", Doe("back"));

            // The phone restarts but the server state is kept, so the type label in place of
            // "Ongelezen" shows that the read mark was stored on the server.
            Start(nieuweServer: false);
            scherm = LogIn("jan");
            Assert.Contains("Loonstrook 2026-11.pdf | Loonstrook", scherm);
        }

        [Fact]
        public void EigenUpload_DelenEnVerwijderen()
        {
            Start();
            var scherm = LogIn("werkgever1");
            Assert.Contains("Rooster.txt | Tekstbestand", scherm);
            // Files the user uploaded themselves offer delete and share in their context menu; the
            // next assert checks that the period file does not show up with an uploaded file's
            // type label.
            Assert.Contains("{Verwijderen, Delen}", scherm);
            Assert.DoesNotContain("Loonjournaal 2026-11.pdf | Tekstbestand", scherm);
            // Sharing and unsharing change the row's caption. Deleting is done last, and the row
            // is then gone from the list.
            scherm = Doe($"menu {Lijst(scherm)} {Rij(scherm, "Rooster.txt")} Delen");
            Assert.Contains("Gedeeld met administrateur  {Niet meer delen}", scherm);
            scherm = Doe($"menu {Lijst(scherm)} {Rij(scherm, "Rooster.txt")} Niet meer delen");
            scherm = Doe($"menu {Lijst(scherm)} {Rij(scherm, "Rooster.txt")} Verwijderen");
            Assert.DoesNotContain("Rooster.txt", scherm);
        }

        [Fact]
        public void GeopendEigenBestand_EenKeerInDeLijst()
        {
            Start();
            // Clearing the log first means the match below counts only the requests made by this
            // login.
            Log.Clear();
            var scherm = LogIn("jan");
            // Only the page that is shown loads the dossier.
            Assert.Single(Regex.Matches(Log.Contents, @"GET request to \S*/Mobile/Werknemer/Dossier\?"));
            Doe($"select {Lijst(scherm)} {Rij(scherm, "Loonstrook 2026-11.pdf")}");
            // After the file is opened and the user goes back, choosing the menu again must show
            // the file once and marked as read, not as a second row.
            scherm = KiesMenu(Doe("back"), "Mijn Dossier");
            Assert.Single(Regex.Matches(scherm, "Loonstrook 2026-11.pdf"));
            Assert.Contains("Loonstrook 2026-11.pdf | Loonstrook", scherm);
        }

        /// <summary>
        /// Starts fresh, logs in as the employer and opens Jan's dossier from the employee list. It
        /// returns that dossier screen.
        /// </summary>
        static string DossierVanJan()
        {
            Start();
            var scherm = KiesMenu(LogIn("werkgever1"), "Werknemers");
            return Doe($"select {Lijst(scherm)} {Rij(scherm, "[001] Jan Jansen")}");
        }

        [Fact]
        public void BestandVanEenWerknemer_GelezenEnNietInHetEigenDossier()
        {
            var scherm = DossierVanJan();
            Doe($"select {Lijst(scherm)} {Rij(scherm, "Loonstrook 2026-11.pdf")}");
            scherm = Doe("back");
            // The employer opening an employee's file marks it read, but the file still stays out
            // of the employer's own dossier.
            Assert.Contains("Loonstrook 2026-11.pdf | Loonstrook", scherm);
            Assert.DoesNotContain("Loonstrook 2026-11.pdf", KiesMenu(scherm, "Mijn Dossier"));
        }

        [Fact]
        public void WerkgeverDeeltBestandVanWerknemer_MetDeKlantEnWeerTerug()
        {
            var scherm = DossierVanJan();
            // A file shared with the employee can also be shared with the administrator, and "Niet
            // meer delen" brings back only the employee share.
            Assert.Contains("Gedeeld met werknemer  {Delen}", scherm);
            scherm = Doe($"menu {Lijst(scherm)} {Rij(scherm, "Doktersverklaring.txt")} Delen");
            Assert.Contains("Gedeeld met werknemer en administrateur  {Niet meer delen}", scherm);
            scherm = Doe($"menu {Lijst(scherm)} {Rij(scherm, "Doktersverklaring.txt")} Niet meer delen");
            Assert.Contains("Gedeeld met werknemer  {Delen}", scherm);
        }

        [Fact]
        public void Uploaden_EigenBestandOfMelding()
        {
            Start();
            var bestand = Path.Combine(PhoneData.Folder, "Verlof.txt");
            File.WriteAllText(bestand, "Verlofaanvraag");
            var scherm = LogIn("jan");
            // Answer 1 closes the upload dialog without a file being added and without a dialog
            // left open. Answer 0 with a path uploads that file, and it appears as row 0 under "#
            // Eigen bestanden".
            Tik(scherm, "{Uploaden}");
            Assert.DoesNotContain("Verlof.txt", Doe("answer 1"));
            Assert.Null(Dialoog);
            Tik(scherm, "{Uploaden}");
            scherm = Doe("answer 0 " + bestand);
            Assert.Matches(@"# Eigen bestanden\n +0: Verlof.txt \| Tekstbestand", scherm);
            Assert.Contains("web: ", Doe($"select {Lijst(scherm)} {Rij(scherm, "Verlof.txt")}"));

            // Deleting the session token on the server makes the next upload fail, and the page
            // reports this by name instead of adding the file.
            new HttpClient().GetStringAsync($"{ServerUrl}/LoginToken/DeleteToken?username=jan&token={App.CurrentUser.Token}").Wait();
            Tik(Doe("back"), "{Uploaden}");
            Assert.Contains("Het uploaden van Verlof.txt is mislukt.", Doe("answer 0 " + bestand));
        }

        [Fact]
        public void Klant_WerkgeverWerknemersDossier()
        {
            Start();
            var scherm = KiesMenu(LogIn("1001"), "Werkgevers");
            Assert.Contains("Garage Snel", scherm);
            Doe($"select {Lijst(scherm)} {Rij(scherm, "Bakkerij De Korenschoof")}");
            // Selecting an employer opens a dialog, and answer 1 on it leads to that employer's
            // employee list.
            scherm = Doe("answer 1");
            Assert.Contains("== Werknemers van Bakkerij De Korenschoof ==", scherm);
            scherm = Doe($"select {Lijst(scherm)} {Rij(scherm, "[001] Jan Jansen")}");
            Assert.Contains("== Jan Jansen ==", scherm);
            Assert.Contains("Jaaropgaaf 2025.pdf", scherm);
        }

        [Fact]
        public void MijnGegevens_ToontProfiel()
        {
            Start();
            var scherm = KiesMenu(LogIn("jan"), "Mijn Gegevens");
            Assert.Contains("== Mijn Gegevens ==", scherm);
            Assert.Contains("Naam | [001] Jan Jansen", scherm);
            Assert.Contains("Geboortedatum | 12-04-1985", scherm);
        }

        [Fact]
        public void Afmelden_VerwijdertTokenEnToontLogin()
        {
            Start();
            var scherm = LogIn("jan");
            var token = App.CurrentUser.Token;
            KiesMenu(scherm, "Afmelden");
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Null(App.CurrentUser);
            // After logout, the old token no longer works: the server's answer for it starts with
            // "*".
            var antwoord = new HttpClient().GetStringAsync($"{ServerUrl}/Mobile/Werknemer?token={token}").Result;
            Assert.StartsWith("*", antwoord);
        }
    }
}
