/*
 * Holds one file version as returned by the web service, plus JSON-ignored properties that work
 * out display text and permissions from it. Icon and type text fall back to helpers keyed on the
 * file name when FileType is empty. GedeeldMet picks a sharing caption from the current user's
 * type and the number of other shares.
 */
using System;
using AlviVio.Utils;
using XamForms.Controls;

namespace AlviVio.Mobile.Web
{
    public class FileVersionModel
    {
        public int ID { get; set; }
        public int fkFileID { get; set; }
        public int Grootte { get; set; }
        public DateTime DatumTijd { get; set; }
        public byte[] Inhoud { get; set; }
        public bool IsVisible { get; set; }
        public string ContentHash { get; set; }
        public string Naam { get; set; }
        public bool IsPublic { get; set; }
        public int fkOwnerLoginID { get; set; }
        public int fkFileTypeID { get; set; }
        public short Jaar { get; set; }
        public short? PeriodeNummer { get; set; }
        public string PeriodeSub { get; set; }
        public string Tijdvak { get; set; }
        public short? NumIV { get; set; }
        public string OwnerDisplayName { get; set; }
        public string FileType { get; set; }
        public bool IsUnread { get; set; }
        public int OtherShareCount { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string FileIcon
        {
            get
            {
                return Utilities.GetFileIcon(this.Naam);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string Description
        {
            get
            {
                if(!string.IsNullOrEmpty(this.FileType))
                    return string.Format("{0} - {1: dd-MM-yyyy HH:mm:ss}", this.FileType, this.DatumTijd);
                return string.Format("{0} - {1: dd-MM-yyyy HH:mm:ss}", Utilities.GetFileType(this.Naam), this.DatumTijd);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string BestandsType
        {
            get
            {
                if (!string.IsNullOrEmpty(this.FileType))
                    return this.FileType;

                return Utilities.GetFileType(this.Naam);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsVerwijderbaar
        {
            get
            {
                // This uses the same Jaar == 0 test as IsDeelbaar, so anything deletable is also
                // shareable. Any other share, or a set PeriodeNummer, blocks deletion.
                return this.Jaar == 0 && !this.PeriodeNummer.HasValue && this.OtherShareCount == 0;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsDeelbaar
        {
            get
            {
                return this.Jaar == 0;
            }
        }

        /// <summary>
        /// JsonIgnore keeps this selection state out of both serialization and deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsSelected { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string GedeeldMet
        {
            get
            {
                // A non-zero Jaar gets a single space rather than an empty string, which is the
                // same caption every unmatched case below ends with.
                if (this.Jaar != 0)
                    return " ";

                // This reads App.CurrentUser, so a user must be logged in. Share counts other than
                // 1 or 2 fall through to the single-space caption.
                switch(App.CurrentUser.Usertype)
                {
                    case UserType.Werknemer:
                        if (this.OtherShareCount == 1) return "Gedeeld met werkgever";
                        if (this.OtherShareCount == 2) return "Gedeeld met werkgever en administrateur";
                        break;
                    case UserType.Werkgever:
                        // For a Werkgever with exactly one other share, ownership decides the
                        // caption: the user's own file is shared with the administrateur, and
                        // someone else's with the werknemer.
                        if (this.OtherShareCount == 1 && this.fkOwnerLoginID == App.CurrentUser.fkLoginID) return "Gedeeld met administrateur";
                        if (this.OtherShareCount == 1 && this.fkOwnerLoginID != App.CurrentUser.fkLoginID) return "Gedeeld met werknemer";
                        if (this.OtherShareCount == 2) return "Gedeeld met werknemer en administrateur";
                        break;
                    case UserType.Klant:
                        if (this.OtherShareCount == 1) return "Gedeeld met werkgever";
                        if (this.OtherShareCount == 2) return "Gedeel met werkgever en werknemer";
                        break;
                    default:
                        return " ";
                }

                return " ";
            }
        }
    }
}
