/*
 * Employee-side portal client built on AlviVioUser, using the same request, read and deserialize
 * pattern as the employer client but routed through "Werknemer". Gegevens caches the employee's
 * own profile after the first GetWerknemer call. The dossier methods always pass null to the base
 * helpers. The OneCall sync sends a werknemerID and parses the reply into the same
 * SyncWerkgeverModel type the employer client uses. Both time-registration writes also send the
 * model's Versienummer.
 */
namespace AlviVio.Mobile.Web
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using AlviVio.Models;

    public class AlviVioWerknemer : AlviVioUser
    {
        /// <summary>
        /// Set by the first GetWerknemer call. While it is non-null, later calls return it without
        /// a request.
        /// </summary>
        public WerknemerModel Gegevens { get; set; }
        public AlviVioWerknemer(int loginId, int id, string naam, string username, string token, TokenProviderBase tokenProvider, bool otp)
            : base(UserType.Werknemer, loginId, id, naam, username, token, tokenProvider, otp)
        {
        }

        /// <summary>
        /// Default route segment whenever a method's controllerName argument is null.
        /// </summary>
        protected override string GetControllerName()
        {
            return "Werknemer";
        }

        /// <summary>
        /// Cached after the first successful fetch. Reset Gegevens to null to force a new request.
        /// </summary>
        public WerknemerModel GetWerknemer()
        {
            if (Gegevens != null)
                return Gegevens;

            HttpWebResponse response = PerformRequest("GET", "~/Mobile/Werknemer?token=" + _token, null, HttpStatusCode.OK);
            string result = ReadResponse(response);
            Gegevens = Deserialize<WerknemerModel>(result);
            return Gegevens;
        }

        /// <summary>
        /// The null last argument selects the user's own dossier route in the base helpers.
        /// </summary>
        public async Task<List<FileVersionModel>> GetWerknemerDossier(int jaar)
        {
            return await GetDossier(jaar, null);
        }

        public async Task<int> GetWerknemerDossierFile(int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, null);
        }

        public async Task<UploadResultModel> UploadWerknemerDossierFile(int jaar, string filename, DateTime fileDateTime, byte[] contents, int timeout = 0)
        {
            return await UploadDossierFile(jaar, filename, fileDateTime, contents, timeout, null);
        }

        /// <summary>
        /// Sends only the file version and token, with no ownerID, unlike the employer ShareFile.
        /// </summary>
        public async Task<string> ShareFile(int fileversionID, string controllerName = null)
        {
            var response = PerformRequest("POST", "~/Mobile/" + (controllerName ?? GetControllerName()) + @"/Share", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "fileversionID", $"{fileversionID}" }
            }, HttpStatusCode.OK);
            return await ReadResponseAsync(response);
        }

		/// <summary>
		/// Get synchronised model from the portal for the specified werkgever.
		/// if the user is a werknemer, then pass null.
		/// </summary>
		/// <param name="controllerName">Controller name.</param>
		public async Task<SyncWerkgeverModel> GetSynchronisatieModel(DateTime start, DateTime eind, int werknemerID, int timeout = 0, string controllerName = null) {
			// The request matches the employer OneCall, but sends "werknemerID" in place of
			// "werkgeverID". The date parameters carry only the date part.
			var response = await PerformRequestAsync("GET", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/OneCall", new Dictionary<string, string>()
			{
				{ "token", this._token },
				{ "werknemerID", Convert.ToString(werknemerID) },
				{ "begin", start.ToString("yyyy-MM-dd") },
				{ "einde", eind.ToString("yyyy-MM-dd") },
				{ "content", "true" }
			}, HttpStatusCode.OK, timeout).ConfigureAwait(false);

			// The reply is parsed into SyncWerkgeverModel, the same type the employer client uses.
			string result = await ReadResponseAsync(response).ConfigureAwait(true);
			return base.Deserialize<SyncWerkgeverModel>(result);
		}

        public async Task<string> MaakTijdregistratie(TijdregistratieModel registratie, int timeout = 0, string controllerName = null)
        {
            // "status" is always sent as Ingevoerd, whatever the model holds. "Versienummer" is
            // also sent, e.g. 2 for entries made by the new-registration constructor.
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
                { "Versienummer", registratie.Versienummer.ToString() }
            }, HttpStatusCode.OK, timeout).ConfigureAwait(false);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }

        public async Task<string> UpdateTijdregistratie(TijdregistratieModel registratie, int timeout = 0, string controllerName = null)
        {
            // Unlike MaakTijdregistratie, "status" comes from the model's
            // fkTijdregistratieStatusID, and Versienummer is sent too.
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
                { "Versienummer", registratie.Versienummer.ToString() }

            }, HttpStatusCode.OK, timeout).ConfigureAwait(false);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }

        public async Task<string> DeleteTijdregistratie(int registratieID, string controllerName = null)
        {
            // The DELETE goes through the synchronous PerformRequest, so the caller waits for it.
            // Only reading the response is awaited.
            var response = PerformRequest("DELETE", "~/Mobile/" + (controllerName ?? this.GetControllerName()) + "/VerwijderTijdregistratie", new Dictionary<string, string>()
            {
                { "token", this._token },
                { "registratieID", Convert.ToString(registratieID) },
            }, HttpStatusCode.OK);
            return await ReadResponseAsync(response).ConfigureAwait(false);
        }
    }
}
