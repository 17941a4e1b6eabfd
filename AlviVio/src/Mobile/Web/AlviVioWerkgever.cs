/*
 * Employer-side portal client built on AlviVioUser. Each method builds a
 * "~/Mobile/<controller>/<action>" route, adds the session token, sends it through the base
 * PerformRequest or PerformRequestAsync with HttpStatusCode.OK as the expected status, then reads
 * the response and deserializes it. Dossier calls go to the base GetDossier, GetDossierFile and
 * UploadDossierFile helpers. Those helpers get null for the employer's own dossier, or a
 * "Werkgever/Werknemer/{id}" segment to reach one employee's dossier. Gegevens caches the employer
 * profile after the first GetWerkgever call. The time-registration methods send the
 * TijdregistratieModel fields as form values, and their controllerName argument lets callers
 * replace the "Werkgever" route segment.
 */
namespace AlviVio.Mobile.Web
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;
    using AlviVio.Models;

    public class AlviVioWerkgever : AlviVioUser
    {
        /// <summary>
        /// Filled by the first GetWerkgever call and returned unchanged on later calls. Setting it
        /// to null makes the next GetWerkgever call fetch it again.
        /// </summary>
        public WerkgeverModel Gegevens { get; set; }

        public AlviVioWerkgever(int loginId, int id, string naam, string username, string token, TokenProviderBase tokenProvider, bool otp)
			: base(UserType.Werkgever, loginId, id, naam, username, token, tokenProvider, otp)
        {
        }

        /// <summary>
        /// Default route segment for every method here whose controllerName argument is null.
        /// </summary>
        protected override string GetControllerName()
        {
            return "Werkgever";
        }

        /// <summary>
        /// Route segment for calls about one employee. For example, werknemerid 42 gives
        /// "Werkgever/Werknemer/42". GetWerknemer prefixes it with "~/Mobile/", and the werknemer
        /// dossier methods pass it to the base helpers.
        /// </summary>
        private string WerknemerControllerName(int werknemerid)
        {
            return String.Format("Werkgever/Werknemer/{0}", werknemerid);
        }

        /// <summary>
        /// Only the first call, or the first call after Gegevens is reset, reaches the server. The
        /// token travels in the query string.
        /// </summary>
        public WerkgeverModel GetWerkgever()
        {
            if (Gegevens != null)
                return Gegevens;

            HttpWebResponse response = PerformRequest("GET", "~/Mobile/Werkgever?token=" + _token, null, HttpStatusCode.OK);
            string result = ReadResponse(response);
            Gegevens = Deserialize<WerkgeverModel>(result);
            return Gegevens;
        }

        /// <summary>
        /// Passing null as the last argument is what separates the employer's own dossier from
        /// GetWerknemerDossier, which passes the employee route instead.
        /// </summary>
        public async Task<List<FileVersionModel>> GetWerkgeverDossier(int jaar)
        {
            return await GetDossier(jaar, null);
        }

        public async Task<int> GetWerkgeverDossierFile(int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, null);
        }

        public async Task<UploadResultModel> UploadWerkgeverDossierFile(int jaar, string filename, DateTime fileDateTime, byte[] contents, int timeout = 0)
        {
            return await UploadDossierFile(jaar, filename, fileDateTime, contents, timeout, null);
        }

        /// <summary>
        /// Not cached, so each call sends a fresh request with the token and year in the query
        /// string.
        /// </summary>
        public List<WerknemerModel> GetWerknemers(int jaar)
        {
            HttpWebResponse response = PerformRequest("GET", String.Format("~/Mobile/Werkgever/Werknemers?token={0}&jaar={1}", _token, jaar), null, HttpStatusCode.OK);
            string result = ReadResponse(response);
            return Deserialize<List<WerknemerModel>>(result);
        }

        /// <summary>
        /// Requests e.g. "~/Mobile/Werkgever/Werknemer/42?token=…". Unlike GetWerkgever, the result
        /// is not cached.
        /// </summary>
        public WerknemerModel GetWerknemer(int werknemerid)
        {
            HttpWebResponse response = PerformRequest("GET", "~/Mobile/" + WerknemerControllerName(werknemerid) + "?token=" + _token, null, HttpStatusCode.OK);
            string result = ReadResponse(response);
            return Deserialize<WerknemerModel>(result);
        }

        /// <summary>
        /// Same base helper as GetWerkgeverDossier, but scoped to one employee through the route
        /// from WerknemerControllerName.
        /// </summary>
        public async Task<List<FileVersionModel>> GetWerknemerDossier(int werknemerid, int jaar)
        {
            return await GetDossier(jaar, WerknemerControllerName(werknemerid));
        }

        /// <summary>
        /// Downloads the file into the local folder and saves with the accompanying datetime
        /// </summary>
        public async Task<int> GetWerknemerDossierFile(int werknemerid, int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, WerknemerControllerName(werknemerid));
        }

        /// <summary>
        /// Get synchronised model from the portal for the specified werkgever.
        /// </summary>
        public async Task<SyncWerkgeverModel> GetSynchronisatieModel(DateTime start, DateTime eind, int werkgeverID, int timeout = 0, string controllerName = null)
        {
            // The dates are sent as yyyy-MM-dd, so any time of day in start or eind is dropped.
            // "content" is always "true".
            var response = await PerformRequestAsync("GET", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/OneCall", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "werkgeverID", Convert.ToString(werkgeverID) },
                { "begin", start.ToString("yyyy-MM-dd") },
                { "einde", eind.ToString("yyyy-MM-dd") },
                { "content", "true" }
            }, HttpStatusCode.OK, timeout).ConfigureAwait(false);

            string result = await ReadResponseAsync(response).ConfigureAwait(true);
            // The result nests the employees, their dienstverbanden and their tijdregistraties
            // under one SyncWerkgeverModel.
            return base.Deserialize<SyncWerkgeverModel>(result);
        }

        /// <summary>
        /// Unlike the Werknemer version, no Versienummer is sent. Status is fixed to Ingevoerd whatever the
        /// model holds.
        /// </summary>
        public async Task<string> MaakTijdregistratie(TijdregistratieModel registratie, int timeout = 0, string controllerName = null)
        {
            // "dagen" and "uren" are always "0". Entries from the new-registration constructor
            // carry ID -1 as registratieID. In the @"hh\:mm" format the colon must be escaped, and
            // hh takes only the 0–23 hours part, so a BeginTijd of 1.02:30 is sent as "02:30".
            // bool.ToString sends isHeleDag as "True" or "False".
            var response = await PerformRequestAsync("POST", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/MaakTijdregistratie", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "registratieID", Convert.ToString(registratie.ID) },
                { "dienstverbandID", Convert.ToString(registratie.fkDienstverbandID) },
                { "datum", registratie.Datum.ToString("yyyy-MM-dd") },
                { "eindDatum", registratie.EindDatum.ToString("yyyy-MM-dd") },
                { "begintijd", registratie.BeginTijd.ToString(@"hh\:mm") },
                { "eindtijd", registratie.EindTijd.ToString(@"hh\:mm") },
                { "dagen", "0" },
                { "uren", "0" },
                { "tijdregistratieTypeID", Convert.ToString((int)registratie.fkTijdregistratieTypeID) },
                { "status", Convert.ToString((int)TijdregistratieStatusEnum.Ingevoerd) },
                { "opmerking", registratie.Opmerking },
                { "isHeleDag", registratie.isHeleDag.ToString() },
                { "werknemerID", registratie.fkWerknemerID.ToString() },
                { "boekingsTypeID", ((int)registratie.fkBoekingsTypeID).ToString() },
                { "verlofVerzuimTypeID", ((int)registratie.fkVerlofVerzuimTypeID).ToString() },
            }, HttpStatusCode.OK, timeout).ConfigureAwait(false);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Same fields as MaakTijdregistratie, except that "status" comes from the model's own
        /// fkTijdregistratieStatusID instead of being fixed.
        /// </summary>
        public async Task<string> UpdateTijdregistratie(TijdregistratieModel registratie, int timeout = 0, string controllerName = null)
        {
            var response = await PerformRequestAsync("POST", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/UpdateTijdregistratie", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "registratieID", Convert.ToString(registratie.ID) },
                { "dienstverbandID", Convert.ToString(registratie.fkDienstverbandID) },
                { "datum", registratie.Datum.ToString("yyyy-MM-dd") },
                { "eindDatum", registratie.EindDatum.ToString("yyyy-MM-dd") },
                { "begintijd", registratie.BeginTijd.ToString(@"hh\:mm") },
                { "eindtijd", registratie.EindTijd.ToString(@"hh\:mm") },
                { "dagen", "0" },
                { "uren", "0" },
                { "tijdregistratieTypeID", ((int)registratie.fkTijdregistratieTypeID).ToString() },
                { "status", ((int)registratie.fkTijdregistratieStatusID).ToString() },
                { "opmerking", registratie.Opmerking },
                { "isHeleDag", registratie.isHeleDag.ToString() },
                { "werknemerID", registratie.fkWerknemerID.ToString() },
                { "boekingsTypeID", ((int)registratie.fkBoekingsTypeID).ToString() },
                { "verlofVerzuimTypeID", ((int)registratie.fkVerlofVerzuimTypeID).ToString() },

            }, HttpStatusCode.OK, timeout).ConfigureAwait(false);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }

        /// <summary>
        /// The DELETE itself goes through the synchronous PerformRequest before the first await, so
        /// the caller's thread waits for the request. Only reading the response is awaited.
        /// </summary>
        public async Task<string> DeleteTijdregistratie(int registratieID, string controllerName = null)
        {
            var response = PerformRequest("DELETE", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/VerwijderTijdregistratie", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "registratieID", Convert.ToString(registratieID) },
            }, HttpStatusCode.OK);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends both fileversionID and ownerID. The werknemer ShareFile sends only fileversionID.
        /// </summary>
        public async Task<string> ShareFile(int fileversionID, int ownerID, string controllerName=null)
        {
            var response = PerformRequest("POST", "~/Mobile/" + (controllerName ?? GetControllerName()) + @"/Share", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "fileversionID", $"{fileversionID}" },
                { "ownerID", $"{ownerID}" }
            }, HttpStatusCode.OK);
            return await ReadResponseAsync(response);
        }

        /// <summary>
        /// Posts the same two fields as ShareFile to "/Unshare". The fileVersionModelID parameter
        /// is sent under the key "fileversionID".
        /// </summary>
        public async Task<string> UnshareFile(int fileVersionModelID, int ownerID, string controllerName=null)
        {
            var response = PerformRequest("POST", "~/Mobile/" + (controllerName ?? GetControllerName()) + @"/Unshare", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "fileversionID", $"{fileVersionModelID}" },
                { "ownerID", $"{ownerID}" }
            }, HttpStatusCode.OK);
            return await ReadResponseAsync(response);
        }
    }
}
