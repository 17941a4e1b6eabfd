/*
 * Builds the flyout menu once in the constructor from the user type and the Tijdregistratie flag,
 * in a fixed order: Dossier first, optional role-specific entries, then Gegevens, Instellingen and
 * Afmelden.
 */
using AlviVio.Mobile.Web;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlviVio.ViewModels
{
    public class MenuViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<FlyoutMenuItem> MenuItems { get; set; }

        public MenuViewModel(UserType usertype, bool hasAccessToTijdregistratie)
        {
            MenuItems = new ObservableCollection<FlyoutMenuItem>(new[]
            {
                    new FlyoutMenuItem { PageID = AppPageEnum.Dossier, Title = "Mijn Dossier" }

            });
            // The flag alone adds nothing: only Werknemer and Werkgever get a Tijdregistratie
            // entry, each with a different page ID under the same title.
            if (hasAccessToTijdregistratie && usertype == UserType.Werknemer)
            {
                MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.WerknemerTijdregistratie, Title = "Tijdregistratie" });
            }
            else if (hasAccessToTijdregistratie && usertype == UserType.Werkgever)
            {
                MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.WerkgeverTijdregistratie, Title = "Tijdregistratie" });
            }
            // This check is separate from the one above, so a Werkgever with access gets
            // Tijdregistratie, then Werknemers.
            if (usertype == UserType.Klant)
            {
                MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.Werkgevers, Title = "Werkgevers" });

            }
            else if (usertype == UserType.Werkgever)
            {
                MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.Werknemers, Title = "Werknemers" });

            }
            // Added for every user type, which keeps Afmelden last.
            MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.Gegevens, Title = "Mijn Gegevens" });
            MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.Instellingen, Title = "Instellingen" });

            MenuItems.Add(new FlyoutMenuItem { PageID = AppPageEnum.Afmelden, Title = "Afmelden" });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property when no argument is passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
