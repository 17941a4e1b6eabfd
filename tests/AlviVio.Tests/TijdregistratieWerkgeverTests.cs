/*
 * Logs in as werkgever1, opens Tijdregistratie through the menu and checks the calendar and the
 * day view. It covers the marked days, each employee's registrations for a date, the switch that
 * also lists employees without registrations, search by name, the approve and reject transitions,
 * the dienstverband options in the form and the month arrows. Open starts each test from the
 * current month, and Dag taps a marked day, so dates in the asserts are built from today to match
 * the server data.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // The werkgever's Tijdregistratie page against the server stand-in (this month: jan on 2 Goedgekeurd, 3 Ingevoerd, ...).
    [Collection("PhoneData")]
    public class TijdregistratieWerkgeverTests
    {
        static string Open()
        {
            Start();
            var scherm = LogIn("werkgever1");
            return KiesMenu(scherm, "Tijdregistratie");
        }

        /// <summary>
        /// Finds a marked day by its element number, one or more '[' (a selected day shows two),
        /// the day and '*'. An unmarked day gives no match, and the tap has no number.
        /// </summary>
        static string Dag(string scherm, int dag) => Doe("tap " + Regex.Match(scherm, $@"\[(\d+)\] \[+{dag}\*").Groups[1].Value);
        /// <summary>
        /// The header shows the chosen date as day, full month name and year on a line of its own;
        /// the month name follows the current culture.
        /// </summary>
        static string Label(DateTime d) => $"\n{d.Day} {d:MMMM} {d.Year}\n";

        [Fact]
        public void Maand_MarkeertDeDatumsMetRegistraties()
        {
            // Marked days in the order the calendar renders them.
            var dagen = Regex.Matches(Open(), @"\] \[+(\d+)\*").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 8, 10, 12, 14, 20 }, dagen);
        }

        [Fact]
        public void Datum_ToontRegistratiesPerWerknemer()
        {
            var scherm = Dag(Open(), 3);
            Assert.Contains(Label(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 3)), scherm);
            // By default only employees with a registration on that day are listed.
            Assert.Matches(@"# \[001\] Jan Jansen\n +0: 08:00 - 16:30 \| 8 uur, 30 minuten: Bakker \| Ingevoerd", scherm);
            Assert.DoesNotContain("Piet de Vries", scherm);
        }

        [Fact]
        public void Schakelaar_ToontOokWerknemersZonderRegistraties()
        {
            var scherm = Dag(Open(), 3);
            scherm = Doe("toggle " + Nummer(scherm, "Alleen werknemers met registraties"));
            // After the toggle all three employees appear in order, including those with no
            // registration.
            Assert.Matches(@"# \[001\] Jan Jansen\n.*Ingevoerd\n +# \[002\] Piet de Vries\n +# \[003\] Anna Oud", scherm);
        }

        [Fact]
        public void Zoeken_HoudtDeWerknemersMetDieNaam()
        {
            var scherm = Dag(Open(), 5);
            scherm = Doe($"type {Nummer(scherm, "Zoek een werknemer")} jan");
            // On day 5 the search for "jan" leaves no employee; "PIET" in capitals still finds
            // one, so the match ignores case.
            Assert.DoesNotContain("# ", scherm);
            scherm = Doe($"type {Nummer(scherm, "Zoek een werknemer")} PIET");
            Assert.Matches(@"# \[002\] Piet de Vries\n.*07:00 - 15:00", scherm);
        }

        [Theory]
        [InlineData("Goedkeuren", "Goedgekeurd")]
        [InlineData("Afkeuren", "Afgekeurd")]
        public void Overgang_SlaatDeNieuweStatusOp(string knop, string status)
        {
            var scherm = Dag(Open(), 3);
            // Opening the first registration, status Ingevoerd, offers both transitions.
            scherm = Doe($"select {Nummer(scherm, "lijst:")} 0");
            Assert.Contains("[Goedkeuren]", scherm);
            Assert.Contains("[Afkeuren]", scherm);
            scherm = Tik(scherm, knop);
            Assert.Contains("Bakker | " + status + "\n", scherm);
        }

        [Fact]
        public void Formulier_BiedtAlleenDeDienstverbandenVanDeWerknemer()
        {
            var scherm = Dag(Open(), 5);
            // The form offers only the employee's own dienstverband.
            Assert.Contains("Dienstverband: Chauffeur  (0 Chauffeur)\n", Doe($"select {Nummer(scherm, "lijst:")} 0"));
        }

        [Fact]
        public void Pijlen_OverDeJaargrensEnNietVoorbijVolgendeMaand()
        {
            var scherm = Open();
            // Month taps back from the current month end in December of last year: in March, three
            // taps pass February and January to December. Month + 1 taps forward then reach next
            // month, and one more tap stays there.
            for (int i = 0; i < DateTime.Today.Month; i++) scherm = Tik(scherm, "<");
            Assert.Contains(Label(new DateTime(DateTime.Today.Year - 1, 12, 1)), scherm);
            for (int i = 0; i <= DateTime.Today.Month; i++) scherm = Tik(scherm, ">");
            var volgende = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
            Assert.Contains(Label(volgende), scherm);
            Assert.Contains(Label(volgende), Tik(scherm, ">"));
        }
    }
}
