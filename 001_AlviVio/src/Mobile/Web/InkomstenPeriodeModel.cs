using System;
using System.Collections.Generic;

namespace AlviVio.Mobile.Web
{
    public class InkomstenPeriodeModel
    {
        static public readonly string SchemaChars = "forz";

        public string Functie;
        public string SchemaType;
        public int LoonAfdelingID;
        public DateTime Begindatum;
        public DateTime Einddatum;
        public int Jaar;
        public List<WerkschemaModel> Werkschemas;

        public WerkschemaModel GetWerkschema(DateTime date)
        {
            if (this.Werkschemas == null)
                return null;


            // Relies on DagVanDeWeekEnum using the same numbering as System.DayOfWeek, with Sunday
            // as 0.
            DagVanDeWeekEnum dayOfWeek = (DagVanDeWeekEnum)date.DayOfWeek;

            // Returns the first schedule for that weekday, or null if there is none.
            return this.Werkschemas.Find(ws => ws.DagVanDeWeek == dayOfWeek);
        }

    }
}
