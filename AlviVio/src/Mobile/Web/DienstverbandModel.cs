using System;
using System.Collections.Generic;
using System.Linq;

namespace AlviVio.Mobile.Web
{
    public class DienstverbandModel
    {
        public int ID;
        public string NumIV;
        public string Tijdvak;
        public List<InkomstenPeriodeModel> Inkomstenperiodes;
        public bool IsEindig;

        [Newtonsoft.Json.JsonIgnore]
        public bool IsKlaarVoorTijdregistratie
        {
            get
            {
                // Throws if Inkomstenperiodes is null.
                return this.Inkomstenperiodes.Count > 0;
            }
        }

		
		[Newtonsoft.Json.JsonIgnore]
		public string TijdvakNaam
		{
			get
			{
				
				// Maps the one-letter period code from the server to a display name; any other
				// code throws when the property is read.
				switch(this.Tijdvak)
				{
					case "j":
						return "Jaar";
					case "k":
						return "Kwartaal";
					case "v":
						return "Vierweken";
					case "m":
						return "Maand";
					case "w":
						return "Week";
					case "d":
						return "Dag";
					default:
						throw new NotImplementedException("Tijdvak " + this.Tijdvak + " is nog niet geïmplementeerd.");
				}
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public DateTime InDienstDatum
		{
			get
			{
				// With no income periods this returns DateTime.MaxValue, so the employment never
				// counts as started.
				DateTime minDate = DateTime.MaxValue;
				this.Inkomstenperiodes.ForEach((ip) =>
				{
					minDate = (minDate < ip.Begindatum) ? minDate : ip.Begindatum;
				});
				return minDate;
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		public DateTime UitDienstDatum
		{
			get
			{
				// With no income periods this returns DateTime.MinValue.
				DateTime maxDate = DateTime.MinValue;
				this.Inkomstenperiodes.ForEach((ip) =>
				{
					maxDate = (maxDate > ip.Einddatum) ? maxDate : ip.Einddatum;
				});
				return maxDate;
			}
		}

        public bool inDienstOnDate(DateTime date)
        {
            if (InDienstDatum <= date && date <= UitDienstDatum) //inDienst op specifieke datum
                return true;

            // An open-ended employment counts as active on every date after its last known period
            // end.
            if(!IsEindig &&  UitDienstDatum < date) //in Dienst want onbepaalde tijd verbintenis
                return true;

            return false;
        }

        /// <summary>
        /// True when the range [start, eind] overlaps the employment, both ends inclusive, or when
        /// the employment is open-ended and ended before start.
        /// </summary>
        public bool inDienstInPeriode(DateTime start, DateTime eind) 
        {
            if (start <= InDienstDatum && InDienstDatum <= eind)
                return true;
            
            if (start <= UitDienstDatum && UitDienstDatum <= eind)
                return true;

            if (InDienstDatum <= start && UitDienstDatum >= start)
                return true;

            if (!IsEindig && UitDienstDatum < start) //in Dienst want onbepaalde tijd verbintenis
                return true;

            return false;      
        }


        public InkomstenPeriodeModel GetInkomstenperiode(DateTime date) 
        {
            //sorteer ip op start datum
            this.Inkomstenperiodes.Sort((InkomstenPeriodeModel ipm1, InkomstenPeriodeModel ipm2) => {
                // The list is sorted in place on every call.
                if (ipm1.Begindatum < ipm2.Begindatum)
                    return -1;
                else if (ipm1.Begindatum > ipm2.Begindatum)
                    return 1;
                else
                    return 0;
            });

            //zoek actieve inkomsten periode (pak de eerste de beste, in geval van overlap is dat gewoon pech!)
            InkomstenPeriodeModel returnIp = this.Inkomstenperiodes.Find(i => i.Begindatum <= date && i.Einddatum >= date);
            if (returnIp != null)
                return returnIp;

            //geen ip gevonden??? Pak dan de meest dichtstbijzijnde!
            else
            {
                // When no period contains the date, an open-ended employment falls back to the
                // first or last period by start date; a date inside a gap between periods, or an
                // empty list, gives null. A fixed-term employment throws instead.
                if (!IsEindig)
                {
                    DateTime minDate = DateTime.MaxValue;
                    DateTime maxDate = DateTime.MinValue;
                    foreach (InkomstenPeriodeModel ip in this.Inkomstenperiodes)
                    {
                        minDate = (minDate > ip.Begindatum) ? ip.Begindatum : minDate;
                        maxDate = (maxDate < ip.Einddatum) ? ip.Einddatum : maxDate;
                    }
                    if (minDate > date)
                        return this.Inkomstenperiodes.FirstOrDefault();
                    if (maxDate < date)
                        return this.Inkomstenperiodes.LastOrDefault();
                    return null;
                }
                else
                {
                    throw new Exception("geen geldig dv");
                }
            }
            
        }
    }
}
