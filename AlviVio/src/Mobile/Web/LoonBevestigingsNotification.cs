/*
 * Confirmation notification payload: the customer, user, code, title and message, plus a list of
 * buttons. Each button has a text, an integer value and an optional "dangerous" flag.
 */
namespace AlviVio.Mobile.Web
{
    using System.Collections.Generic;
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
    public class LoonBevestigingsNotification : LoonNotificationContent
    {
        public class TextValues
        {
            public string text;
            public int value;
            public bool? dangerous;
        }
        public string Klantnummer, Username, Code, Title, Message;
        public List<TextValues> Buttons;
    }
}
