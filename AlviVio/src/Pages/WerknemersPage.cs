/*
 * Shows the employees of the given employer, or asks GetWerknemers for ID 0 when no employer is
 * given. The list loads on every pull-to-refresh, and once at construction through BeginRefresh.
 * Tapping an employee clears the selection and pushes a DossierPage, given functions that fetch
 * that employee's dossier and files by its ID.
 */
using AlviVio.Mobile.Web;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// The employees of the given employer (a klant's choice), or of the signed-in werkgever when
    /// it is null; choosing one shows its dossier.
    /// </summary>
    public class WerknemersPage : ContentPage
    {
        public WerknemersPage(WerkgeverModel werkgever)
        {
            Title = werkgever == null ? "Werknemers" : "Werknemers van " + werkgever.Naam;
            var werknemersListView = new ListView { HasUnevenRows = true, IsPullToRefreshEnabled = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            werknemersListView.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(WerknemerModel.LabelNaam));
            werknemersListView.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(WerknemerModel.LabelDetails));
            // A null employer is sent as ID 0; the title above also drops the employer's name in
            // that case.
            werknemersListView.Refreshing += async (s, e) => { werknemersListView.ItemsSource = await App.CurrentUser.GetWerknemers(werkgever?.ID ?? 0); werknemersListView.IsRefreshing = false; };
            werknemersListView.ItemTapped += async (s, e) =>
            {
                werknemersListView.SelectedItem = null;
                if (!(e.Item is WerknemerModel werknemer)) return;
                // The lambdas capture this werknemer, so every fetch the DossierPage makes is for
                // this one employee.
                await Navigation.PushAsync(new DossierPage(werknemer.Naam, refresh => App.CurrentUser.GetWerknemerDossier(werknemer.ID), fvm => App.CurrentUser.GetWerknemerFile(werknemer.ID, fvm), werknemer.ID));
            };
            Content = werknemersListView;
            werknemersListView.BeginRefresh();
        }
    }
}
