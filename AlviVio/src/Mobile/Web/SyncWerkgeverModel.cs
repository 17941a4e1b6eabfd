/*
 * Synchronization snapshot of an employer, extending WerkgeverModel with its employees and
 * departments. Each employee carries its own tijdregistraties, which AlleRegistraties merges into
 * one list.
 */
namespace AlviVio.Mobile.Web
{
    using System.Collections.Generic;

    public class SyncWerkgeverModel : WerkgeverModel
    {
        public int fkWerkgeverID { get; set; }
        public List<SyncWerknemerModel> Werknemers { get; set; }
        public List<AfdelingModel> Afdelingen { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsKlaarVoorTijdregistratie
        {
            get
            {

                return false;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string Label
        {
            get
            {
                // Any non-empty Nummer is bracketed, even whitespace, e.g. "[7] Naam". The
                // SyncWerknemerModel label falls back to Naam for whitespace.
                if (!string.IsNullOrEmpty(this.Nummer))
                {
                    return "[" + this.Nummer + "] " + this.Naam;
                }
                return this.Naam;
            }
        }

        /// <summary>
        /// Builds a new list on each call, with the registrations concatenated in Werknemers order.
        /// </summary>
        public List<TijdregistratieModel> AlleRegistraties()
        {
            var list = new List<TijdregistratieModel>();
            foreach (SyncWerknemerModel werknemer in Werknemers)
			{
				list.AddRange(werknemer.Tijdregistraties);
			}
            return list;
        }
    }
}
