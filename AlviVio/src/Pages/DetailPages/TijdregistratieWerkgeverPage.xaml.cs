/*
 * Shows an employer's month calendar with a filter switch, a search entry and a list of time
 * registrations grouped per employee. The constructor builds the UI in code, binds it to the
 * `calendar` view model and calls `LaadMaand`. `LaadMaand` fetches the month into the static
 * `RegistratieDataManager.Maand`, rebuilds `calendar` and calls `OnDatumSelected` to fill the
 * list. The month arrows move to the first of the next or previous month and reload. The switch
 * and the search entry rebuild the list with their filter. Tapping a row opens a modal form, and
 * its "Opgeslagen" message reloads the month.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using AlviVio.Mobile.Web;
using AlviVio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;
using Button = Xamarin.Forms.Button;
using TextAlignment = Xamarin.Forms.TextAlignment;
using TextAlignmentConverter = Xamarin.Forms.TextAlignmentConverter;

namespace AlviVio.Pages.DetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TijdregistratieWerkgeverPage : ContentPage
    {
        #region PRIVATE PROPERTIES

        /// <summary>
        /// Read and reset to false in Entry_Focused.
        /// </summary>
        private bool _tekstChangedFlag;
        private Entry _lastEditedEntry;
        private (Entry, string)? _lastEditedOldEntryBinding;
        private Action _doubleTapResult;

        private static readonly Regex _numericRegEx = new Regex(@"^[0-9+\.]+$");
        private static readonly Regex _cijferRegEx = new Regex(@"^[0-9+\.]+$");
        private static readonly Regex _cijferPreferredRegEx = new Regex("^[1-9]+(([0]?(\\.|,)(50|49|48|47|46|45|44|43|42|41|40|25|24|23|22|21|20)|(50|25))?)$");
        private static readonly StepInput stepInput;
        /// <summary>
        /// Starts as today with empty lists so bindings have a source before the first load.
        /// LaadMaand replaces both this instance and BindingContext, so code holding the old
        /// instance sees stale data.
        /// </summary>
        private AlviVioCalendarViewModel calendar = new AlviVioCalendarViewModel(DateTime.Today, new List<TijdregistratieModel>(), new List<DienstverbandModel>(), UserType.Werkgever) { DateCommand = new DateTimeEventArgs(DateTime.Today) };

        /// <summary>
        /// Months are counted as Year*12+Month, so December of year Y (Y*12+12) and January of Y+1
        /// (Y*12+13) are consecutive. When the shown month equals today's month the indices are
        /// equal and the check passes. One step later the shown index is larger and the arrow is
        /// blocked, so the calendar goes at most one month past today.
        /// </summary>
        private bool CanClickRightArrow => (calendar.DateCommand.Date.Year * 12 + calendar.DateCommand.Date.Month).CompareTo(DateTime.Today.Year * 12 + DateTime.Today.Month) <= 0;
        #endregion

        #region CONTROLS

        private Label dateLabel;
        private SwitchCell aantalRegistratiesFilterSwitch;
        private Entry zoekWerknemerEntry;
        private ListView RegistratieListView;

        #endregion

        #region STATIC CONSTRUCTOR

        /// <summary>
        /// One StepInput is shared by every instance of this page; each constructor overwrites its
        /// delegates, so the page built last receives the callbacks.
        /// </summary>
        static TijdregistratieWerkgeverPage()
        {
            stepInput = new StepInput();
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates the controls used below. It sets
        /// HeightRequest to 450, so the per-item height loop that follows does not run here.
        /// </summary>
        public TijdregistratieWerkgeverPage()
        {
            this.InitializeComponent();
            BindingContext = calendar;

            //dynamic list view heigth
            if (RegistratieListView.HeightRequest == -1)
                for (int index = 0; index < ((IEnumerable<object>)RegistratieListView.ItemsSource).Count(); ++index)
                    this.RegistratieListView.HeightRequest += 45;
            stepInput.OnDecreaseStepped = new StepInput.OnSteppedDelegate(this.OnDecreaseStepped);
            stepInput.OnIncreaseStepped = new StepInput.OnSteppedDelegate(this.OnIncreaseStepped);
            // Saving a form publishes "Opgeslagen", which reloads the month so new or changed
            // registrations show up.
            MessagingCenter.Subscribe<TijdregistratieFormulier>(this, "Opgeslagen", formulier => LaadMaand());
            // LaadMaand is async void, so the constructor returns before the month's data has
            // arrived.
            LaadMaand();
        }

        #region LAYOUT

        /// <summary>
        /// Builds the whole page in code and assigns the four control fields that the handlers rely
        /// on. The calendar binds SelectedDate, SpecialDates and DateCommand to the view model's
        /// Date, RegistratieDates and DateChosen. Its arrows go to the month handlers and date taps
        /// go to OnDatumSelected. Colours come from dynamic resources, so theme changes apply
        /// without rebuilding.
        /// </summary>
        private void InitializeComponent()
        {
            var registratieKalender = new XamForms.Controls.Calendar
            {
                MinimumHeightRequest = 200
            };
            registratieKalender.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.SelectedBorderWidthProperty, 2);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.SelectedBorderColorProperty, "LinkColor");
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.SelectedTextColorProperty, "LinkColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.ShowNumberOfWeekProperty, true);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.DatesBackgroundColorProperty, "ListviewBackgroundColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.StartDayProperty, DayOfWeek.Monday);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.NumberOfWeekTextColorProperty, "LighterLabelColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.NumberOfWeekFontAttributesProperty, FontAttributes.Italic);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.WeekdaysTextColorProperty, "LighterLabelColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.WeekdaysFontSizeProperty, 12d);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.TitleLabelTextColorProperty, "LabelColor");
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.TitleLeftArrowTextColorProperty, "FontAwesomeButtonColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleLeftArrowTextProperty, "\uF137");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleLeftArrowFontFamilyProperty, "FAS");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleLeftArrowFontSizeProperty, 30d);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.TitleRightArrowTextColorProperty, "FontAwesomeButtonColor");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleRightArrowTextProperty, "\uF138");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleRightArrowFontFamilyProperty, "FAS");
            registratieKalender.SetValue(XamForms.Controls.Calendar.TitleRightArrowFontSizeProperty, 30d);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.DatesTextColorProperty, "LabelColor");
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.DatesTextColorOutsideMonthProperty, "GegevensHeaderColor");
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.DatesBackgroundColorOutsideMonthProperty, "ListviewBackgroundColor");
            registratieKalender.RightArrowClicked += OnNextMonthPressed;
            registratieKalender.LeftArrowClicked += OnPreviousMonthPressed;
            registratieKalender.SetValue(XamForms.Controls.Calendar.DatesFontAttributesProperty, FontAttributes.Bold);
            registratieKalender.SetDynamicResource(XamForms.Controls.Calendar.BorderColorProperty, "Primary");
            registratieKalender.SetValue(XamForms.Controls.Calendar.OuterBorderWidthProperty, 0);
            registratieKalender.SetValue(XamForms.Controls.Calendar.BorderWidthProperty, 0);
            registratieKalender.SetBinding(XamForms.Controls.Calendar.SelectedDateProperty, "Date");
            registratieKalender.SetBinding(XamForms.Controls.Calendar.SpecialDatesProperty, "RegistratieDates");
            registratieKalender.SetBinding(XamForms.Controls.Calendar.DateCommandProperty, "DateChosen");
            registratieKalender.DateClicked += OnDatumSelected;
            registratieKalender.SetValue(XamForms.Controls.Calendar.ShowInBetweenMonthLabelsProperty, false);

            var kalenderLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                Children = { registratieKalender }
            };

            dateLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            dateLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");

            aantalRegistratiesFilterSwitch = new SwitchCell
            {
                Text = "Alleen werknemers met registraties",
                On = true
            };
            aantalRegistratiesFilterSwitch.SetDynamicResource(SwitchCell.OnColorProperty, "SwitchIsOnColor");
            aantalRegistratiesFilterSwitch.OnChanged += OnRegistratieCounterFilterChanged;

            zoekWerknemerEntry = new Entry
            {
                Placeholder = "Zoek een werknemer",
                PlaceholderColor = Device.RuntimePlatform == Device.Android ? Color.LightGray : default(Color),
                TextColor = Device.RuntimePlatform == Device.Android ? Color.SlateGray : default(Color)
            };
            zoekWerknemerEntry.TextChanged += ZoekWerknemer;

            RegistratieListView = new ListView
            {
                Margin = new Thickness(0),
                HeightRequest = 450,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                VerticalOptions = LayoutOptions.Fill,
                GroupHeaderTemplate = CreateGroupHeaderTemplate(),
                ItemTemplate = RegistratieDataTemplate
            };
            RegistratieListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");
            RegistratieListView.SetDynamicResource(ListView.SeparatorColorProperty, "Primary");
            RegistratieListView.ItemSelected += OnRegistratieSelected;

            var registratieTabel = new TableView
            {
                Intent = TableIntent.Settings,
                HasUnevenRows = true,
                Root = new TableRoot
                {
                    new TableSection
                    {
                        aantalRegistratiesFilterSwitch,
                        new ViewCell { View = zoekWerknemerEntry },
                        new ViewCell { View = RegistratieListView }
                    }
                }
            };

            var paginaLayout = new StackLayout
            {
                Children = { kalenderLayout, dateLabel, registratieTabel }
            };
            paginaLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");

            Content = paginaLayout;
        }

        #endregion

        #region EVENTS

        #region CALENDAR EVENTS

        /// <summary>
        /// Without the guard the user could page into months beyond the next one.
        /// </summary>
        private void OnNextMonthPressed(object sender, DateTimeEventArgs e)
        {
            if (!this.CanClickRightArrow)
                return;

            // Moves to the first day of the following month.
            calendar.DateCommand = new DateTimeEventArgs(new DateTime(calendar.DateCommand.Date.Year, calendar.DateCommand.Date.Month, 1).AddMonths(1));
            // Day is always 1 here, and the month name follows the current culture.
            dateLabel.Text = calendar.DateCommand.Date.Day + " " + calendar.DateCommand.Date.ToString("MMMM") + " " + calendar.DateCommand.Date.Year;
            // Reloads the data for the new month.
            LaadMaand();
        }

        /// <summary>
        /// Has no limit, unlike the forward arrow.
        /// </summary>
        private void OnPreviousMonthPressed(object sender, DateTimeEventArgs e)
        {
            // Moves to the first day of the previous month.
            calendar.DateCommand = new DateTimeEventArgs(new DateTime(calendar.DateCommand.Date.Year, calendar.DateCommand.Date.Month, 1).AddMonths(-1));
            dateLabel.Text = calendar.DateCommand.Date.Day + " " + calendar.DateCommand.Date.ToString("MMMM") + " " + calendar.DateCommand.Date.Year;
            LaadMaand();
        }

        /// <summary>
        /// Runs for calendar taps and at the end of every LaadMaand.
        /// </summary>
        private void OnDatumSelected(object sender, DateTimeEventArgs e)
        {
            // A null argument stops here, leaving the list and label untouched.
            if (!this.IsDatumSelected(e))
                return;

            // Grouped by employee for the chosen day, using the switch and search text.
            RegistratieListView.ItemsSource = GetListViewRegistraties(e.Date);
            // Resetting to -1 lets the loop below size the list from the group count.
            RegistratieListView.HeightRequest = -1;
            RegistratieListView.ItemTemplate = RegistratieDataTemplate;

            // Counts groups (employees), not rows: with 3 groups the height becomes -1 + 3*48 =
            // 143.
            if (RegistratieListView.HeightRequest == -1)
                for (int index = 0; index < ((IEnumerable<object>)RegistratieListView.ItemsSource).Count(); ++index)
                    RegistratieListView.HeightRequest += 48;

            // Replaces the full DateTime text that IsDatumSelected wrote with "day month year".
            dateLabel.Text = e.Date.Day + " " + e.Date.ToString("MMMM") + " " + e.Date.Year;
        }

        /// <summary>
        /// On success it stores the date as DateCommand, which LaadMaand and the month arrows later
        /// read back.
        /// </summary>
        private bool IsDatumSelected(DateTimeEventArgs dateTime)
        {
            if (dateTime == null)
            {
                // Informs the user and returns false, so nothing is changed.
                UserDialogs.Instance.Toast("Maak een keuze");
                return false;
            }

            calendar.DateCommand = dateTime;
            dateLabel.Text = dateTime.Date.ToString();
            return true;
        }

        #endregion

        #region ENTRY EVENTS

        /// <summary>
        /// Runs on every keystroke and reloads the registrations through a new manager each time.
        /// The switch picks RegistratieFilter.Normal when on and Alles when off. The new search
        /// text narrows the employees.
        /// </summary>
        public void ZoekWerknemer(object sender, TextChangedEventArgs e)
        {
            var manager = new RegistratieDataManager();

            var registraties = manager.GetRegistraties(App.CurrentUser.ID);

            bool withRegistraties = aantalRegistratiesFilterSwitch.On;

            var localizedRegistraties = RegistratieDataManager.GetLocalizedRegistraties(registraties);

            // The selected date without its time part; with no selected date, DateTime.MinValue is used. When the
            // switch is on, RegistratieFilter.Normal is used, otherwise RegistratieFilter.Alles.
            // The result is ordered by ascending key.
            Dictionary<int, List<TijdregistratieModel>>  list =  manager.GetRegistratiesAndPrivates(localizedRegistraties, 
                    withRegistraties ? RegistratieFilter.Normal : RegistratieFilter.Alles, 
                    App.CurrentUser.Me, 
                    calendar.SelectedDate?.Date ?? DateTime.MinValue, 
                     e.NewTextValue)
                .OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
            // Replaces the list contents; HeightRequest is left as it was.
            RegistratieListView.ItemsSource = Groepen(list);
        }

        #endregion

        #region ENTRY FOCUS / UNFOCUS EVENTS

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            if (!this._tekstChangedFlag)
                return;

            this._tekstChangedFlag = false;
            
        }

        #endregion

        #region SWITCHES EVENTS

        /// <summary>
        /// Same pipeline as ZoekWerknemer, but the switch state is read from the sender and the
        /// search text comes from the entry.
        /// </summary>
        private void OnRegistratieCounterFilterChanged(object sender, ToggledEventArgs toggledEventArgs)
        {
            var manager = new RegistratieDataManager();

            var registraties = manager.GetRegistraties(App.CurrentUser.ID);

            bool withRegistraties = ((SwitchCell)sender).On;

            var localizedRegistraties = RegistratieDataManager.GetLocalizedRegistraties(registraties);

            Dictionary<int, List<TijdregistratieModel>>  list = manager.GetRegistratiesAndPrivates(localizedRegistraties, 
                    withRegistraties ? RegistratieFilter.Normal : RegistratieFilter.Alles, 
                    App.CurrentUser.Me, 
                    calendar.SelectedDate?.Date ?? DateTime.MinValue, 
                     zoekWerknemerEntry.Text)
                .OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
            // Replaces the list contents; HeightRequest is left as it was.
            RegistratieListView.ItemsSource = Groepen(list);
        }

        #endregion

        #region STEPPER EVENTS

        private void OnIncreaseStepped(StepInput stepInput)
        {
        }

        private void OnDecreaseStepped(StepInput stepInput)
        {
        }

        #endregion

        /// <summary>
        /// Group headers and null selections fail the type test and open nothing.
        /// </summary>
        private void OnRegistratieSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is TijdregistratieModel registratie)
                Navigation.PushModalAsync(new TijdregistratieFormulier(registratie, new List<double>(), calendarId: registratie.calendarId));
            // Clearing the selection lets the same row be tapped again. That clearing raises
            // ItemSelected again with null, which the type test ignores.
            RegistratieListView.SelectedItem = null;
        }

        #endregion

        /// <summary>
        /// Each header shows the group's Header text, which Groepen sets to the employee's label.
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(25, 8, 0, 5),
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");
                headerLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
                headerLayout.Children.Add(headerLabel);

                return new ViewCell { View = headerLayout };
            });
        }

        /// <summary>
        /// Static, so all page instances share it; LoadDataTemplate still builds a new cell for
        /// each item.
        /// </summary>
        internal static readonly DataTemplate RegistratieDataTemplate = new DataTemplate(new ListviewItemTemplate().LoadDataTemplate);

        /// <summary>
        /// Builds its query like the switch and search handlers, but does not sort the dictionary
        /// by key.
        /// </summary>
        private List<RegistratiesViewModel> GetListViewRegistraties(DateTime datum)
        {
            var manager = new RegistratieDataManager();
            return Groepen(manager.GetRegistratiesAndPrivates(RegistratieDataManager.GetLocalizedRegistraties(manager.GetRegistraties(App.CurrentUser.ID)), aantalRegistratiesFilterSwitch.On ? RegistratieFilter.Normal : RegistratieFilter.Alles, App.CurrentUser.Me, datum, zoekWerknemerEntry.Text));
        }

        /// <summary>
        /// One group per employee, headed by its label.
        /// </summary>
        private static List<RegistratiesViewModel> Groepen(Dictionary<int, List<TijdregistratieModel>> lijst)
        {
            // Groups follow the dictionary's own order, so callers sort first when order matters.
            var groepen = new List<RegistratiesViewModel>();
            foreach (var werknemer in lijst)
            {
                // Every key needs a matching fkWerknemerID in Maand.Werknemers; otherwise Find
                // returns null and reading Label throws.
                var groep = new RegistratiesViewModel { ID = werknemer.Key, Header = RegistratieDataManager.Maand.Werknemers.Find(wn => wn.fkWerknemerID == werknemer.Key).Label };
                groep.AddRange(werknemer.Value);
                groepen.Add(groep);
            }
            return groepen;
        }

        /// <summary>
        /// Loads the registrations of the month of calendar.DateCommand (OneCall), marks their dates and shows that date's.
        /// </summary>
        private async void LaadMaand()
        {
            // The first of the shown month. The end bound is the first of the next month minus one
            // day, so a 29-day month ends on day 29.
            DateTime maand = new DateTime(calendar.DateCommand.Date.Year, calendar.DateCommand.Date.Month, 1);
            // The await lets the UI run meanwhile; a null result is replaced by an empty list on
            // the next line.
            RegistratieDataManager.Maand = await App.CurrentUser.GetSynchronisatieModel(maand, maand.AddMonths(1).AddDays(-1));
            // DateCommand is carried over so the selected day survives the reload, while the
            // marked dates come from the new data.
            BindingContext = calendar = new AlviVioCalendarViewModel(calendar.DateCommand.Date, RegistratieDataManager.Maand?.AlleRegistraties() ?? new List<TijdregistratieModel>(), new List<DienstverbandModel>(), UserType.Werkgever) { DateCommand = calendar.DateCommand };
            // Fills the list for the carried-over day.
            OnDatumSelected(this, calendar.DateCommand);
        }

        /// <summary>
        /// Holds two callbacks that each receive the StepInput instance they belong to.
        /// </summary>
        private sealed class StepInput
        {
            public delegate void OnSteppedDelegate(StepInput stepInput);
            public OnSteppedDelegate OnIncreaseStepped, OnDecreaseStepped;
        }

		private sealed class ListviewItemTemplate
		{
			/// <summary>
			/// Builds one row: a status icon, a title with detail text and a status label. Triggers
			/// bound to the item's IconType and StatusStringWeergave pick the icon, colours and
			/// visibility.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var iconLabel = new Label
				{
					Text = "\uF017",
					Padding = new Thickness(0, 5, 5, 5),
					FontFamily = "FAR",
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = 26
				};
				iconLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");
				// IconType chooses which glyph the icon shows.
				iconLabel.Triggers.Add(MaakDataTrigger("IconType", "Tijdregistratie", Label.TextProperty, "\uF017"));
				iconLabel.Triggers.Add(MaakDataTrigger("IconType", "Werkschema", Label.TextProperty, "\uE1D1"));
				iconLabel.Triggers.Add(MaakDataTrigger("IconType", "Dienstverband", Label.TextProperty, "\uF2BB"));
				// Each status string maps to its own colour resource; "Verwijdert" and "Afgevoerd"
				// share one.
				iconLabel.Triggers.Add(MaakKleurTrigger("Gegenereerd", "WerkschemaColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Ingevoerd", "IngevoerdColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Goedgekeurd", "GoedgekeurdColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Afgekeurd", "AfgekeurdColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("AfgekeurdAdmin", "AfgekeurdAdminColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Gewijzigd", "GewijzigdColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Verwerkt", "VerwerktColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Verwijdert", "VerwijdertColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("Afgevoerd", "VerwijdertColor"));
				iconLabel.Triggers.Add(MaakKleurTrigger("GewijzigdWerkgever", "GewijzigdWerkgeverColor"));
				// With an empty status string the icon is hidden.
				iconLabel.Triggers.Add(MaakDataTrigger("StatusStringWeergave", "", VisualElement.IsVisibleProperty, false));

				var titelLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = 16
				};
				titelLabel.SetBinding(Label.TextProperty, "ListviewTitleString");
				titelLabel.SetDynamicResource(Label.TextColorProperty, "LabelColor");

				var detailLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Start
				};
				detailLabel.SetBinding(Label.TextProperty, "ListviewDetailString");
				detailLabel.SetDynamicResource(Label.TextColorProperty, "LighterLabelColor");

				var tekstStackLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children = { titelLabel, detailLabel }
				};

				var statusLabel = new Label
				{
					TextColor = Color.FromRgb(255, 128, 0),
					HorizontalTextAlignment = TextAlignment.End,
					FontAttributes = FontAttributes.Italic,
					VerticalTextAlignment = TextAlignment.Center
				};
				statusLabel.SetBinding(Label.TextProperty, "StatusStringWeergave");
				statusLabel.Triggers.Add(MaakKleurTrigger("Gegenereerd", "WerkschemaColor"));
				statusLabel.Triggers.Add(MaakKleurTrigger("Ingevoerd", "IngevoerdColor"));
				statusLabel.Triggers.Add(MaakKleurTrigger("Goedgekeurd", "GoedgekeurdColor"));
				statusLabel.Triggers.Add(MaakKleurTrigger("Afgekeurd", "AfgekeurdColor"));

				var afgekeurdAdminTrigger = MaakKleurTrigger("Afgekeurd", "AfgekeurdAdminColor");
				afgekeurdAdminTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Afgekeurd" });
				statusLabel.Triggers.Add(afgekeurdAdminTrigger);

				statusLabel.Triggers.Add(MaakKleurTrigger("Gewijzigd", "GewijzigdColor"));

				// Shows "Gewijzigd" with its own colour instead of the raw status text.
				var gewijzigdWerkgeverTrigger = MaakKleurTrigger("GewijzigdWerkgever", "GewijzigdWerkgeverColor");
				gewijzigdWerkgeverTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Gewijzigd" });
				statusLabel.Triggers.Add(gewijzigdWerkgeverTrigger);

				statusLabel.Triggers.Add(MaakKleurTrigger("Verwerkt", "VerwerktColor"));
				statusLabel.Triggers.Add(MaakKleurTrigger("Verwijdert", "VerwijdertColor"));
				statusLabel.Triggers.Add(MaakKleurTrigger("Afgevoerd", "VerwijdertColor"));
				// An empty status hides the label, as it does the icon.
				statusLabel.Triggers.Add(MaakDataTrigger("StatusStringWeergave", "", VisualElement.IsVisibleProperty, false));

				var rijStackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Fill,
					Padding = new Thickness(10, 3),
					Children = { iconLabel, tekstStackLayout, statusLabel }
				};

				var celStackLayout = new StackLayout
				{
					Children = { rijStackLayout }
				};
				celStackLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");

				return new ViewCell { View = celStackLayout };
			}

			/// <summary>
			/// While the bound value equals waarde the setter applies, and it is undone once the
			/// value differs.
			/// </summary>
			static DataTrigger MaakDataTrigger(string pad, string waarde, BindableProperty eigenschap, object setterWaarde)
			{
				var trigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding(pad),
					Value = waarde
				};
				trigger.Setters.Add(new Setter { Property = eigenschap, Value = setterWaarde });
				return trigger;
			}

			/// <summary>
			/// Passes a DynamicResource as the setter value so the colour is looked up from the
			/// named resource key.
			/// </summary>
			static DataTrigger MaakKleurTrigger(string status, string kleurResource)
			{
				return MaakDataTrigger("StatusStringWeergave", status, Label.TextColorProperty, new Xamarin.Forms.Internals.DynamicResource(kleurResource));
			}
		}
    }
}
