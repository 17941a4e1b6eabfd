/*
 * Portal login-confirmation payload with a login code. All display texts are computed and excluded
 * from JSON.
 */
namespace AlviVio.Mobile.Web
{
    public class LoonPortaalMFANotification : LoonNotificationContent
    {
        public string Klantnummer, Username;
        /// <summary>
        /// Message falls back to Klantnummer only when Username is null. An empty Username gives an
        /// empty name in the sentence.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Message => $"Voor gebruiker {Username  ?? Klantnummer} is een inlogpoging gedaan op het Loon portaal.";
        public string LoginCode;
        [Newtonsoft.Json.JsonIgnore]
        public string Bevestig => "Bevestigen";
        [Newtonsoft.Json.JsonIgnore]
        public string Cancel => "Afkeuren";
        [Newtonsoft.Json.JsonIgnore]
        public string Title => "Aanmelden op het Loon portaal";
    }
}
