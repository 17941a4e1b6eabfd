// Stand-in for the calendar control XamForms.Controls.Calendar (not served by any registry): only
// the members the app uses. Its content is plain Xamarin.Forms views, so the phone's text screen
// shows and operates it: "<", the month title, ">", then one button per day of the shown month
// ("12*" = special date, "[12]" = selected). The look-only properties are kept but not drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamForms.Controls
{
    /// <summary>
    /// Draws a month view as plain Forms views: Bouw replaces Content with a header row (arrow
    /// buttons around the month title) and a grid of one button per day, offset so day 1 sits in
    /// the column of its weekday counted from StartDay (a month starting on Wednesday with StartDay
    /// Sunday gives offset 3, so day 1 lands at column 3, row 0). A change to SelectedDate,
    /// SpecialDates or StartDay rebuilds the view, and a new SelectedDate also moves the shown
    /// month to that date's month. An arrow moves the month, rebuilds, then raises its event with
    /// the first of the new month. A day button sets SelectedDate, runs DateCommand if it can
    /// execute, then raises DateClicked. Every other bindable property only stores its value.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        public DateTimeEventArgs(DateTime dateTime) { DateTime = dateTime; }
        public DateTime DateTime { get; set; }
        public DateTime Date => DateTime;
    }

    public class SpecialDate
    {
        public SpecialDate(DateTime date) { Date = date; }
        public DateTime Date { get; set; }
        public Color TextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public bool Selectable { get; set; }
    }

    public class Calendar : ContentView
    {
        static BindableProperty P<T>(string naam, T standaard = default, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(naam, typeof(T), typeof(Calendar), standaard, mode, propertyChanged: (b, o, n) => ((Calendar)b).Opnieuw(naam));

        public static readonly BindableProperty SelectedDateProperty = P<DateTime?>(nameof(SelectedDate), null, BindingMode.TwoWay);
        public static readonly BindableProperty SpecialDatesProperty = P<IEnumerable<SpecialDate>>(nameof(SpecialDates));
        public static readonly BindableProperty DateCommandProperty = P<ICommand>(nameof(DateCommand));
        public static readonly BindableProperty StartDayProperty = P("StartDay", DayOfWeek.Sunday);
        public static readonly BindableProperty SelectedBorderWidthProperty = P("SelectedBorderWidth", 0);
        public static readonly BindableProperty SelectedBorderColorProperty = P("SelectedBorderColor", Color.Default);
        public static readonly BindableProperty SelectedTextColorProperty = P("SelectedTextColor", Color.Default);
        public static readonly BindableProperty ShowNumberOfWeekProperty = P("ShowNumberOfWeek", false);
        public static readonly BindableProperty DatesBackgroundColorProperty = P("DatesBackgroundColor", Color.Default);
        public static readonly BindableProperty NumberOfWeekTextColorProperty = P("NumberOfWeekTextColor", Color.Default);
        public static readonly BindableProperty NumberOfWeekFontAttributesProperty = P("NumberOfWeekFontAttributes", FontAttributes.None);
        public static readonly BindableProperty WeekdaysTextColorProperty = P("WeekdaysTextColor", Color.Default);
        public static readonly BindableProperty WeekdaysFontSizeProperty = P("WeekdaysFontSize", 0d);
        public static readonly BindableProperty TitleLabelTextColorProperty = P("TitleLabelTextColor", Color.Default);
        public static readonly BindableProperty TitleLeftArrowTextColorProperty = P("TitleLeftArrowTextColor", Color.Default);
        public static readonly BindableProperty TitleLeftArrowTextProperty = P("TitleLeftArrowText", "");
        public static readonly BindableProperty TitleLeftArrowFontFamilyProperty = P("TitleLeftArrowFontFamily", "");
        public static readonly BindableProperty TitleLeftArrowFontSizeProperty = P("TitleLeftArrowFontSize", 0d);
        public static readonly BindableProperty TitleRightArrowTextColorProperty = P("TitleRightArrowTextColor", Color.Default);
        public static readonly BindableProperty TitleRightArrowTextProperty = P("TitleRightArrowText", "");
        public static readonly BindableProperty TitleRightArrowFontFamilyProperty = P("TitleRightArrowFontFamily", "");
        public static readonly BindableProperty TitleRightArrowFontSizeProperty = P("TitleRightArrowFontSize", 0d);
        public static readonly BindableProperty DatesTextColorProperty = P("DatesTextColor", Color.Default);
        public static readonly BindableProperty DatesTextColorOutsideMonthProperty = P("DatesTextColorOutsideMonth", Color.Default);
        public static readonly BindableProperty DatesBackgroundColorOutsideMonthProperty = P("DatesBackgroundColorOutsideMonth", Color.Default);
        public static readonly BindableProperty DatesFontAttributesProperty = P("DatesFontAttributes", FontAttributes.None);
        public static readonly BindableProperty BorderColorProperty = P("BorderColor", Color.Default);
        public static readonly BindableProperty OuterBorderWidthProperty = P("OuterBorderWidth", 0);
        public static readonly BindableProperty BorderWidthProperty = P("BorderWidth", 0);
        public static readonly BindableProperty ShowInBetweenMonthLabelsProperty = P("ShowInBetweenMonthLabels", true);

        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public IEnumerable<SpecialDate> SpecialDates { get => (IEnumerable<SpecialDate>)GetValue(SpecialDatesProperty); set => SetValue(SpecialDatesProperty, value); }
        public ICommand DateCommand { get => (ICommand)GetValue(DateCommandProperty); set => SetValue(DateCommandProperty, value); }

        public event EventHandler<DateTimeEventArgs> DateClicked, LeftArrowClicked, RightArrowClicked;

        DateTime maand = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);   // the shown month

        public Calendar() { Bouw(); }

        void Opnieuw(string naam)
        {
            if (naam == nameof(SelectedDate) && SelectedDate is DateTime d) maand = new DateTime(d.Year, d.Month, 1);
            if (naam == nameof(SelectedDate) || naam == nameof(SpecialDates) || naam == "StartDay") Bouw();
        }

        void Verschuif(int maanden, EventHandler<DateTimeEventArgs> gebeurtenis)
        {
            maand = maand.AddMonths(maanden);
            Bouw();
            gebeurtenis?.Invoke(this, new DateTimeEventArgs(maand));
        }

        void Kies(DateTime datum)
        {
            SelectedDate = datum;
            if (DateCommand?.CanExecute(datum) == true) DateCommand.Execute(datum);
            DateClicked?.Invoke(this, new DateTimeEventArgs(datum));
        }

        // Header row, then a week grid starting on StartDay with one button per day.
        void Bouw()
        {
            var links = new Button { Text = "<" };
            var rechts = new Button { Text = ">" };
            links.Clicked += (s, e) => Verschuif(-1, LeftArrowClicked);
            rechts.Clicked += (s, e) => Verschuif(1, RightArrowClicked);
            var kop = new StackLayout { Orientation = StackOrientation.Horizontal,
                Children = { links, new Label { Text = maand.ToString("MMMM yyyy"), HorizontalOptions = LayoutOptions.CenterAndExpand }, rechts } };

            var dagen = new Grid();
            int begin = ((int)maand.DayOfWeek - (int)(DayOfWeek)GetValue(StartDayProperty) + 7) % 7;
            for (int dag = 1; dag <= DateTime.DaysInMonth(maand.Year, maand.Month); dag++)
            {
                var datum = new DateTime(maand.Year, maand.Month, dag);
                var tekst = dag + (SpecialDates?.Any(sd => sd.Date.Date == datum) == true ? "*" : "");
                var knop = new Button { Text = SelectedDate?.Date == datum ? "[" + tekst + "]" : tekst };
                knop.Clicked += (s, e) => Kies(datum);
                dagen.Children.Add(knop, (begin + dag - 1) % 7, (begin + dag - 1) / 7);
            }
            Content = new StackLayout { Children = { kop, dagen } };
        }
    }
}
