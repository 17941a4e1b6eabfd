/*
 * Shows a dossier's files in a grouped list with pull-to-refresh. Loading and fetching go through
 * two delegates, so one page serves any dossier; the owner ID is passed on to the share calls. The
 * first appearance, each refresh, each context action and each upload replace all groups with a
 * fresh result from laadDossier. Tapping a file fetches it through haalBestand, marks it seen and
 * opens it from its cache path in a pushed web view page. Each cell rebuilds its own context
 * actions from the file it is bound to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlviVio.Mobile.Logging;
using AlviVio.Mobile.Web;
using AlviVio.Renderers;
using AlviVio.Utils;
using AlviVio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// The files of a dossier, grouped per year. Without arguments it is the signed-in user's own
    /// dossier, with an upload; WerkgeversPage and WerknemersPage pass the calls for another dossier.
    /// The files load when the page first appears, so a page replaced before it is shown loads none.
    /// </summary>
    public class DossierPage : ContentPage
    {
        /// <summary>
        /// Gets the refresh flag: false only on the first load, true on pull-to-refresh, after a
        /// context action and after an upload.
        /// </summary>
        readonly Func<bool, Task<List<FileVersionModel>>> laadDossier;
        /// <summary>
        /// Fetches the file so it can be opened from AlviVioUser.CacheFilePath; false makes the tap
        /// show an alert and stop.
        /// </summary>
        readonly Func<FileVersionModel, Task<bool>> haalBestand;
        /// <summary>
        /// Dossier owner handed to ShareFile and UnshareFile; the own-dossier constructor passes 0.
        /// </summary>
        readonly int eigenaarID;
        readonly ListView bestandenListView;
        /// <summary>
        /// Set on the first OnAppearing, so coming back from a viewer page does not load again.
        /// </summary>
        bool geladen;

        /// <summary>
        /// Own dossier: GetDossier with 0 and owner 0. Only this constructor adds the Uploaden
        /// toolbar item.
        /// </summary>
        public DossierPage() : this("Mijn Dossier", refresh => App.CurrentUser.GetDossier(0, refresh), fvm => App.CurrentUser.GetDossierFile(fvm), 0)
        {
            ToolbarItems.Add(new ToolbarItem("Uploaden", null, Uploaden));
        }

        public DossierPage(string titel, Func<bool, Task<List<FileVersionModel>>> laad, Func<FileVersionModel, Task<bool>> haal, int ownerID)
        {
            Title = titel;
            laadDossier = laad;
            haalBestand = haal;
            eigenaarID = ownerID;
            bestandenListView = new ListView
            {
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("Header"),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(CreateBestandCell)
            };
            bestandenListView.ItemTapped += OnBestandTapped;
            // The spinner is switched off only after the refreshed groups are in place.
            bestandenListView.Refreshing += async (s, e) => { await LaadBestanden(true); bestandenListView.IsRefreshing = false; };
            Content = bestandenListView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (geladen) return;
            geladen = true;
            // OnAppearing cannot await, so the load starts here without blocking the appearance.
            _ = LaadBestanden(false);
        }

        async Task LaadBestanden(bool refresh)
        {
            // The result replaces ItemsSource as a whole. For example, files with Jaar 2021, 0 and
            // 2023 become the groups "Eigen bestanden", "2023" and "2021", each expanded.
            var bestanden = await laadDossier(refresh);
            // Own uploads (Jaar 0) first, then the years from new to old.
            bestandenListView.ItemsSource = bestanden.GroupBy(b => b.Jaar).OrderBy(g => g.Key == 0 ? 0 : 1).ThenByDescending(g => g.Key)
                .Select(g => { var groep = new BestandenViewModel { Header = g.Key == 0 ? "Eigen bestanden" : g.Key.ToString(), IsExpanded = true }; groep.AddRange(g); return groep; }).ToList();
        }

        /// <summary>
        /// Context actions depend on the file a cell is bound to. So they are cleared and rebuilt
        /// whenever the binding context changes, and a cell without a FileVersionModel keeps none.
        /// </summary>
        ViewCell CreateBestandCell()
        {
            var naam = new Label { FontAttributes = FontAttributes.Bold };
            naam.SetBinding(Label.TextProperty, nameof(FileVersionModel.Naam));
            var nieuw = new Label { Text = "Ongelezen" };
            // The Ongelezen label is visible only while IsUnread is true.
            nieuw.SetBinding(IsVisibleProperty, nameof(FileVersionModel.IsUnread));
            var omschrijving = new Label();
            omschrijving.SetBinding(Label.TextProperty, nameof(FileVersionModel.Description));
            var gedeeld = new Label();
            gedeeld.SetBinding(Label.TextProperty, nameof(FileVersionModel.GedeeldMet));
            var cell = new ViewCell { View = new StackLayout { Padding = 5, Children = { naam, nieuw, omschrijving, gedeeld } } };
            cell.BindingContextChanged += (s, e) =>
            {
                cell.ContextActions.Clear();
                if (!(cell.BindingContext is FileVersionModel fvm)) return;
                if (fvm.IsVerwijderbaar)
                    cell.ContextActions.Add(MaakActie("Verwijderen", fvm, () => App.CurrentUser.DeleteFile(fvm)));
                // A klant cannot share and a werknemer cannot unshare (LocalUserModel refuses both). A
                // werkgever counts the owner of an employee's file as one share, as GedeeldMet does.
                int gedeeld = fvm.OtherShareCount - (App.CurrentUser.Usertype == UserType.Werkgever && fvm.fkOwnerLoginID != App.CurrentUser.fkLoginID ? 1 : 0);
                // Example: a werkgever looks at an employee's file with OtherShareCount 1. That
                // gives gedeeld 0, so Delen is offered. With a count of 2 it gives 1, so Niet meer
                // delen is offered instead.
                if (fvm.IsDeelbaar && gedeeld == 0 && App.CurrentUser.Usertype != UserType.Klant)
                    cell.ContextActions.Add(MaakActie("Delen", fvm, () => App.CurrentUser.ShareFile(fvm.ID, eigenaarID)));
                else if (fvm.IsDeelbaar && gedeeld > 0 && App.CurrentUser.Usertype != UserType.Werknemer)
                    cell.ContextActions.Add(MaakActie("Niet meer delen", fvm, () => App.CurrentUser.UnshareFile(fvm.ID, eigenaarID)));
            };
            return cell;
        }

        /// <summary>
        /// Wraps a server call in a context menu item; only the Verwijderen item is marked
        /// destructive.
        /// </summary>
        MenuItem MaakActie(string tekst, FileVersionModel fvm, Func<Task<string>> actie)
        {
            var item = new MenuItem { Text = tekst, IsDestructive = tekst == "Verwijderen" };
            item.Clicked += async (s, e) =>
            {
                // A null result counts as a failure and shows only "Mislukt: ". A result of "*x"
                // shows "Mislukt: x".
                var resultaat = await actie();
                // The web layer answers "=..." on success and "*reason" on failure.
                if (string.IsNullOrEmpty(resultaat) || !resultaat.StartsWith("="))
                    await DisplayAlert(tekst, "Mislukt: " + resultaat?.TrimStart('*'), "OK");
                // Reloads after a failure too, so the list matches what the server now holds.
                await LaadBestanden(true);
            };
            return item;
        }

        /// <summary>
        /// Order of steps: clear the selection so the same row can be tapped again, refuse file
        /// types the phone cannot open before any fetch, fetch, then mark the file seen and open
        /// it.
        /// </summary>
        async void OnBestandTapped(object sender, ItemTappedEventArgs e)
        {
            bestandenListView.SelectedItem = null;
            if (!(e.Item is FileVersionModel fvm)) return;
            if (!Utilities.CanOpenFile(fvm.Naam))
            {
                await DisplayAlert(fvm.Naam, "Dit bestand kan niet op de telefoon worden geopend.", "OK");
                return;
            }
            if (!await haalBestand(fvm))
            {
                await DisplayAlert(fvm.Naam, "Het bestand kon niet worden opgehaald.", "OK");
                return;
            }
            App.CurrentUser.SetFileAsSeen(fvm);
            string pad = AlviVioUser.CacheFilePath(fvm);
            Log.WriteLine("Open bestand", pad);
            // PDFs open in PdfWebView. Other openable types open in FileWebView, with both Uri and
            // Source set to the cache path.
            WebView webView = Utilities.GetMimeType(fvm.Naam) == "application/pdf"
                ? new PdfWebView { Source = pad }
                : new FileWebView { Uri = pad, Source = pad };
            await Navigation.PushAsync(new ContentPage { Title = fvm.Naam, Content = webView });
            // Shown again without a fetch, which could come before the server has the file as read.
            var groepen = bestandenListView.ItemsSource;
            // Setting ItemsSource to null and back forces every cell to bind again, so the list
            // shows any change SetFileAsSeen made to the shown models.
            bestandenListView.ItemsSource = null;
            bestandenListView.ItemsSource = groepen;
        }

        /// <summary>
        /// Uploads a file picked on the phone to the own dossier; a cancelled pick does nothing.
        /// </summary>
        async void Uploaden()
        {
            var bestand = await FilePicker.PickAsync();
            if (bestand == null) return;
            // The whole file is read into memory because UploadFile takes a byte array.
            var inhoud = new MemoryStream();
            using (var stream = await bestand.OpenReadAsync())
                await stream.CopyToAsync(inhoud);
            // Only a null result counts as a failed upload; any other result reloads the list.
            if (await App.CurrentUser.UploadFile(bestand.FileName, inhoud.ToArray()) == null)
            {
                await DisplayAlert("Uploaden", "Het uploaden van " + bestand.FileName + " is mislukt.", "OK");
                return;
            }
            await LaadBestanden(true);
        }
    }
}
