using System.Collections.Specialized;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// Settings of a LoonPortaal user on this device: opened from the login page with a stored
    /// portal username, or from an "open-app?Type=LoonPortaal" app link with its query.
    /// </summary>
    public class LoonPortaalPage : ContentPage
    {
        public LoonPortaalPage(string username)
        {
            Title = "LoonPortaal";
        }

        public LoonPortaalPage(NameValueCollection query) : this(query.Get("Username"))
        {
        }
    }
}
