namespace AlviVio.Mobile.Web
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Staff entry inside a sync result, carrying employments and registrations.
    /// </summary>
    public class SyncWerknemerModel : WerknemerModel
    {
        public int fkWerknemerID { get; set; }
        public List<DienstverbandModel> Dienstverbanden { get; set; }
        public List<TijdregistratieModel> Tijdregistraties { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Label
        {
            get
            {
                if (!(String.IsNullOrEmpty(Nummer) || String.IsNullOrWhiteSpace(Nummer)))
                    return "[" + Nummer + "] " + Naam;
                else
                    return Naam;
            }
        }

        /// <summary>
        /// Determines if the werknemer was employeed on a specific date.
        /// </summary>
        public bool inDienstOnDate(DateTime date) {
            return Dienstverbanden.Exists(dv => dv.inDienstOnDate(date));
        }

        /// <summary>
        /// Determines if the werknemer was employeed in a specific period.
        /// </summary>
        public bool inDienstInPeriode(DateTime start, DateTime eind) {
            return Dienstverbanden.Exists(dv => dv.inDienstInPeriode(start, eind));
        }
    }
}
