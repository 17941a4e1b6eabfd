/*
 * Notification payload holding only a user name.
 */
namespace AlviVio.Mobile.Web
{
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
    public class LoonAlgemeneNotification
    {
        public string gebruikersnaam;
    }
}
