/*
 * Employee profile as returned by the portal: home address, correspondence address, contact
 * details and birth date, plus JSON-ignored properties that format it for lists.
 * SynchronizeChecksum gates time-registration access. Nummer, Geboortedatum and Jaar feed the
 * label properties.
 */
namespace AlviVio.Mobile.Web
{
    using System;

    public class WerknemerModel : UserBaseModel
    {
        public int ID { get; set; }
        public int fkWerkgeverID { get; set; }
        public string Nummer { get; set; }
        public string Naam { get; set; }
        public Int16 Jaar { get; set; }
        public string AanmaakDatumTijd { get; set; }
        public string Telefoon { get; set; }
        public string Telefoon2 { get; set; }
        public string Telefoon3 { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string HuisNrToevoeging { get; set; }
        public string Landnaam { get; set; }
        public string IsoLandCode { get; set; }
        public string CorrPostcode { get; set; }
        public string CorrPlaats { get; set; }
        public string CorrStraat { get; set; }
        public string CorrHuisnummer { get; set; }
        public string CorrHuisNrToevoeging { get; set; }
        public string CorrLandnaam { get; set; }
        public string CorrIsoLandCode { get; set; }
        public DateTime Geboortedatum { get; set; }
        public string Email { get; set; }
        public string SynchronizeChecksum { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public bool HasAccessToTijdregistratie {
			get {
                // Any non-empty checksum grants access, even whitespace. Null or empty denies it.
                return !String.IsNullOrEmpty(this.SynchronizeChecksum);
			}
		}

        [Newtonsoft.Json.JsonIgnore]
        public string LabelNaam
        {
            get
            {
                // A null, empty or whitespace-only Nummer gives just Naam. Otherwise, e.g. Nummer
                // "12" gives "[12] Naam".
                if (!(String.IsNullOrEmpty(Nummer) || String.IsNullOrWhiteSpace(Nummer)))
                    return "[" + Nummer + "] " + Naam;
                else
                    return Naam;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string LabelDetails
        {
            get
            {
                // The dashes are literal in this custom format, so the output looks the same in
                // every culture. An unset Geboortedatum prints "01-01-0001".
                return String.Format("{0:dd-MM-yyyy}", Geboortedatum);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string LabelJaarDetails
        {
            get
            {
                // The current or a later year returns a single space, not an empty string. An
                // older Jaar, e.g. one year back, gives "Laatste gegevens uit " followed by that
                // year, judged against the device's local clock.
                if (Jaar >= DateTime.Now.Year)
                    return " ";

                return String.Format("Laatste gegevens uit {0}", Jaar);
            }
        }

        /// <summary>
        /// UI selection state that is not serialized, so each freshly deserialized model starts
        /// unselected.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsSelected { get; set; }
    }
}
