/*
 * Hosts the signed-in shell as a flyout page, with a menu beside a detail area that opens on the
 * dossier page. The constructor starts an unawaited load of the current user's profile, stores it
 * in the field matching the user type, then builds the menu with or without time registration and
 * attaches the tap handler. Taps swap the detail page and record the chosen page in
 * App.CurrentAppPage. A failed load logs the user out and replaces the whole app with the login
 * page.
 */
using AlviVio.Mobile.Logging;
using AlviVio.Mobile.Web;
using AlviVio.Pages.DetailPages;
using AlviVio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppContainer : FlyoutPage
    {
        /// <summary>
        /// Only the field matching the user's type is filled by GetUserdata; the other two stay
        /// null.
        /// </summary>
        private WerknemerModel _werknemerModel;
        private WerkgeverModel _werkgeverModel;
        private KlantModel _klantModel;

        public AppContainer()
        {
            InitializeComponent();
            
            // On tablets the menu stays beside the detail area; on other devices the platform
            // default applies.
            FlyoutLayoutBehavior = Device.Idiom == TargetIdiom.Tablet ? FlyoutLayoutBehavior.Split : FlyoutLayoutBehavior.Default;
            IsPresented = true;

            Detail = new NavigationPage(new DossierPage());
            App.CurrentAppPage = AppPageEnum.Dossier;

            // This async void call is not awaited, so the constructor returns before the profile
            // arrives; its exceptions are caught inside the method.
            GetUserdata();
        }

        private async void GetUserdata()
        {
            try
            {
                bool hasTijdregistratie = false;
                
                // A null CurrentUser throws here too, so the catch handles both a missing user and
                // an unknown type.
                switch (App.CurrentUser.Usertype)
                {
                    case UserType.Werknemer:
                        _werknemerModel = await App.CurrentUser.GetGegevens<WerknemerModel>();
                        hasTijdregistratie = _werknemerModel.HasAccessToTijdregistratie;
                        break;
                    case UserType.Werkgever:
                        _werkgeverModel = await App.CurrentUser.GetGegevens<WerkgeverModel>();
                        hasTijdregistratie = _werkgeverModel.HasAccessToTijdregistratie;
                        break;
                    case UserType.Klant:
                        _klantModel = await App.CurrentUser.GetGegevens<KlantModel>();
                        hasTijdregistratie = _klantModel.HasAccessToTijdregistratie;
                        break;
                    default:
                        throw new System.Exception("*Onbekend usertype");
                }

                // The tap handler is attached only after a successful load, so the Gegevens branch
                // of the handler always has its model set.
                AppMenu.InitializeMenu(hasTijdregistratie);
                AppMenu.ListView.ItemTapped += OnMasterItemSelected;
            }
            catch (System.Exception ex)
            {
                Log.WriteLine(ex.Message);

                // The check is needed because the failure may have come from CurrentUser being
                // null.
                if (App.CurrentUser != null)
                {
                    App.CurrentUser.Logout();
                    App.CurrentUser.DeleteUserState();
                }

                App.CurrentUser = null;
                // Replacing MainPage discards this container along with its cached models.
                Application.Current.MainPage = new LoginPage();
            }
        }

        private void OnMasterItemSelected(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything other than a FlyoutMenuItem are ignored.
            if (!(e.Item is FlyoutMenuItem item))
                return;

            // The menu item's Id is cast directly, so menu ids must use the AppPageEnum numbering.
            AppPageEnum pageEnum = (AppPageEnum)item.Id;

            try
            {
                // Logging out returns early, so Detail and CurrentAppPage are left untouched.
                if (pageEnum == AppPageEnum.Afmelden)
                {
                    if (App.CurrentUser != null)
                    {
                        App.CurrentUser.DeleteUserState();
                        App.CurrentUser.Logout();
                    }

                    App.CurrentUser = null;
                    Application.Current.MainPage = new LoginPage();

                    IsPresented = (Device.Idiom == TargetIdiom.Tablet);
                    return;
                }

                NavigationPage page;

                // The information page receives whichever cached model matches the user type.
                if (pageEnum == AppPageEnum.Gegevens)
                {
                    switch (App.CurrentUser.Usertype)
                    {
                        case UserType.Werknemer:
                            page = new NavigationPage(new InformatiePage(_werknemerModel));
                            break;
                        case UserType.Werkgever:
                            page = new NavigationPage(new InformatiePage(_werkgeverModel));
                            break;
                        case UserType.Klant:
                            page = new NavigationPage(new InformatiePage(_klantModel));
                            break;
                        default:
                            throw new System.Exception("*Invalid usertype");
                    }
                }
                else
                {
                    switch (pageEnum)
                    {
                        case AppPageEnum.Dossier:
                            page = new NavigationPage(new DossierPage());
                            break;
                        case AppPageEnum.Werkgevers:
                            page = new NavigationPage(new WerkgeversPage());
                            break;
                        case AppPageEnum.Werknemers:
                            page = new NavigationPage(new WerknemersPage(null));
                            break;
                        case AppPageEnum.WerknemerTijdregistratie:
                            page = new NavigationPage(new TijdregistratieWerknemerPage());
                            break;
                        case AppPageEnum.WerkgeverTijdregistratie:
                            page = new NavigationPage(new TijdregistratieWerkgeverPage());
                            break;
                        case AppPageEnum.Instellingen:
                            page = new NavigationPage(new InstellingenPage());
                            break;
                        // Any other id falls back to the dossier page.
                        default:
                            page = new NavigationPage(new DossierPage());
                            break;
                    }
                }

                Detail = page;
                App.CurrentAppPage = pageEnum;
                // Closes the menu on phones after a choice; on tablets it stays open.
                IsPresented = (Device.Idiom == TargetIdiom.Tablet);
            }
            catch (System.Exception ex)
            {
                Log.WriteLine(ex.Message, ex.StackTrace);
            }
        }
    }
}
