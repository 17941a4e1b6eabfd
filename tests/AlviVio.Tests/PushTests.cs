/*
 * Tests the Loon Portaal flow. An app link opens LoonPortaalPage. A user checked with the portal
 * password is saved under a PIN, FaceID or the password and listed in
 * LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE. MFA and Query pushes are then answered through dialogs.
 * PortaalGebruiker sets up the user and restarts with phone data and server kept, so pushes reach
 * a freshly started app with saved settings. Outcomes are checked through toasts and pending
 * dialogs, and also by posting to the server directly to see whether the login code or query is
 * still open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using AlviVio.Stubs;
using LoonPortaal;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static AlviVio.Tests.TestTelefoon;

namespace AlviVio.Tests
{
    // LoonPortaalPage, push messages and app links against the server stand-in.
    [Collection("PhoneData")]
    public class PushTests
    {
        /// <summary>
        /// App link that opens LoonPortaalPage for portaal1.
        /// </summary>
        const string Link = "link https://mijn.alvivio.example/open-app?Type=LoonPortaal&Username=portaal1";
        const string Mfa = "{\"Klantnummer\":\"1001\",\"Username\":\"portaal1\",\"LoginCode\":\"482913\"}";
        /// <summary>
        /// The JSON is left open after "Buttons":[, and each Query case appends its buttons and
        /// closes both the array and the object.
        /// </summary>
        const string Query = "{\"Klantnummer\":\"1001\",\"Username\":\"portaal1\",\"Code\":\"6f1c2a9e-0b4d-4c1e-9a57-3d2e8b7c1f00\",\"Title\":\"Loonrun akkoord?\",\"Message\":\"Verwerken?\",\"Buttons\":[";

        /// <summary>
        /// Posts the given pairs as a form with a new client and returns the body; a repeated field
        /// name would make ToDictionary throw.
        /// </summary>
        static string Post(string pad, params (string, string)[] velden) =>
            new HttpClient().PostAsync(ServerUrl + pad, new FormUrlEncodedContent(velden.ToDictionary(v => v.Item1, v => v.Item2))).Result.Content.ReadAsStringAsync().Result;
        /// <summary>
        /// Confirms the MFA login code as the portal would. The reply is "=OK" while the code is
        /// still open and "*invalid LO-user" once the app has confirmed it.
        /// </summary>
        static string LoginCodeBevestigen() => Post("/LoonOnlineLogin", ("usernameLO", "portaal1"), ("loginCode", "482913"));

        /// <summary>portaal1 set up through the app link (keuze: 0 PIN 135790, 1 FaceID, 2 Wachtwoord), then the app restarted.</summary>
        static string PortaalGebruiker(int keuze)
        {
            Start();
            var scherm = Doe(Link);
            Doe($"type {Nummer(scherm, "Wachtwoord:")} geheim");
            scherm = Tik(scherm, "Controleren");
            Doe($"pick {Nummer(scherm, "Beveiligen met:")} {keuze}");
            Tik(scherm, "Opslaan");
            // The PIN is entered twice; FaceID needs one answer, to the fingerprint dialog; the
            // password needs none.
            if (keuze == 0) { Doe("answer 0 135790"); Doe("answer 0 135790"); }
            if (keuze == 1) Doe("answer 0");
            Assert.Contains("Instellingen opgeslagen", PhoneDialogs.Toasts);
            // Restarts with phone data and server kept, so every caller starts from the saved
            // portal settings.
            return Start(nieuweTelefoon: false, nieuweServer: false);
        }

        [Fact]
        public void PortaalGebruiker_Instellen_KnopOpent_Verwijderen()
        {
            var scherm = PortaalGebruiker(0);
            // The list of usernames is stored as a JSON array.
            Assert.Equal("[\"portaal1\"]", SecureStorage.GetAsync(App.AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE).Result);
            scherm = Tik(scherm, "<E4E5>");
            Assert.Contains("Beveiligd met: PINcode", scherm);
            Assert.DoesNotContain("Opslaan", scherm);   // changing the lock needs the portal password again

            // A second name is written straight into storage, and after a restart the icon offers
            // a choice of both users plus Annuleren.
            SecureStorage.SetAsync(App.AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE, "[\"portaal1\",\"portaal2\"]").Wait();
            Tik(Start(nieuweTelefoon: false, nieuweServer: false), "<E4E5>");
            Assert.Equal(new[] { "portaal1", "portaal2", "Annuleren" }, Dialoog.Choices);
            scherm = Doe("answer 0");
            scherm = Tik(scherm, "Verwijder gebruiker");
            // Confirming the deletion returns to LoginPage, removes portaal1 from the list and
            // clears its per-user settings key.
            Doe("answer 0");
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Equal("[\"portaal2\"]", SecureStorage.GetAsync(App.AppKeys.LOON_PORTAAL_USERNAMES_ON_THIS_DEVICE).Result);
            Assert.Null(SecureStorage.GetAsync(LoonPortaalLoginSettings.GetSecureStorageKeyForUser("portaal1")).Result);
        }

        [Fact]
        public void PortaalGebruiker_TeVeelFoutePogingen()
        {
            Start();
            var scherm = Doe(Link);
            // The loop runs MAX_AANTAL_LOGIN_POGINGEN + 1 times: every attempt below the limit
            // gives the wrong-credentials message, and the extra one gives the lockout. With a
            // limit of 3, i = 0..2 are wrong and i = 3 is locked.
            for (int i = 0; i <= LoonPortaalLoginSettings.MAX_AANTAL_LOGIN_POGINGEN; i++)
            {
                Doe($"type {Nummer(scherm, "Wachtwoord:")} fout");
                Tik(scherm, "Controleren");
                Assert.Equal(i < LoonPortaalLoginSettings.MAX_AANTAL_LOGIN_POGINGEN ? "Gebruikersnaam of wachtwoord onjuist." : "Te veel mislukte pogingen. Probeer het later opnieuw.", Dialoog.Message);
                // Each dialog is dismissed before the next attempt types again.
                Doe("answer 0");
            }
        }

        [Theory]
        [InlineData(0, "135790")]
        [InlineData(1, "")]
        [InlineData(2, "geheim")]
        public void Mfa_Bevestigd(int keuze, string geheim)
        {
            PortaalGebruiker(keuze);
            Doe("push MFA " + Mfa);
            // The first answer accepts the login attempt. The lock dialog follows: fingerprint for
            // choice 1, otherwise a prompt, which has Password input type for choice 2.
            Doe("answer 0");
            Assert.Equal(keuze == 1 ? "fingerprint" : "prompt", Dialoog.Kind);
            if (keuze == 2) Assert.Equal("Password", Dialoog.InputType);
            var scherm = Doe("answer 0 " + geheim);
            Assert.Contains("Toast: Loon Portaal aanmeldpoging voor portaal1 bevestigd.", scherm);
            // The push is handled inside the app, and the phone's list of shown notifications
            // stays empty.
            Assert.Empty(CrossPushNotification.Phone.Shown);
            // After the confirmation the code is used, so the portal's own confirm is refused.
            Assert.Equal("*invalid LO-user", LoginCodeBevestigen());
        }

        [Theory]
        [InlineData(0, "135790")]
        [InlineData(1, "")]
        [InlineData(2, "geheim")]
        public void NieuwPushToken_NaarHetPortaal_MfaBlijftWerken(int keuze, string geheim)
        {
            PortaalGebruiker(keuze);
            Doe("token");
            var nieuw = CrossPushNotification.Phone.Token;
            // The UpdateDeviceToken script gets the new token as both old and new token; "1
            // apparaat" shows the portal already holds it for one device, so the app passed it on.
            Assert.Contains("1 apparaat", Post("/psdata", ("Script", "UpdateDeviceToken"), ("Token", "YOUR_API_TOKEN"), ("Arguments", $"{{\"OldToken\":\"'{nieuw}'\",\"NewToken\":\"'{nieuw}'\"}}")));
            // The per-user settings also carry the new token, and MFA must keep working with it.
            Assert.Contains(nieuw, SecureStorage.GetAsync(LoonPortaalLoginSettings.GetSecureStorageKeyForUser("portaal1")).Result);
            Doe("push MFA " + Mfa);
            Doe("answer 0");
            Assert.Contains("Toast: Loon Portaal aanmeldpoging voor portaal1 bevestigd.", Doe("answer 0 " + geheim));
        }

        [Fact]
        public void Mfa_FoutePin_NietsBevestigd()
        {
            PortaalGebruiker(0);
            Doe("push MFA " + Mfa);
            Doe("answer 0");
            // A wrong PIN gives no toast, leaves the app on the login page and keeps the code open
            // on the portal.
            Doe("answer 0 111111");
            Assert.Empty(PhoneDialogs.Toasts);
            Assert.Equal(AppPageEnum.Login, App.CurrentAppPage);
            Assert.Equal("=OK", LoginCodeBevestigen());
        }

        [Fact]
        public void Mfa_ZonderPortaalInstellingen_OnthoudenKlant()
        {
            Start();
            var scherm = LogIn("1001");
            // The klant account picks menu entry 3 and sets PIN 246810 as its login method; there
            // are no portal settings, so the MFA unlock uses that PIN.
            scherm = Doe($"select {Nummer(scherm, "lijst:")} 3");
            Doe($"pick {Nummer(scherm, "Kies een manier")} 1");
            Doe("answer 0 246810");
            Doe("answer 0 246810");
            // The same push twice: the first is confirmed; the second reports an expired attempt
            // because its code is already used.
            foreach (var toast in new[] { "bevestigd.", "mislukt: poging verlopen" })
            {
                Doe("push MFA " + Mfa);
                Doe("answer 0");
                Assert.Equal("Loon Portaal inlogpoging", Dialoog.Title);
                Assert.Contains("Toast: Loon Portaal aanmeldpoging voor portaal1 " + toast, Doe("answer 0 246810"));
            }
        }

        /// <summary>
        /// Two buttons give a confirm. Three buttons with one marked dangerous give an action sheet
        /// where the dangerous button comes after the others, before Annuleren, with Destructive at
        /// 2.
        /// </summary>
        [Theory]
        [InlineData("{\"text\":\"Ja\",\"value\":1},{\"text\":\"Nee\",\"value\":0}]}", "confirm", "Ja|Nee", null, 1)]
        [InlineData("{\"text\":\"Ja\",\"value\":1},{\"text\":\"Stop\",\"value\":2,\"dangerous\":true},{\"text\":\"Later\",\"value\":0}]}", "actionsheet", "Ja|Later|Stop|Annuleren", 2, 2)]
        public void Query_KeuzeNaarServer(string knoppen, string soort, string keuzes, int? gevaarlijk, int antwoord)
        {
            PortaalGebruiker(0);
            Doe("push Query " + Query + knoppen);
            // The PIN unlocks the app before the question is shown.
            Doe("answer 0 135790");
            Assert.Equal((soort, keuzes, gevaarlijk), (Dialoog.Kind, string.Join("|", Dialoog.Choices), Dialoog.Destructive));
            Doe("answer " + antwoord);
            // After the app's answer, the server refuses a further SetPushQueryResult for the same
            // UUID with "Onbekende vraag", which shows the question was closed.
            Assert.Contains("Onbekende vraag", Post("/psdata", ("Script", "SetPushQueryResult"), ("Token", "YOUR_API_TOKEN"),
                ("Arguments", "{\"Username\":\"'portaal1'\",\"UUID\":\"'6f1c2a9e-0b4d-4c1e-9a57-3d2e8b7c1f00'\",\"QueryResult\":\"1\"}")));
        }

        [Fact]
        public void Algemeen_NietsGetoond_ZelfdeIDEenKeer()
        {
            Start();
            // A general push shows no dialog and no error.
            var scherm = Doe("push Algemeen {\"Klantnummer\":\"1001\"}");
            Assert.Empty(PhoneDialogs.Pending);
            Assert.DoesNotContain("Fout", scherm);
            var data = new Dictionary<string, object> { ["notificationID"] = "n1", ["notificationType"] = "MFA", ["content"] = Mfa };
            // The same notificationID arrives twice, but only one dialog may result; the empty
            // command lets the screen render before it is counted.
            CrossPushNotification.Phone.Receive(data);
            CrossPushNotification.Phone.Receive(data);
            Doe("");
            Assert.Single(PhoneDialogs.Pending);
        }

        [Theory]
        [InlineData("Type=LoonPortaal&Username=portaal1&Password=geheim", "Loon Portaal ==\n[1] {Sluiten}\n[2] Gebruikersnaam: portaal1\n[3] Wachtwoord: ******")]
        [InlineData("Type=Iets&Username=portaal1", "Mijn AlviVio ==")]
        public void AppLink_AlleenLoonPortaalOpentPagina(string query, string getoond)
        {
            Start();
            // Only Type=LoonPortaal opens the portal page, prefilled with a masked password; any
            // other type stays on the login page.
            Assert.Contains("== " + getoond, Doe("link https://mijn.alvivio.example/open-app?" + query));
        }
    }
}
