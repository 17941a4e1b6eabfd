/*
 * Edits a JSON copy of the registration through control events that write straight into it, so
 * Annuleren leaves the caller's object untouched. Toon keeps the leave picker and the time rows in
 * step with the type and the whole-day switch. Transition buttons set the new status and save.
 * Save and delete results both go to Klaar, which shows the reason or sends "Opgeslagen" and
 * closes the modal. The employment picker is filled afterwards from that day's sync model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlviVio.Mobile.Web;
using AlviVio.Models;
using AlviVio.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using static AlviVio.Utils.Utilities;

namespace AlviVio.Pages
{
    /// <summary>
    /// Form for one time registration: a copy of an existing one, or a new one for the given date (today
    /// without one). Its buttons are the registration's status transitions: each sets the new status and
    /// saves; on success the form sends "Opgeslagen" and closes.
    /// </summary>
    public class TijdregistratieFormulier : ContentPage
    {
        /// <summary>
        /// The working copy: controls write into it, and saves and status changes go through it.
        /// </summary>
        private readonly TijdregistratieModel registratie;

        public TijdregistratieFormulier(TijdregistratieModel registratie = null, List<double> uren = null, string calendarId = null, DateTime? dateHelper = null)
        {
            // The serialize-deserialize round trip copies the given registration, so edits change
            // only this copy.
            var r = this.registratie = registratie == null ? new TijdregistratieModel(dateHelper ?? DateTime.Today, App.CurrentUser.ID) : JsonConvert.DeserializeObject<TijdregistratieModel>(JsonConvert.SerializeObject(registratie));
            // Worked out once for the user's type; it decides both whether the controls are
            // enabled and which buttons exist.
            bool bewerkbaar = r.IsEditable(App.CurrentUser.Usertype);
            Title = "Tijdregistratie";
            SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");

            var dienstverband = new Picker { Title = "Dienstverband", ItemDisplayBinding = new Binding("Functie") };
            var type = new Picker { Title = "Type", ItemsSource = new List<TijdregistratieTypeEnum> { TijdregistratieTypeEnum.Werkuren, TijdregistratieTypeEnum.Afwezig }, SelectedItem = r.fkTijdregistratieTypeID };
            var verlofTypes = VerlofVerzuimPickerItem.CreateTypes();
            var verlof = new Picker { Title = "Verlof/verzuim", ItemsSource = verlofTypes, ItemDisplayBinding = new Binding("Name"), SelectedIndex = VerlofVerzuimPickerItem.GetItemIndex(verlofTypes, r.fkVerlofVerzuimTypeID) };
            var heleDag = new Switch { IsToggled = r.isHeleDag };
            var begin = new TimePicker { Time = r.BeginTijd };
            var eind = new TimePicker { Time = r.EindTijd };
            // The end date cannot be set before the registration's date.
            var eindDatum = new DatePicker { Date = r.EindDatum, MinimumDate = r.Datum };
            var opmerking = new Entry { Placeholder = "Opmerking", Text = r.Opmerking };
            var beginRij = Rij("Begintijd", begin);
            var eindRij = Rij("Eindtijd", eind);
            void Toon()
            {
                verlof.IsVisible = r.fkTijdregistratieTypeID == TijdregistratieTypeEnum.Afwezig;
                beginRij.IsVisible = eindRij.IsVisible = !r.isHeleDag;
            }
            // Called once so the first view matches the loaded registration.
            Toon();

            // A picker with no selection stores 0 as the employment.
            dienstverband.SelectedIndexChanged += (s, e) => r.fkDienstverbandID = (dienstverband.SelectedItem as DienstverbandPickerItem)?.fkDienstverbandID ?? 0;
            type.SelectedIndexChanged += (s, e) => { r.fkTijdregistratieTypeID = (TijdregistratieTypeEnum)type.SelectedItem; Toon(); };
            verlof.SelectedIndexChanged += (s, e) => r.fkVerlofVerzuimTypeID = ((VerlofVerzuimPickerItem)verlof.SelectedItem).TypeID;
            heleDag.Toggled += (s, e) => { r.isHeleDag = e.Value; Toon(); };
            // PropertyChanged is filtered to Time so other property updates do not overwrite the
            // stored times.
            begin.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(TimePicker.Time)) r.BeginTijd = begin.Time; };
            eind.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(TimePicker.Time)) r.EindTijd = eind.Time; };
            eindDatum.DateSelected += (s, e) => r.EindDatum = e.NewDate;
            opmerking.TextChanged += (s, e) => r.Opmerking = e.NewTextValue;

            // Read-only registrations keep their controls visible but disabled.
            foreach (var invoer in new View[] { dienstverband, type, verlof, heleDag, begin, eind, eindDatum, opmerking })
                invoer.IsEnabled = bewerkbaar;
            var layout = new StackLayout
            {
                Padding = new Thickness(15),
                Children = { new Label { Text = r.Datum.ToString("dddd d MMMM yyyy"), FontSize = 18, FontAttributes = FontAttributes.Bold }, new Label { Text = r.StatusStringWeergave },
                    dienstverband, type, verlof, Rij("Hele dag", heleDag), beginRij, eindRij, Rij("Einddatum", eindDatum), opmerking }
            };

            // A processed registration is read-only: no transitions, no delete.
            if (bewerkbaar)
            {
                // Only transitions the registration lists become buttons; a null list gives none.
                foreach (var overgang in r.StatusOvergangen ?? new List<TijdregistratieStatusOvergang>())
                    layout.Children.Add(Knop(overgang.Naam, overgang.Color, () => Opslaan(overgang)));
                // Delete is offered only for stored registrations (ID above 0).
                if (r.ID > 0)
                    layout.Children.Add(Knop("Verwijderen", Color.FromHex(HexColors.Verwijdert), async () => Klaar(await App.CurrentUser.DeleteTijdregistratie(r.ID))));
            }
            // Closes without saving, and the edited copy is dropped.
            layout.Children.Add(Knop("Annuleren", Color.Default, () => Navigation.PopModalAsync()));
            Content = new ScrollView { Content = layout };

            // Runs as async void after the layout is set up, so the picker stays empty until the
            // day's data arrives.
            LaadDienstverbanden(dienstverband);
        }

        /// <summary>
        /// The employments the employee is in service with on the registration's date (OneCall of that day).
        /// </summary>
        private async void LaadDienstverbanden(Picker picker)
        {
            // Asks for a single day: from and to the registration's date.
            SyncWerkgeverModel dag = await App.CurrentUser.GetSynchronisatieModel(registratie.Datum, registratie.Datum);
            // A null day gives an empty list. Otherwise, every employment of every entry with this
            // employee's ID is collected.
            var items = DienstverbandPickerItem.CreatePickerList(dag?.Werknemers.Where(wn => wn.fkWerknemerID == registratie.fkWerknemerID).SelectMany(wn => wn.Dienstverbanden).ToList() ?? new List<DienstverbandModel>(), registratie.Datum);
            // Read before ItemsSource changes, because a selection change runs the handler that
            // writes fkDienstverbandID.
            int gekozen = registratie.fkDienstverbandID;
            picker.ItemsSource = items;
            picker.SelectedIndex = DienstverbandPickerItem.GetItemIndex(items, gekozen);
        }

        private async Task Opslaan(TijdregistratieStatusOvergang overgang)
        {
            // Validation comes before the status change, so an invalid form keeps its old status.
            if (!registratie.IsRegistratieValid)
            {
                await DisplayAlert("Tijdregistratie", registratie.RegistratieHelperString, "OK");
                return;
            }
            registratie.fkTijdregistratieStatusID = overgang.fkNieuweStatusID;
            Klaar(await App.CurrentUser.SaveTijdregistratie(registratie));
        }

        /// <summary>
        /// Result of a save or delete: "*reason" is shown, anything else closes the form.
        /// </summary>
        private async void Klaar(string resultaat)
        {
            // Any result that does not start with "*" counts as success, including an empty
            // string.
            if (resultaat.StartsWith("*"))
            {
                await DisplayAlert("Tijdregistratie", resultaat.Substring(1), "OK");
                return;
            }
            // The message goes out with this form as sender before the modal closes.
            MessagingCenter.Send(this, "Opgeslagen");
            await Navigation.PopModalAsync();
        }

        private static StackLayout Rij(string tekst, View invoer) => new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { new Label { Text = tekst, WidthRequest = 100, VerticalTextAlignment = TextAlignment.Center }, invoer }
        };

        /// <summary>
        /// Each button awaits its action, so the save, delete or close finishes inside the click
        /// handler.
        /// </summary>
        private static Button Knop(string tekst, Color kleur, Func<Task> actie)
        {
            var knop = new Button { Text = tekst, BackgroundColor = kleur };
            knop.Clicked += async (s, e) => await actie();
            return knop;
        }
    }
}
