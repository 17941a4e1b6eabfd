/*
 * Logs in as the werknemer jan, opens Tijdregistratie and works its calendar and form against the
 * server. Each change is checked twice: in the rendered list, and on the server through OpServer,
 * which fetches the day via the user's synchronisation call. Further theories test the model rules
 * without the UI: validation messages in order of precedence, editability per status and role, the
 * weekday schedule and the choice of inkomstenperiode.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlviVio.Mobile.Web;
using AlviVio.Models;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // Jan's Tijdregistratie page and TijdregistratieFormulier against the server stand-in
    // (its data lies in the current month: marked days 2, 3, 4, 8, 10 Verwerkt, 12, 14, 20).
    [Collection("PhoneData")]
    public class TijdregistratieWerknemerTests
    {
        /// <summary>
        /// Day d of the current month, the month the server's data lies in.
        /// </summary>
        static DateTime Dag(int d) => new DateTime(DateTime.Today.Year, DateTime.Today.Month, d);

        static string Open()
        {
            Start();
            var scherm = LogIn("jan");
            return KiesMenu(scherm, "Tijdregistratie");
        }

        // Taps a calendar day by its text: "12*" marked, "15" not (selected or not).
        static string Kies(string scherm, string dag) => Doe("tap " + Regex.Match(scherm, $@"\[(\d+)\] \[+{Regex.Escape(dag)}\]").Groups[1].Value);

        // What the server's OneCall returns for that day now.
        static List<TijdregistratieModel> OpServer(int d) => Task.Run(() => App.CurrentUser.GetSynchronisatieModel(Dag(d), Dag(d))).Result.AlleRegistraties();

        [Fact]
        public void Maand_MarkeertRegistratiedatums_PijlenEnVernieuwenLadenOpnieuw()
        {
            var scherm = Open();
            // "\d*]" counts marked days; the current month has eight.
            Assert.Equal(8, Regex.Matches(scherm, @"\d\*\]").Count);
            scherm = Tik(scherm, ">");
            // The next month has no registrations, so nothing is marked.
            Assert.Contains(Dag(1).AddMonths(1).ToString("MMMM yyyy"), scherm);
            Assert.DoesNotContain("*]", scherm);
            scherm = Tik(scherm, "<");
            Assert.Equal(8, Regex.Matches(scherm, @"\d\*\]").Count);

            // Saves through the model directly, not the UI, and a reply starting with "=" means
            // success. Refreshing the list has to reload and mark day 5, and must leave no
            // "(vernieuwt)" behind.
            Assert.StartsWith("=", Task.Run(() => App.CurrentUser.SaveTijdregistratie(new TijdregistratieModel(Dag(5), 11) { fkDienstverbandID = 101 })).Result);
            scherm = Doe("refresh " + Nummer(scherm, "lijst:"));
            Assert.Matches(@"\[5\*\]", scherm);
            Assert.DoesNotContain("(vernieuwt)", scherm);
        }

        [Fact]
        public void Datum_OpentZijnRegistratieEnToontZeInDeLijst()
        {
            // A marked day opens its registration form; Annuleren returns to the list with that
            // day selected, shown as [[4*]].
            var scherm = Kies(Open(), "4*");
            Assert.Contains("Opmerking: Griep", scherm);
            scherm = Tik(scherm, "Annuleren");
            Assert.Matches(@"\[\[4\*\]\]", scherm);
            Assert.Contains("0: Hele dag | : Bakker | Afgekeurd", scherm);
        }

        [Fact]
        public void Toevoegen_Geldig_StaatOpServerEnInLijst()
        {
            var scherm = Tik(Kies(Open(), "15"), "Registratie toevoegen");
            Assert.Contains("[Opslaan]", scherm);
            // Dienstverband choice 0 is stored as 101 on the server; the form's default times give
            // 09:00 - 17:00, i.e. 8 hours.
            Doe($"pick {Nummer(scherm, "Dienstverband")} 0");
            Doe($"type {Nummer(scherm, "Opmerking")} Nieuw");
            scherm = Tik(scherm, "Opslaan");
            Assert.Contains("0: 09:00 - 17:00 | 8 uur: Bakker | Ingevoerd", scherm);
            Assert.Matches(@"\[\[15\*\]\]", scherm);
            var r = Assert.Single(OpServer(15));
            Assert.Equal(("Nieuw", TijdregistratieStatusEnum.Ingevoerd, 101), (r.Opmerking, r.fkTijdregistratieStatusID, r.fkDienstverbandID));
        }

        [Fact]
        public void Toevoegen_Ongeldig_ToontHulptekstEnStuurtNiets()
        {
            var scherm = Tik(Kies(Open(), "15"), "Registratie toevoegen");
            // An empty form fails validation. The dialog shows the first helper message, answering
            // it returns to the form, and nothing reaches the server.
            Tik(scherm, "Opslaan");
            Assert.Equal("Geen dienstverband opgegeven.", Dialoog.Message);
            Assert.Contains("[Opslaan]", Doe("answer 0"));
            Assert.Empty(OpServer(15));
        }

        [Fact]
        public void Bewerken_ZetDeStatusVanDeOvergangEnSlaatOp()
        {
            var scherm = Kies(Open(), "2*");
            // The first "tijd" field is the start time. Changing it moves the status to Gewijzigd,
            // and 08:30 - 16:30 is still 8 hours.
            Doe($"type {Nummer(scherm, "tijd")} 08:30");
            scherm = Tik(scherm, "Opslaan");
            Assert.Contains("0: 08:30 - 16:30 | 8 uur: Bakker | Gewijzigd", scherm);
            var r = Assert.Single(OpServer(2));
            Assert.Equal((new TimeSpan(8, 30, 0), TijdregistratieStatusEnum.Gewijzigd), (r.BeginTijd, r.fkTijdregistratieStatusID));
        }

        [Fact]
        public void Verwijderen_HaaltRegistratieWeg()
        {
            var scherm = Tik(Kies(Open(), "12*"), "Verwijderen");
            // After deletion the day loses its mark and its list has no entries.
            Assert.Matches(@"\[\[12\]\]", scherm);
            Assert.DoesNotMatch(@"\n    0: ", scherm);
            Assert.Empty(OpServer(12));
        }

        [Fact]
        public void Verwerkt_IsAlleenLezen()
        {
            var scherm = Kies(Open(), "10*");
            Assert.Contains("Verwerkt", scherm);
            Assert.DoesNotContain("[Opslaan]", scherm);
            Assert.DoesNotContain("[Verwijderen]", scherm);
            // A Verwerkt registration is read-only: typing and picking are refused with "staat
            // uit".
            Assert.Contains("?? staat uit", Doe($"type {Nummer(scherm, "Opmerking")} x"));
            Assert.Contains("?? staat uit", Doe($"pick {Nummer(scherm, "Dienstverband")} 1"));
        }

        /// <summary>
        /// The cases follow the order of the checks: type, then dienstverband (type 5 needs none
        /// but a verlof type when hele dag), werknemer, equal times, begin after end. Times 22 to 6
        /// fail on the same day but pass with EindDatum one day later. A hele dag passes with equal
        /// times.
        /// </summary>
        [Theory]
        [InlineData(0, 101, -1, 11, false, 9, 17, 0, "Geen type registratie ingevuld.")]
        [InlineData(1, 0, -1, 11, false, 9, 17, 0, "Geen dienstverband opgegeven.")]
        [InlineData(5, 0, -1, 11, true, 9, 17, 0, "Geen verlof/verzuim type.")]
        [InlineData(5, 0, 0, 11, true, 9, 17, 0, "")]
        [InlineData(1, 101, -1, 0, false, 9, 17, 0, "Geen werknemer ingevuld.")]
        [InlineData(1, 101, -1, 11, false, 9, 9, 0, "Begintijd en eindtijd zijn hetzelfde.")]
        [InlineData(1, 101, -1, 11, false, 22, 6, 0, "Begintijd ligt na de eindtijd.")]
        [InlineData(1, 101, -1, 11, false, 22, 6, 1, "")]
        [InlineData(1, 101, -1, 11, true, 9, 9, 0, "")]
        public void RegistratieHelperString_EersteFoutBepaaltOfHetOpgeslagenMag(int type, int dv, int verlof, int wn, bool heleDag, int begin, int eind, int dagenLater, string melding)
        {
            var r = new TijdregistratieModel(Dag(1), wn)
            {
                fkTijdregistratieTypeID = (TijdregistratieTypeEnum)type, fkDienstverbandID = dv, fkVerlofVerzuimTypeID = (VerlofVerzuimTypeEnum)verlof,
                isHeleDag = heleDag, BeginTijd = TimeSpan.FromHours(begin), EindTijd = TimeSpan.FromHours(eind), EindDatum = Dag(1).AddDays(dagenLater)
            };
            // A registration is valid exactly when its helper string is empty.
            Assert.Equal((melding, melding == ""), (r.RegistratieHelperString, r.IsRegistratieValid));
        }

        /// <summary>
        /// Werknemer and werkgever may edit until Verwerkt; a klant may not edit even an Ingevoerd
        /// registration.
        /// </summary>
        [Theory]
        [InlineData(TijdregistratieStatusEnum.Ingevoerd, UserType.Werknemer, true)]
        [InlineData(TijdregistratieStatusEnum.Verwerkt, UserType.Werknemer, false)]
        [InlineData(TijdregistratieStatusEnum.Afgekeurd, UserType.Werkgever, true)]
        [InlineData(TijdregistratieStatusEnum.Verwerkt, UserType.Werkgever, false)]
        [InlineData(TijdregistratieStatusEnum.Ingevoerd, UserType.Klant, false)]
        public void IsEditable_PerStatusEnRol(TijdregistratieStatusEnum status, UserType rol, bool bewerkbaar) =>
            Assert.Equal(bewerkbaar, new TijdregistratieModel { fkTijdregistratieStatusID = status }.IsEditable(rol));

        [Theory]
        [InlineData(DayOfWeek.Sunday, DagVanDeWeekEnum.Zondag)]
        [InlineData(DayOfWeek.Monday, DagVanDeWeekEnum.Maandag)]
        public void Werkschema_VanDeWeekdag(DayOfWeek dag, DagVanDeWeekEnum schema)
        {
            // One schedule for every DagVanDeWeekEnum value, so the lookup can only succeed by
            // picking the right weekday.
            var ip = new InkomstenPeriodeModel { Werkschemas = new List<WerkschemaModel>() };
            foreach (DagVanDeWeekEnum d in Enum.GetValues(typeof(DagVanDeWeekEnum))) ip.Werkschemas.Add(new WerkschemaModel { DagVanDeWeek = d });
            // DayOfWeek counts Sunday as 0, so Monday gives the day after the Sunday.
            Assert.Equal(schema, ip.GetWerkschema(new DateTime(2026, 12, 6).AddDays((int)dag)).DagVanDeWeek);   // 6 December 2026 is a Sunday
        }

        [Fact]
        public void Inkomstenperiode_VoorAllePeriodesDeVroegste_ZonderPeriodesGeen()
        {
            // The date asked for lies before both periods, and the earliest period, Bakker, is
            // returned; an empty list gives null.
            var voorjaar = new InkomstenPeriodeModel { Functie = "Filiaalleider", Begindatum = new DateTime(2026, 3, 1), Einddatum = new DateTime(2026, 6, 30) };
            var jaar = new InkomstenPeriodeModel { Functie = "Bakker", Begindatum = new DateTime(2026, 1, 1), Einddatum = new DateTime(2026, 12, 31) };
            Assert.Equal("Bakker", new DienstverbandModel { Inkomstenperiodes = new List<InkomstenPeriodeModel> { voorjaar, jaar } }.GetInkomstenperiode(new DateTime(2025, 6, 1)).Functie);
            Assert.Null(new DienstverbandModel { Inkomstenperiodes = new List<InkomstenPeriodeModel>() }.GetInkomstenperiode(new DateTime(2026, 6, 1)));
        }
    }
}
