/*
 * Shows the signed-in user's employers in a list that loads through App.CurrentUser.GetWerkgevers
 * on every pull-to-refresh, and once when the page is built. Tapping an employer asks in an action
 * sheet for its dossier or its employees. The answer pushes either a DossierPage, given functions
 * that fetch that employer's dossier and files by its ID, or a WerknemersPage for that employer.
 */
using AlviVio.Mobile.Web;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// The employers of the signed-in klant; choosing one offers its dossier and its employees.
    /// </summary>
    public class WerkgeversPage : ContentPage
    {
        public WerkgeversPage()
        {
            Title = "Werkgevers";
            var werkgeversListView = new ListView { HasUnevenRows = true, IsPullToRefreshEnabled = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            werkgeversListView.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(WerkgeverModel.Naam));
            werkgeversListView.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(WerkgeverModel.LabelDetails));
            werkgeversListView.Refreshing += async (s, e) => { werkgeversListView.ItemsSource = await App.CurrentUser.GetWerkgevers(); werkgeversListView.IsRefreshing = false; };
            werkgeversListView.ItemTapped += async (s, e) =>
            {
                // Clearing the selection keeps the tapped row from staying highlighted.
                werkgeversListView.SelectedItem = null;
                if (!(e.Item is WerkgeverModel werkgever)) return;
                var keuze = await DisplayActionSheet(werkgever.Naam, "Annuleren", null, "Dossier", "Werknemers");
                // Annuleren, or closing the sheet without a choice, matches neither branch, so
                // nothing is pushed.
                if (keuze == "Dossier")
                    await Navigation.PushAsync(new DossierPage(werkgever.Naam, refresh => App.CurrentUser.GetWerkgeverDossier(werkgever.ID), fvm => App.CurrentUser.GetWerkgeverFile(werkgever.ID, fvm), werkgever.ID));
                else if (keuze == "Werknemers")
                    await Navigation.PushAsync(new WerknemersPage(werkgever));
            };
            Content = werkgeversListView;
            // BeginRefresh raises Refreshing, so the first load goes through the same handler as a
            // pull-to-refresh.
            werkgeversListView.BeginRefresh();
        }
    }
}
