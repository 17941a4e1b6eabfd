/*
 * Time-registration record exchanged with the portal, plus display and validation properties that
 * are excluded from JSON. Datum and EindDatum hold the days, and BeginTijd and EindTijd the clock
 * times; Timespan, ListviewTitleString and IsNachtdienst combine them. RegistratieHelperString
 * runs its checks in a fixed order and returns the first failure. IsRegistratieValid is true only
 * when that string is empty. The date-and-werknemer constructor fills defaults for a new entry,
 * and IsEditable decides edit rights from user type and status.
 */
namespace AlviVio.Mobile.Web
{
    using System;
    using System.Collections.Generic;
    using AlviVio.Models;

    /// <summary>
    /// Model that Mobile and Portaal use to sync tijdregistraties.
    /// </summary>
    public class TijdregistratieModel
    {
        /// <summary>
        /// The new-registration constructor sets ID to -1, while the parameterless one leaves it at
        /// 0. Both client classes send it as "registratieID".
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// The client classes send these enum fields as their integer values, e.g.
        /// (int)fkBoekingsTypeID.
        /// </summary>
        public TijdregistratieStatusEnum    fkTijdregistratieStatusID;
        public TijdregistratieTypeEnum      fkTijdregistratieTypeID;
        public int                          fkDienstverbandID;
        public int                          fkWerknemerID;
        public bool                         isHeleDag;
        public VerlofVerzuimTypeEnum        fkVerlofVerzuimTypeID;
        public string                       Opmerking;
        public int                          fkOwnerLoginID;
        public BoekingsTypeEnum             fkBoekingsTypeID;
        public string Functie;
        /// <summary>
        /// Only the Hours and Minutes parts are used by Timespan and ListviewTitleString, so
        /// seconds and any whole-day part are dropped.
        /// </summary>
        public TimeSpan BeginTijd { get; set; }
        public TimeSpan EindTijd { get; set; }
        public DateTime Datum { get; set; }
        public DateTime EindDatum { get; set; }
        public List<TijdregistratieStatusOvergang> StatusOvergangen;

        /// <summary>
        /// AlviVioWerknemer sends this on create and update. The AlviVioWerkgever versions do not.
        /// </summary>
        public int Versienummer;
        public int NumIV;

        /// <summary>
        /// ListviewTitleString.
        /// </summary>
        /// <value>timerange when not heledag or Hele dag</value>
		[Newtonsoft.Json.JsonIgnore]
		public string ListviewTitleString {
			get {
                // A Datum before 2020, including DateTime's default from the parameterless
                // constructor, shows "Geen tijdregistraties". Otherwise a 9:05 to 17:30 entry
                // shows "09:05 - 17:30", and a whole day shows "Hele dag".
                if (Datum.Year >= 2020)
                {
                    if (!isHeleDag)
                        return $"{this.BeginTijd.Hours:00}:{this.BeginTijd.Minutes:00} - {this.EindTijd.Hours:00}:{this.EindTijd.Minutes:00}";
                    return "Hele dag";
                }
                return "Geen tijdregistraties";
			}
        }

        [Newtonsoft.Json.JsonIgnore]
        public string ListviewDetailString
        {
            get
            {
                // A same-day 9:00 to 17:30 entry with Functie "X" gives "8 uur, 30 minuten: X".
                // Without Functie, only the duration text is returned.
                if (!string.IsNullOrEmpty(Functie))
                {
                    return Timespan + ": " + Functie;
                }
                return Timespan ?? "";
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string IconType => "Tijdregistratie";
        [Newtonsoft.Json.JsonIgnore]
        public DateTime roosterdatum => Datum;
        /// <summary>
        /// Derived from ID, so entries from the new-registration constructor give "-1".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string calendarId => ID.ToString();

        /// <summary>
        /// Timespan.
        /// </summary>
        /// <value>Gets generated hours and days between start and end</value>
		[Newtonsoft.Json.JsonIgnore]
		public string Timespan {
			get {
				DateTime start;
				TimeSpan timespan;
				List<string> attributes;

				// The span runs from Datum plus BeginTijd to EindDatum plus EindTijd. For example,
				// 22:00 on Datum to 06:00 on the next day's EindDatum gives 8 hours.
				start = Datum.AddHours(BeginTijd.Hours).AddMinutes(BeginTijd.Minutes);
				timespan = EindDatum.AddHours(EindTijd.Hours).AddMinutes(EindTijd.Minutes) - start;

				attributes = new List<string>();
				// Each of days, hours and minutes is listed only when positive. A zero span, or
				// one whose end lies before its start, has no positive part and yields an empty
				// string.
				if (timespan.Days==1) {
					attributes.Add("1 dag");
				} else if (timespan.Days>1){
                    attributes.Add($"{timespan.Days} dagen");
				}
				// "uur" serves as both singular and plural. For example, 2 days, 1 hour and 1
				// minute gives "2 dagen, 1 uur, 1 minuut".
				if (timespan.Hours>0) {
                    attributes.Add($"{timespan.Hours} uur");
				}
				if (timespan.Minutes==1) {
					attributes.Add("1 minuut");
				} else if (timespan.Minutes>1){
                    attributes.Add($"{timespan.Minutes} minuten");
				}

				return string.Join(", ", attributes);
			}
        }

        [Newtonsoft.Json.JsonIgnore]
        public string AfwezigheidStringWeergave
        {
            get
            {
                // Enum.GetName returns null when fkVerlofVerzuimTypeID holds a value that is not a
                // defined member.
                return Enum.GetName(typeof(VerlofVerzuimTypeEnum), fkVerlofVerzuimTypeID);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string StatusStringWeergave
        {
            get
            {
                // A default instance (ID 0, Datum in year 1) shows an empty status instead of an
                // enum name.
                if (ID == 0 && Datum.Year < 2010)
                    return "";
                return Enum.GetName(typeof(TijdregistratieStatusEnum), fkTijdregistratieStatusID);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool WerknemerMagVerwijderen => true;
        [Newtonsoft.Json.JsonIgnore]
        public bool WerknemerMagBewerken => true;
        [Newtonsoft.Json.JsonIgnore]
        public bool WerkgeverMagBewerken => true;

        [Newtonsoft.Json.JsonIgnore]
        public bool IsRegistratieValid
        {
            get
            {
                // True only when every check in RegistratieHelperString passes.
                return RegistratieHelperString.Equals("");
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsNachtdienst
        {
            get
            {
                // Equals compares the full DateTime, time of day included. A same-day entry or a
                // gap of two days is therefore not a night shift.
                return Datum.AddDays(1).Equals(EindDatum);
            }
        }

        /// <summary>
        /// Short message that explains that something is wrong with the registration.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string RegistratieHelperString
        {
            get
            {
                // The first failing check wins. For example, a Werkuren entry with
                // fkDienstverbandID 0 and fkWerknemerID 0 reports only the missing dienstverband.
                if (fkTijdregistratieTypeID != TijdregistratieTypeEnum.Afwezig &&
                    fkTijdregistratieTypeID != TijdregistratieTypeEnum.Werkuren)
                    return "Geen type registratie ingevuld.";

                // A new entry from the date-and-werknemer constructor has fkDienstverbandID 0, so
                // it fails here until a dienstverband is set.
                if (fkTijdregistratieTypeID == TijdregistratieTypeEnum.Werkuren && fkDienstverbandID <= 0)
                    return "Geen dienstverband opgegeven.";

                // A negative verlof/verzuim value counts as missing, just as GeenType does.
                if (fkTijdregistratieTypeID == TijdregistratieTypeEnum.Afwezig &&
                    (fkVerlofVerzuimTypeID == VerlofVerzuimTypeEnum.GeenType || fkVerlofVerzuimTypeID < 0))
                    return "Geen verlof/verzuim type.";

                if (fkWerknemerID <= 0)
                    return "Geen werknemer ingevuld.";

                // Whole-day entries skip the time checks. 22:00 to 06:00 passes when EindDatum is
                // one day after Datum, but on a single day it returns "Begintijd ligt na de
                // eindtijd.".
                if (!this.isHeleDag)
				{
                    if (this.BeginTijd == this.EindTijd && !this.IsNachtdienst)
                        return "Begintijd en eindtijd zijn hetzelfde.";
                    if (this.BeginTijd > this.EindTijd && !this.IsNachtdienst)
                        return "Begintijd ligt na de eindtijd.";
                }
                return "";
            }
        }

		/// <summary>
		/// Leaves every member at its default: ID 0 and Datum at DateTime's minimum, which the
		/// display properties treat as a placeholder.
		/// </summary>
		public TijdregistratieModel()
		{
		}

        /// <summary>
        /// Constructor for new tijdregistraties.
        /// </summary>
		public TijdregistratieModel( DateTime date, int werknemerID ) {
            // -1 marks an entry that has not been stored yet.
            this.ID = -1;
            this.Datum = date;
            // Starting with EindDatum equal to Datum makes the entry a same-day one, so
            // IsNachtdienst is false.
            this.EindDatum = date;
            this.fkWerknemerID = werknemerID;
			this.Opmerking = "";
			this.fkDienstverbandID = 0;
            this.fkTijdregistratieTypeID = TijdregistratieTypeEnum.Werkuren;
            this.fkTijdregistratieStatusID = TijdregistratieStatusEnum.Ingevoerd;
            this.fkVerlofVerzuimTypeID = VerlofVerzuimTypeEnum.GeenType;
            this.fkBoekingsTypeID = BoekingsTypeEnum.Dagboeking;
            this.BeginTijd = new TimeSpan(9, 0, 0);
            this.EindTijd = new TimeSpan(17, 0, 0);

            // Keuze: Standaard naar nieuw portaal, dus versienummer = 2.
            this.Versienummer = 2;
            // The status transitions are seeded from the same werknemerID the entry is created
            // for.
            this.StatusOvergangen = TijdregistratieStatusOvergang.OvergangenVoorNieuweRegistratie(werknemerID);
        }

        public bool IsEditable(UserType currentUserType)
        {
            // Werknemer and werkgever may edit any entry that is not yet Verwerkt. Klant and any
            // other user type never may.
            switch (currentUserType)
            {
                case UserType.Werknemer:
                    return fkTijdregistratieStatusID != TijdregistratieStatusEnum.Verwerkt;
                case UserType.Werkgever:
                    return fkTijdregistratieStatusID != TijdregistratieStatusEnum.Verwerkt;
                case UserType.Klant:
                    return false;
                default:
                    return false;
            }
        }
    }
}
