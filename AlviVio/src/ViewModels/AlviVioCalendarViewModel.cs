/*
 * Builds the calendar's marked dates from a list of time registrations. The constructor turns each
 * registration into a selectable SpecialDate on its date, colored from Utilities.HexColors by its
 * status. Whether a date joins the leading group depends on that status together with the user
 * type, and the leading group is placed ahead of the rest in RegistratieDates. Date and
 * RegistratieDates raise property change notifications when assigned, while the constructor fills
 * the list through its backing field.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using Xamarin.Forms;
using AlviVio.Mobile.Web;
using XamForms.Controls;
using System.Collections.ObjectModel;
using static AlviVio.Utils.Utilities;
using AlviVio.Models;

namespace AlviVio.ViewModels
{
    public class AlviVioCalendarViewModel : CalendarBaseViewModel
    {


        /// <summary>
        /// The date the calendar opens on; setting it raises a "Date" notification, and
        /// SelectedDate returns the same value.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
                NotifyPropertyChanged("Date");
            }
        }

        DateTime? _date;

        /// <summary>
        /// Marked dates with the status-dependent group first; assigning a new collection notifies
        /// bindings, while adding to the current one relies on the collection's own change events.
        /// </summary>
        public ObservableCollection<SpecialDate> RegistratieDates
        {
            get
            {
                return _registratieDates;
            }
            set
            {
                _registratieDates = value;
                NotifyPropertyChanged("RegistratieDates");
            }
        }

        /// <summary>
        /// regs gives one marked date per item, and usertype, which defaults to Werknemer, decides
        /// which statuses go into the leading group.
        /// </summary>
        public AlviVioCalendarViewModel(DateTime d, List<TijdregistratieModel> regs, List<DienstverbandModel> dvs, UserType usertype = UserType.Werknemer)
        {
            ObservableCollection<SpecialDate> alternateDates = new ObservableCollection<SpecialDate>();
            ObservableCollection<SpecialDate> otherDates = new ObservableCollection<SpecialDate>();

            Date = d;
            foreach (var item in regs)
            {
                var sd = new SpecialDate(item.Datum);
                bool is_alternate = false;

                // Every marked date gets white text and can be selected, whatever its status.
                sd.TextColor = Color.White;
                sd.Selectable = true;
                switch (item.fkTijdregistratieStatusID)
                {
                    case TijdregistratieStatusEnum.Onopgeslagen:
                    case TijdregistratieStatusEnum.Gegenereerd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Werkschema);
                            break;
                        }
                    // Entered registrations lead only for Werkgever users; the Goedgekeurd and
                    // Afgekeurd cases below pick Klant and Werknemer in the same way.
                    case TijdregistratieStatusEnum.Ingevoerd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Ingevoerd);
                            is_alternate = usertype == UserType.Werkgever;
                            break;
                        }
                    case TijdregistratieStatusEnum.Goedgekeurd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Goedgekeurd);
                            is_alternate = usertype == UserType.Klant;
                            break;
                        }
                    case TijdregistratieStatusEnum.Afgekeurd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Afgekeurd);
                            is_alternate = usertype == UserType.Werknemer;
                            break;
                        }
                    case TijdregistratieStatusEnum.Gewijzigd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Gewijzigd);
                            is_alternate = usertype == UserType.Werkgever;
                            break;
                        }
                    case TijdregistratieStatusEnum.Verwerkt:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Verwerkt);
                            is_alternate = false;
                            break;
                        }
                    // Afgevoerd and AfgekeurdAdmin leave is_alternate at its initial false, so
                    // they always go to the trailing group.
                    case TijdregistratieStatusEnum.Afgevoerd:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.Verwijdert);
                            break;
                        }
                    case TijdregistratieStatusEnum.AfgekeurdAdmin:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.AfgekeurdAdmin);
                            break;
                        }
                    // GewijzigdWerkgever leads for every user type.
                    case TijdregistratieStatusEnum.GewijzigdWerkgever:
                        {
                            sd.BackgroundColor = Color.FromHex(HexColors.GewijzigdWerkgever);
                            is_alternate = true;
                            break;
                        }
                    // Unknown statuses get the platform default background and trail.
                    default:
                        {
                            sd.BackgroundColor = Color.Default;
                            is_alternate = false;
                            break;
                        }
                } // switch

                if (is_alternate)
                    alternateDates.Add(sd);
                else
                    otherDates.Add(sd);
            }

            // The leading group becomes the list itself, set through the field so no notification
            // fires, and later items go after it: statuses Verwerkt then Ingevoerd for a Werkgever
            // end up as Ingevoerd then Verwerkt.
            _registratieDates = alternateDates;
            // Contains checks each trailing date against the list, using SpecialDate's equality,
            // before appending it.
            foreach (var item in otherDates)
                if (!_registratieDates.Contains(item))
                    RegistratieDates.Add(item);
        }

        ObservableCollection<SpecialDate> _registratieDates;

        /// <summary>
        /// The calendar's selected date, and the date whose registrations are shown.
        /// </summary>
        public DateTime? SelectedDate => Date;
        public DateTimeEventArgs DateCommand { get; set; }

        public ICommand OnDateChosen => new Command<object>((obj) => {
        });
    }
}
