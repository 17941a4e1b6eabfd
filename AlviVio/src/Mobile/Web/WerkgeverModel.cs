/*
 * Holds one employer record as a JSON model. The flags and labels below are worked out from the
 * stored fields on every read, and JsonIgnore keeps them out of the JSON.
 */
using Newtonsoft.Json;
using System;

namespace AlviVio.Mobile.Web
{
    public class WerkgeverModel : UserBaseModel
    {
        public int ID { get; set; }
        public int fkClientNumber { get; set; }
        public short Jaar { get; set; }
        public string Naam { get; set; }
        public string Nummer { get; set; }
        public string KorteNaam { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string Landnaam { get; set; }
        public string IsoLandCode { get; set; }

        public string Telefoon { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }

        public string SynchronizeChecksum { get; set; }

        [JsonIgnore]
        public bool HasAccessToTijdregistratie { get { return !String.IsNullOrEmpty(SynchronizeChecksum); } }
        [JsonIgnore]
        public bool PasswordProtected { get { return !string.IsNullOrEmpty(PasswordHash); } }
        /// <summary>
        /// For example, Nummer "12", Postcode "1000" and Plaats "X" give "[12], 1000 X". An empty
        /// Nummer gives "1000 X".
        /// </summary>
        [JsonIgnore]
        public string LabelDetails { get { return String.IsNullOrEmpty(Nummer) ? $"{Postcode} {Plaats}" : $"[{Nummer}], {Postcode} {Plaats}"; } }
        /// <summary>
        /// Compares against the current local year. A Jaar from this year or later gives a single
        /// space, not an empty string.
        /// </summary>
        [JsonIgnore]
        public string LabelJaarDetails { get { return Jaar >= DateTime.Now.Year ? " " : $"Laatste gegevens uit {Jaar}"; } }
        /// <summary>
        /// This is settable instance state, unlike the derived members above.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; }
    }
}
