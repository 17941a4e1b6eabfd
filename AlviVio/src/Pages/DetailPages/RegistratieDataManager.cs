using System;
using System.Collections.Generic;
using System.Linq;
using AlviVio.Mobile.Web;

namespace AlviVio.Pages.DetailPages
{
    /// <summary>
    /// Normal: only employees with registrations on the date; Alles: every employee.
    /// </summary>
    public enum RegistratieFilter { Normal, Alles }

    /// <summary>
    /// The employer's registrations of the shown month (the OneCall result in Maand), per employee.
    /// </summary>
    public class RegistratieDataManager
    {
        public static SyncWerkgeverModel Maand;

        public List<SyncWerknemerModel> GetRegistraties(int werkgeverID) => Maand?.Werknemers ?? new List<SyncWerknemerModel>();

        /// <summary>
        /// The registrations as they are: LocalUserModel.GetSynchronisatieModel already gave each its
        /// employment's function on its date.
        /// </summary>
        public static List<SyncWerknemerModel> GetLocalizedRegistraties(List<SyncWerknemerModel> werknemers) => werknemers;

        /// <summary>
        /// Per employee (key: werknemer ID) the registrations on the date; a search text keeps the
        /// employees whose name contains it.
        /// </summary>
        public Dictionary<int, List<TijdregistratieModel>> GetRegistratiesAndPrivates(List<SyncWerknemerModel> werknemers, RegistratieFilter filter, object werkgever, DateTime datum, string zoekTekst)
        {
            return werknemers.FindAll(wn => string.IsNullOrEmpty(zoekTekst) || wn.Naam.IndexOf(zoekTekst, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .ToDictionary(wn => wn.fkWerknemerID, wn => wn.Tijdregistraties.FindAll(tr => tr.Datum.Date == datum.Date))
                .Where(x => filter == RegistratieFilter.Alles || x.Value.Count > 0)
                .ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
