/*
 * Defines the customer account data and a customer user that fetches that data and related data
 * from the web service. AlviVioKlant builds request paths under ~/Mobile/Klant and adds
 * Werkgever/{id} or Werknemer/{id} segments to reach an employer's or employee's data. It sends
 * the session token as form data and deserializes each response into the model classes. Dossier
 * listing, downloads and uploads go through inherited helpers, which get null for the customer's
 * own dossier or a controller path otherwise. Only GetKlant caches its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlviVio.Utils;
using XamForms.Controls;

namespace AlviVio.Mobile.Web
{
    /// <summary>
    /// Class to contain details of AlviVio customers
    /// </summary>
    public class KlantModel : UserBaseModel
    {
        public int ID { get; set; }
        public int Klantnummer { get; set; }
        public string Bedrijfsnaam { get; set; }
        public string Address { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string LastName { get; set; }
        public string Initials { get; set; }
        public string Email { get; set; }
        public bool CanDownload { get; set; }
        public bool IsBlocked { get; set; }
        public bool MustChangePassword { get; set; }
        public int Balance { get; set; }
        public DateTime? DueDate { get; set; }
        public string BankGiro { get; set; }
        public bool IsBlockedForOrders { get; set; }
        public bool IsDeleted { get; set; }
        public bool WantsEmail { get; set; }

        public DateTime? DateFirstFactuurDownload { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool HasAccessToTijdregistratie
        {
            get
            {
                // The shown code always returns false for customers, whatever the other fields
                // hold.
                return false;
            }
        }
    }

    /// <summary>
    /// DatumTijd is kept as the raw string from the response, unlike the DateTime in
    /// FileVersionModel.
    /// </summary>
    public class KlantBackupModel
    {
        public string Naam { get; set; }
        public int Jaar { get; set; }
        public string DatumTijd { get; set; }
        public int Grootte { get; set; }
        public string Omschrijving { get; set; }
    }

    /// <summary>
    /// Class to store extra details for a user whos UserType is Customer 
    /// </summary>
    public class AlviVioKlant : AlviVioUser
    {
        /// <summary>
        /// GetKlant fills this on first use, and while it is null the next GetKlant call fetches
        /// from the service.
        /// </summary>
        public KlantModel Gegevens { get; set; }

        /// <summary>
        /// Fixes the user type to Klant and hands every other argument to the base constructor.
        /// </summary>
        public AlviVioKlant(int loginId, int id, string naam, string username, string token, TokenProviderBase tokenProvider, bool otp)
            : base(UserType.Klant, loginId, id, naam, username, token, tokenProvider, otp) { }

        /// <summary>
        /// Every request path built in this class starts from this value.
        /// </summary>
        protected override string GetControllerName()
        {
            return "Klant";
        }

        private string WerkgeverControllerName(int werkgeverid)
        {
            // For werkgeverid 12 this gives "Klant/Werkgever/12". Callers either prefix it with
            // ~/Mobile/ or pass it to the inherited dossier helpers as the controller path.
            return $"{GetControllerName()}/Werkgever/{werkgeverid}";
        }

        private string WerknemerControllerName(int werknemerid)
        {
            return $"{GetControllerName()}/Werknemer/{werknemerid}";
        }

        public int Klantnummer
        {
            get
            {
                // This assumes the login username is the customer number. int.Parse throws
                // FormatException for a non-numeric username and OverflowException for one beyond
                // the Int32 range.
                return int.Parse(_userName);
            }
        }

        /// <summary>
        /// Function for getting extra details (Gegevens) for the user from the web service
        /// </summary>
        public KlantModel GetKlant()
        {
            // Once fetched, the cached details are returned, so server-side changes are not seen
            // until Gegevens is set back to null.
            if (Gegevens != null)
                return Gegevens;
            var url = "~/Mobile/Klant";
            var formData = new Dictionary<string, string>() {
                { "token", _token }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            // Storing the result here is what lets the check above skip the request next time.
            this.Gegevens = Deserialize<KlantModel>(ReadResponse(response));
            return Gegevens;
        }

        public List<KlantBackupModel> GetBackups(int jaar)
        {
            var url = "~/Mobile/Klant/Backups";
            var formData = new Dictionary<string, string>() {
                { "token", _token },
                { "jaar", Convert.ToString(jaar) }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);
            return Deserialize<List<KlantBackupModel>>(responseString);
        }

        public async Task<List<FileVersionModel>> GetKlantDossier(int jaar)
        {
            // Null as the controller path selects the customer's own dossier, whereas the
            // Werknemer variant passes a Werknemer path.
            return await GetDossier(jaar, null);
        }

        /// <summary>
        /// Function to download a file from your file dossier
        /// </summary>
        /// <param name="fileversionid">id of file</param>
        /// <param name="filename">file name</param>
        /// <returns>The number of bytes downloaded</returns>
        public async Task<int> GetKlantDossierFile(int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, null);
        }

        /// <summary>
        /// Function to Upload a file to your dossier
        /// </summary>
        /// <param name="filename">file name</param>
        /// <param name="content">file contents</param>
        /// <returns>An object containing the database ID of the file uploaded (file & version)</returns>
        public async Task<UploadResultModel> UploadKlantDossierFile(int jaar, string filename, DateTime fileDateTime, byte[] contents, int timeout = 0)
        {
            return await UploadDossierFile(jaar, filename, fileDateTime, contents, timeout, null);
        }

        /// <summary>
        /// Function to Get a list of all employers for the customer
        /// </summary>
        public List<WerkgeverModel> GetWerkgevers(int jaar)
        {
            var url = "~/Mobile/Klant/Werkgevers";
            var formData = new Dictionary<string, string>() {
                { "token", _token },
                { "jaar", Convert.ToString(jaar) }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);
            return Deserialize<List<WerkgeverModel>>(responseString);
        }

        /// <summary>
        /// Function to Get the employer details
        /// </summary>
        public WerkgeverModel GetWerkgever(int werkgeverid)
        {
            // Employer and employee details use the controller path itself as the action, with
            // only the token as form data.
            var url = "~/Mobile/" + WerkgeverControllerName(werkgeverid);
            var formData = new Dictionary<string, string>() {
                { "token", _token }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);

            return Deserialize<WerkgeverModel>(responseString);
        }

        public List<FileVersionModel> GetWerkgeverDossier(int werkgeverid, int jaar)
        {
            // Unlike GetWerknemerDossier, this sends its own synchronous request to the Dossier
            // action instead of using the inherited GetDossier helper.
            var url = "~/Mobile/" + WerkgeverControllerName(werkgeverid) + "/Dossier";
            var formData = new Dictionary<string, string>()
            {
                { "token", _token },
                { "jaar", Convert.ToString(jaar) }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);

            return Deserialize<List<FileVersionModel>>(responseString);
        }

        public async Task<int> GetWerkgeverDossierFile(int werkgeverid, int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, WerkgeverControllerName(werkgeverid));
        }

        /// <summary>
        /// Function to Get a list of all employees at an employer
        /// </summary>
        public List<WerknemerModel> GetWerknemers(int werkgeverid, int jaar)
        {
            var url = "~/Mobile/" + WerkgeverControllerName(werkgeverid) + "/Werknemers";
            var formData = new Dictionary<string, string>() {
                { "token", _token },
                { "jaar", Convert.ToString(jaar) }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);

            return Deserialize<List<WerknemerModel>>(responseString);
        }

        /// <summary>
        /// Function to Get the employee details
        /// </summary>
        public WerknemerModel GetWerknemer(int werknemerid)
        {
            var url = "~/Mobile/" + WerknemerControllerName(werknemerid);
            var formData = new Dictionary<string, string>() {
                { "token", _token }
            };
            var response = PerformRequest("GET", url, formData, System.Net.HttpStatusCode.OK);
            var responseString = ReadResponse(response);

            return Deserialize<WerknemerModel>(responseString);
        }

        public async Task<List<FileVersionModel>> GetWerknemerDossier(int werknemerid, int jaar)
        {
            return await GetDossier(jaar, WerknemerControllerName(werknemerid));
        }

        public async Task<int> GetWerknemerDossierFile(int werknemerid, int jaar, int fileversionid, string filename, int timeout = 0)
        {
            return await GetDossierFile(jaar, fileversionid, filename, timeout, WerknemerControllerName(werknemerid));
        }

        public async Task<string> UnshareFile(int fileVersionModelID, int ownerID, string controllerName = null)
        {
            // Without controllerName the request goes to ~/Mobile/Klant/Unshare. Passing a path
            // such as "Klant/Werkgever/12" sends it under that controller instead.
            var url = $"~/Mobile/{controllerName ?? GetControllerName()}/Unshare";
            var formData = new Dictionary<string, string>() {
                { "token", _token },
                { "fileversionID", $"{fileVersionModelID}" },
                { "ownerID", $"{ownerID}" }
            };
            // The request is sent synchronously, and only reading the response is awaited.
            var response = PerformRequest("POST", url, formData, System.Net.HttpStatusCode.OK);
            return await ReadResponseAsync(response);
        }

        public string BevestigLoonPortaalInlogpoging(string usernameLO, string loginCode)
        {
            // Unlike the other calls, this posts to the services root from
            // TokenProviderBase.ServicesUrl rather than a ~/Mobile path, and it sends no session
            // token.
            var url = $"{TokenProviderBase.ServicesUrl}LoonOnlineLogin";
            var formData = new Dictionary<string, string>()
            {
                { "usernameLO", usernameLO },
                { "loginCode", loginCode }
            };

            var response = PerformRequest("POST", url, formData, System.Net.HttpStatusCode.OK);
            return ReadResponse(response);
        }

        public string BevestigLoonPortaalInlogpoging(LoonPortaalMFANotification mfaModel)
        {
            // Unpacks the notification's Username and LoginCode into the string overload.
            return BevestigLoonPortaalInlogpoging(mfaModel.Username, mfaModel.LoginCode);
        }
    }
}
