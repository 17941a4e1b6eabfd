/*
 * Describes one income period: its dates, function, department and per-weekday work schedules.
 * GetWerkschema returns the schedule whose DagVanDeWeek matches the given date's weekday. It
 * returns null when the list is null or no schedule has that day.
 */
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


            // DagVanDeWeekEnum runs from Maandag 1 to Zondag 7; System.DayOfWeek has Sunday as 0.
            DagVanDeWeekEnum dayOfWeek = date.DayOfWeek == DayOfWeek.Sunday ? DagVanDeWeekEnum.Zondag : (DagVanDeWeekEnum)date.DayOfWeek;

            return this.Werkschemas.Find(ws => ws.DagVanDeWeek == dayOfWeek);
        }

    }
}
