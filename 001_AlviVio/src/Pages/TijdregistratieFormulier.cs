using System;
using System.Collections.Generic;
using AlviVio.Mobile.Web;
using Xamarin.Forms;

namespace AlviVio.Pages
{
    /// <summary>
    /// Form for one time registration: an existing one, or a new one for the given date (today without one).
    /// </summary>
    public class TijdregistratieFormulier : ContentPage
    {
        private readonly TijdregistratieModel registratie;

        public TijdregistratieFormulier(TijdregistratieModel registratie = null, List<double> uren = null, string calendarId = null, DateTime? dateHelper = null)
        {
            this.registratie = registratie ?? new TijdregistratieModel(dateHelper ?? DateTime.Today, App.CurrentUser.ID);
        }
    }
}
