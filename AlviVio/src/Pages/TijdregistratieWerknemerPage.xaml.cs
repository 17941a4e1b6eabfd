/*
 * Shows an employee's time registrations for one month on a calendar and lists the registrations
 * of the chosen day, building the whole layout in code. GetRegistratie is the central step: it
 * loads the month around _dateChosen, replaces Registraties and the BindingContext, refills the
 * list through ToonRegistraties and marks the dates that have registrations. Month arrows, day
 * taps, pull-to-refresh and a save message from the form all lead to that reload. Tapping a listed
 * item or the add button opens TijdregistratieFormulier modally. _dateChosen is the state every
 * path shares, so it must be set before GetRegistratie or ToonRegistraties runs.
 */
using AlviVio.Mobile.Web;
using AlviVio.Pages.DetailPages;
using AlviVio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlviVio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TijdregistratieWerknemerPage : ContentPage
    {
        private Button AddButton;
        private ListView RegistratieListView;

        /// <summary>
        /// Stacks the calendar, the add button and the grouped list from top to bottom. The
        /// calendar's SelectedDate, SpecialDates and DateCommand bindings resolve against the
        /// BindingContext that GetRegistratie sets, while the list's refresh state binds to this
        /// page's Loading.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");

            StackLayout layout = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 0)
            };

            XamForms.Controls.Calendar calendar = new XamForms.Controls.Calendar();
            calendar.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");
            calendar.SetValue(XamForms.Controls.Calendar.SelectedBorderWidthProperty, 2);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.SelectedBorderColorProperty, "LinkColor");
            calendar.SetDynamicResource(XamForms.Controls.Calendar.SelectedTextColorProperty, "LinkColor");
            calendar.SetValue(XamForms.Controls.Calendar.ShowNumberOfWeekProperty, true);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.DatesBackgroundColorProperty, "ListviewBackgroundColor");
            calendar.SetValue(XamForms.Controls.Calendar.StartDayProperty, DayOfWeek.Monday);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.NumberOfWeekTextColorProperty, "LabelColor");
            calendar.SetValue(XamForms.Controls.Calendar.NumberOfWeekFontAttributesProperty, FontAttributes.Italic);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.WeekdaysTextColorProperty, "LabelColor");
            calendar.SetValue(XamForms.Controls.Calendar.WeekdaysFontSizeProperty, 12d);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.TitleLabelTextColorProperty, "LabelColor");
            calendar.SetDynamicResource(XamForms.Controls.Calendar.TitleLeftArrowTextColorProperty, "FontAwesomeButtonColor");
            calendar.SetValue(XamForms.Controls.Calendar.TitleLeftArrowTextProperty, "\uF137");
            calendar.SetValue(XamForms.Controls.Calendar.TitleLeftArrowFontFamilyProperty, "FAS");
            calendar.SetValue(XamForms.Controls.Calendar.TitleLeftArrowFontSizeProperty, 30d);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.TitleRightArrowTextColorProperty, "FontAwesomeButtonColor");
            calendar.SetValue(XamForms.Controls.Calendar.TitleRightArrowTextProperty, "\uF138");
            calendar.SetValue(XamForms.Controls.Calendar.TitleRightArrowFontFamilyProperty, "FAS");
            calendar.SetValue(XamForms.Controls.Calendar.TitleRightArrowFontSizeProperty, 30d);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.DatesTextColorProperty, "LabelColor");
            calendar.SetDynamicResource(XamForms.Controls.Calendar.DatesTextColorOutsideMonthProperty, "GegevensHeaderColor");
            calendar.SetDynamicResource(XamForms.Controls.Calendar.DatesBackgroundColorOutsideMonthProperty, "ListviewBackgroundColor");
            calendar.RightArrowClicked += NextMonth;
            calendar.LeftArrowClicked += PreviousMonth;
            calendar.SetValue(XamForms.Controls.Calendar.DatesFontAttributesProperty, FontAttributes.Bold);
            calendar.SetDynamicResource(XamForms.Controls.Calendar.BorderColorProperty, "Primary");
            calendar.SetValue(XamForms.Controls.Calendar.OuterBorderWidthProperty, 0);
            calendar.SetValue(XamForms.Controls.Calendar.BorderWidthProperty, 0);
            calendar.SetBinding(XamForms.Controls.Calendar.SelectedDateProperty, new Binding("Date"));
            calendar.SetBinding(XamForms.Controls.Calendar.SpecialDatesProperty, new Binding("RegistratieDates"));
            calendar.SetBinding(XamForms.Controls.Calendar.DateCommandProperty, new Binding("DateChosen"));
            calendar.DateClicked += DatumClicked;
            calendar.SetValue(XamForms.Controls.Calendar.ShowInBetweenMonthLabelsProperty, false);
            layout.Children.Add(calendar);

            AddButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(3),
                Text = "Registratie toevoegen",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            AddButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");
            AddButton.SetDynamicResource(Button.TextColorProperty, "Primary");
            AddButton.Pressed += OnNieuweRegistratieToevoegen;
            layout.Children.Add(AddButton);

            RegistratieListView = new ListView
            {
                Margin = new Thickness(0),
                HeightRequest = 450,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                IsPullToRefreshEnabled = true,
                VerticalOptions = LayoutOptions.Fill
            };
            RegistratieListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "ListviewBackgroundColor");
            RegistratieListView.SetDynamicResource(ListView.SeparatorColorProperty, "Primary");
            RegistratieListView.ItemSelected += OnOpenRegistratie;
            RegistratieListView.Refreshing += (s, e) => GetRegistratie();
            RegistratieListView.SetBinding(ListView.IsRefreshingProperty, new Binding(nameof(Loading), source: this));

            DataTemplate groupHeaderTemplate = CreateGroupHeaderTemplate();
            RegistratieListView.GroupHeaderTemplate = groupHeaderTemplate;

            DataTemplate itemTemplate = TijdregistratieWerkgeverPage.RegistratieDataTemplate;
            RegistratieListView.ItemTemplate = itemTemplate;

            layout.Children.Add(RegistratieListView);

            Content = layout;
        }
        /// <summary>
        /// Keeps only the held registrations that fall in the month and year of the calendar's new
        /// month and marks their dates. It then moves _dateChosen into that month and reloads, and
        /// the reload replaces these marks with the loaded month's dates.
        /// </summary>
        async void NextMonth(System.Object s, XamForms.Controls.DateTimeEventArgs e)
        {
            int maand = e.DateTime.Month;
            List<DateTime> list = new List<DateTime>();
            foreach (TijdregistratieModel tijdregistratie in Registraties)
            {
                if (tijdregistratie.roosterdatum.Month == maand && tijdregistratie.roosterdatum.Year == e.DateTime.Year)
                {
                    list.Add(tijdregistratie.roosterdatum);
                }
            }
            RegistratieDates = list;
            DateChosen = e.DateTime;
            GetRegistratie();
        }
        /// <summary>
        /// Same steps as NextMonth, for the backward arrow.
        /// </summary>
        async void PreviousMonth(System.Object s, XamForms.Controls.DateTimeEventArgs e)
        {
            int maand = e.DateTime.Month;
            List<DateTime> list = new List<DateTime>();
            foreach (TijdregistratieModel tijdregistratie in Registraties)
            {
                if (tijdregistratie.roosterdatum.Month == maand && tijdregistratie.roosterdatum.Year == e.DateTime.Year)
                {
                    list.Add(tijdregistratie.roosterdatum);
                }
            }
            RegistratieDates = list;
            DateChosen = e.DateTime;
            GetRegistratie();
        }
        List<DateTime> _iPreLoadDates = new List<DateTime>();
        public List<DateTime> IPreLoadDates
        {
            get { return _iPreLoadDates; }
            set
            {
                _iPreLoadDates = value;
            }
        }
        async void DatumClicked(System.Object s, XamForms.Controls.DateTimeEventArgs e)
        {
            
            DateChosen = e.DateTime;
            ToonRegistraties();
            // This is an exact match that includes the time of day. On a hit, setting SelectedItem
            // raises ItemSelected, so OnOpenRegistratie opens that registration; otherwise the
            // month around the clicked date is reloaded.
            int indexofregistratie = Registraties.FindIndex(c => c.roosterdatum == e.DateTime);

            if (indexofregistratie != -1)
            {
                RegistratieListView.SelectedItem = Registraties[indexofregistratie];
            }
            else 
            {
                GetRegistratie();
            }
           
        }
        List<DateTime> _registratieDates = new List<DateTime>();
        public List<DateTime> RegistratieDates
        {
            get { return _registratieDates; }
            set
            {
                _registratieDates = value;
                OnPropertyChanged();
            }
        }
        DateTime _dateChosen = DateTime.Today;
        public DateTime DateChosen 
        {
            set 
            {
                _dateChosen = value;
            }
            get 
            {
                return _dateChosen;
            }
        }
        public TijdregistratieWerknemerPage()
        {
            InitializeComponent();
            // Reloads whenever a TijdregistratieFormulier reports a save, so the calendar and the
            // list show the stored change.
            MessagingCenter.Subscribe<TijdregistratieFormulier>(this, "Opgeslagen", f => GetRegistratie());
            GetRegistratie();
        }
        List<TijdregistratieModel> Registraties = new List<TijdregistratieModel>();
        bool _loading = false;
        public bool Loading 
        {
            get { return _loading;  }
            set 
            {
                _loading = value;
                OnPropertyChanged();
            }
        }
        async void GetRegistratie() 
        {
            // Covers the first through the last day of the chosen month. A chosen day 17 in a
            // 30-day month gives day 1 to day 30, because AddMonths(1).AddDays(-1) steps to the
            // first of the next month and back one day.
            DateTime eerste = new DateTime(_dateChosen.Year, _dateChosen.Month, 1);
            SyncWerkgeverModel maand = await App.CurrentUser.GetSynchronisatieModel(eerste, eerste.AddMonths(1).AddDays(-1));
            // A null model yields an empty list, so later FindAll and FindIndex calls always have
            // a list. The view model then receives null in place of the employment lists.
            Registraties = maand?.AlleRegistraties() ?? new List<TijdregistratieModel>();
            BindingContext = new AlviVioCalendarViewModel(_dateChosen, Registraties, maand?.Werknemers.SelectMany(wn => wn.Dienstverbanden).ToList(), App.CurrentUser.Usertype);
            ToonRegistraties();
            RegistratieListView.SelectedItem = null;
            List<DateTime> list = new List<DateTime>();
            foreach (TijdregistratieModel tijdregistratie in Registraties)
            {
                list.Add(tijdregistratie.roosterdatum);
            }
            RegistratieDates = list;
            // Ends the pull-to-refresh indicator through the IsRefreshing binding.
            Loading = false;
            
        }
        void OnOpenRegistratie(Object s, EventArgs e)
        {

            TijdregistratieModel registratie = (TijdregistratieModel)RegistratieListView.SelectedItem;
            if (registratie != null)
            {
                 Navigation.PushModalAsync(new TijdregistratieFormulier(registratie, new List<double>(), calendarId:registratie.calendarId));
                 // Clearing the selection raises ItemSelected again with null, which the check
                 // above ignores. It also lets the same item be tapped again.
                 RegistratieListView.SelectedItem = null;
            }
            
        }
        void OnNieuweRegistratieToevoegen(object s, EventArgs e)
        {
            if (_dateChosen != null) 
            {
                // Opens an empty form preset to the chosen day, with no calendar id.
                Navigation.PushModalAsync(new TijdregistratieFormulier(calendarId: "", dateHelper:_dateChosen));
            }
            else
            {
                Navigation.PushModalAsync(new TijdregistratieFormulier());
            }
            
        }
        /// <summary>
        /// The chosen date's registrations, as one group under the date.
        /// </summary>
        void ToonRegistraties()
        {
            // The header shows the full weekday, the day without a leading zero, the full month
            // name and the four-digit year, using the current culture's names.
            RegistratiesViewModel groep = new RegistratiesViewModel { Header = _dateChosen.ToString("dddd d MMMM yyyy") };
            // Compares dates only, so registrations at any time of that day are included.
            groep.AddRange(Registraties.FindAll(c => c.roosterdatum.Date == _dateChosen.Date));
            RegistratieListView.ItemsSource = new List<RegistratiesViewModel> { groep };
        }
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Padding = new Thickness(25, 8, 0, 5),
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold
                };
                // Binds to each group's Header, which ToonRegistraties sets.
                headerLabel.SetBinding(Label.TextProperty, "Header");
                headerLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary");
                headerLabel.SetDynamicResource(Label.TextColorProperty, "TitleColor");

                return new ViewCell { View = headerLabel };
            });
        }
    }
}
