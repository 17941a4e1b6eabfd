/*
 * Represents a signed-in user of the dossier server and talks to that server on the user's behalf.
 * The static GetAsync logs in with a seed and a salted hash to get a token, loads the account from
 * the dossier server, and builds one of four subclasses based on the account's type number.
 * Instance methods then send that token with each request, covering login history,
 * push-notification registration and dossier files. Each subclass supplies its own controller path
 * segment. The static _dossierUrl is shared by all users and is read when each user is
 * constructed. Disposing a user, or a failed creation, asks the services URL to delete the token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using WebClient = AlviVio.Mobile.Web.WebClient;
using AlviVio.Mobile.Web.Security;
using System.Web;
using System.Threading.Tasks;
using AlviVio.Mobile.Logging;
using System.Net.Http;

namespace AlviVio.Mobile.Web
{
    public abstract partial class AlviVioUser : WebClient, IDisposable
    {
        #region DossierUrl

        /// <summary>
        /// The field initializer runs before the static constructor body, so a value in the
        /// environment variable always wins over this debug-or-live default.
        /// </summary>
        protected static string _dossierUrl = App.IS_DEBUG_MODE ? DossierUrls.Dev : DossierUrls.Live;
        /// <summary>
        /// The pattern match takes the variable only when it is set; an unset variable leaves the
        /// default from the initializer in place.
        /// </summary>
        static AlviVioUser() { if (Environment.GetEnvironmentVariable("ALVIVIO_SERVER_URL") is string server) _dossierUrl = server; }

        protected static class DossierUrls
        {
            public static readonly string Live = "https://portal.payroll-files.example";
            public static readonly string Staging = "https://staging.payroll-files.example";
            public static readonly string Test = "https://test.payroll-files.example";
            public static readonly string Dev = "https://dev.payroll-files.example";
        }

        /// <summary>
        /// The getter returns a full URL, but the setter takes a keyword, so get and set are not
        /// symmetric. Setting "dev" and then reading gives the dev URL, not "dev". A URL taken from
        /// the environment variable cannot be restored through this setter. Users that already
        /// exist keep the URL they were built with.
        /// </summary>
        public static string DossierUrl
        {
            get => _dossierUrl;
            set
            {
                // Keywords are matched case-insensitively, so "Staging" selects staging. Any other
                // string, such as "prod", falls through to Live. A null value throws at this call.
                if (value.Equals("dev", StringComparison.OrdinalIgnoreCase))
                {
                    _dossierUrl = DossierUrls.Dev;
                }
                else if (value.Equals("test", StringComparison.OrdinalIgnoreCase))
                {
                    _dossierUrl = DossierUrls.Test;
                }
                else if (value.Equals("staging", StringComparison.OrdinalIgnoreCase))
                {
                    _dossierUrl = DossierUrls.Staging;
                }
                else
                {
                    _dossierUrl = DossierUrls.Live;
                }
            }
        }

        #endregion

        #region UpdateDeviceToken
        /// <summary>
        /// This static method does not go through the base WebClient; it uses its own HttpClient
        /// with a 10-second timeout. The server replies with "=" followed by a number, so "=3"
        /// returns 3. Any other reply, or any exception (timeout, network failure, or an unparsable
        /// number after "="), is logged and returns -1.
        /// </summary>
        public static async Task<int> UpdateDeviceIDs(string oldDeviceID, string newDeviceID, string OS)
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>(2);
                keyValues.Add(new KeyValuePair<string, string>("oldDeviceID", oldDeviceID));
                keyValues.Add(new KeyValuePair<string, string>("newDeviceID", newDeviceID));
                keyValues.Add(new KeyValuePair<string, string>("OS", OS));

                FormUrlEncodedContent form = new FormUrlEncodedContent(keyValues);

                httpclient.Timeout = new TimeSpan(0, 0, 10);
                // The route is built from the current DossierUrl at call time, not from a user
                // instance.
                HttpResponseMessage postresult = await httpclient.PostAsync(DossierUrl + "/Mobile/Apparaat/UpdateID", form);
                string result = await postresult.Content.ReadAsStringAsync();
                if (result.StartsWith("="))
                {
                    return Int32.Parse(result.Substring(1));
                }
                else return -1;
            }
            catch (Exception ex)
            {
                Log.WriteLine(ex.Message, ex.StackTrace);
                return -1;
            }
        }
        #endregion
        /// <summary>
        /// The current _dossierUrl is passed to the base WebClient here, so every request this
        /// instance makes goes to the server chosen at construction time.
        /// </summary>
        protected AlviVioUser(UserType userType, int loginId, int id, string naam, string username, string token, TokenProviderBase tokenProvider, bool OTP) : base(_dossierUrl)
        {
            _userType = userType;
            _loginId = loginId;
            _id = id;
            _naam = naam;
            _userName = username;
            _token = token;
            _tokenProvider = tokenProvider;
            _OTP = OTP;
        }

        #region Members and properties

        protected UserType _userType;
        protected int _loginId;
        protected int _id;
        protected string _naam;
        protected string _userName;
        protected string _token;
        protected TokenProviderBase _tokenProvider;
        private bool _OTP;

        public UserType UserType { get { return _userType; } }
        public int LoginId { get { return _loginId; } }
        public int Id { get { return _id; } }
        public string Naam { get { return _naam; } }
        public string UserName { get { return _userName; } }
        public bool Uses2FA { get { return _OTP; } }
        public string Token { get { return _token; } }

        #endregion

        /// <summary>
        /// Each subclass returns the path segment used in the "~/Mobile/{controller}/..." dossier
        /// routes below. Callers of the dossier methods can override it with controllerName.
        /// </summary>
        protected abstract string GetControllerName();


        #region Well defined services
        /// <summary>
        /// Sends the token and login id as parameters and deserializes the reply as a JSON array of
        /// events.
        /// </summary>
        public List<ProfielGeschiedenisEvent> GetLoginEvents()
        {
            HttpWebResponse response = PerformRequest("GET", "~/Mobile/User/LoginEvents",
                new Dictionary<string, string>
                {
                    { "token", _token },
                    { "loginID", LoginId.ToString() }
                });
            string contents = ReadResponse(response);
            return Deserialize<List<ProfielGeschiedenisEvent>>(contents);
        }

        public string SyncDeviceTokens(string os, string oldDeviceToken, string newDeviceToken)
        {
            // Identical tokens skip the request and return "=OK", the same shape as a server
            // success reply. A null oldDeviceToken throws here.
            if (oldDeviceToken.Equals(newDeviceToken))
                return "=OK";

            HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/UpdateDeviceIDs",
                new Dictionary<string, string>
                {
                    { "token", _token },
                    { "OS", os },
                    { "oldDeviceID", oldDeviceToken },
                    { "newDeviceID", newDeviceToken }
                });
            string contents = ReadResponse(response);
            return contents;
        }

        public string RequestPushNotification(string os)
        {
            HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/RequestTestNotification",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "OS", os },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return contents;
        }

        /// <summary>
        /// Returns true only when the server's reply text begins with "=OK"; any other reply gives
        /// false.
        /// </summary>
        public bool RemoveAllUserNotifications()
        {
            HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/UnregisterUserForNotifications",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return contents.StartsWith("=OK");
        }

        /// <summary>
        /// Parses replies of the form "=n", so "=5" returns 5 and a reply without "=" returns -1.
        /// Text after "=" that is not a number throws FormatException, because there is no try
        /// here.
        /// </summary>
        public int GetRegistratiesVoorGebruiker()
        {
            HttpWebResponse response = PerformRequest("GET", "~/Mobile/User/RegistrationsForUser",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            if (contents.StartsWith("="))
                return int.Parse(contents.Substring(1));
            else return -1;
        }

        /// <summary>
        /// Register and unregister use the same route and differ only in the HTTP verb (POST here,
        /// DELETE below).
        /// </summary>
        public IosPushregistrationModel RegisterForIosPushNotifications(string devicetoken)
        {
            HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/IosPushregistration",
                new Dictionary<string, string>
                {
                    { "token", _token },
                    { "devicetoken", devicetoken },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return Deserialize<IosPushregistrationModel>(contents);
        }

        public IosPushregistrationModel UnregisterForIosPushNotifications(string devicetoken)
        {
            HttpWebResponse response = PerformRequest("DELETE", "~/Mobile/User/IosPushregistration",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "devicetoken", devicetoken },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return Deserialize<IosPushregistrationModel>(contents);
        }

        /// <summary>
        /// Uses the same route as RemoveAllUserNotifications but with DELETE instead of POST, and
        /// returns the raw reply text without checking it.
        /// </summary>
        public string UnregisterAllNotifications()
        {
            HttpWebResponse response = PerformRequest("DELETE", "~/Mobile/User/UnregisterUserForNotifications",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return contents;
        }

        public GcmPushregistrationModel RegisterForGcmPushNotifications(string registrationid)
        {
            HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/GcmPushregistration",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "registrationID", registrationid },
                    { "username", _userName }
                });
            string contents = ReadResponse(response);
            return Deserialize<GcmPushregistrationModel>(contents);
        }

        public GcmPushregistrationModel UnregisterForGcmPushNotifications(string registrationid)
        {
            HttpWebResponse response = PerformRequest("DELETE", "~/Mobile/User/GcmPushregistration",
                new Dictionary<string, string>{
                    { "token", _token },
                        { "registrationid", registrationid },
                        { "username", _userName }
                });
            string contents = ReadResponse(response);
            return Deserialize<GcmPushregistrationModel>(contents);
        }

        /// <summary>
        /// ConfigureAwait(false) lets the continuation run off the caller's synchronization
        /// context. Without it, the blocking Get wrappers could stall when called on a UI thread.
        /// </summary>
        public async Task<List<FileVersionModel>> GetDossier(int jaar, string controllerName = null)
        {
            HttpWebResponse response = await PerformRequestAsync("GET", "~/Mobile/" + (controllerName ?? GetControllerName()) + "/Dossier",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "jaar", Convert.ToString(jaar) }
                }).ConfigureAwait(false);
            string result = await ReadResponseAsync(response).ConfigureAwait(false);
            return Deserialize<List<FileVersionModel>>(result);
        }

        /// <summary>
        /// content=true requests the file body, which is streamed straight to disk by the
        /// platform's ILocalFileProvider. The return value is the saved file's size read back from
        /// disk, cast to int. CacheFilePath is evaluated only after the request has been sent, so a
        /// file name that leaves the documents folder fails after the download has started.
        /// </summary>
        public async Task<int> GetDossierFile(int jaar, int fileversionid, string filename, int timeout = 0, string controllerName = null)
        {
            HttpWebResponse response = await PerformRequestAsync("GET", string.Format("~/Mobile/{0}/Dossier/{1}", controllerName ?? GetControllerName(), fileversionid),
                new Dictionary<string, string>{
                    { "token", _token },
                    { "jaar", Convert.ToString(jaar) },
                    { "content", "true" }
                }, timeout: timeout).ConfigureAwait(false);
            var pad = await Xamarin.Forms.DependencyService.Get<Interfaces.ILocalFileProvider>().SaveFileToDisk(response.GetResponseStream(), CacheFilePath(filename)).ConfigureAwait(false);
            return (int)new FileInfo(pad).Length;
        }

        public async Task<FileVersionModel> GetDossierFileInfo(int fileversionid, int timeout = 0, string controllerName = null)
        {
            // With content=false the server returns only metadata. All parameters here are in the
            // URL itself, so null is passed as the parameter dictionary.
            HttpWebResponse response = await PerformRequestAsync("GET", $"~/Mobile/{controllerName ?? GetControllerName()}/Dossier/{fileversionid}?token={_token}&content=false", null, timeout: timeout).ConfigureAwait(false);
            string result = await ReadResponseAsync(response).ConfigureAwait(false);
            return Deserialize<FileVersionModel>(result);
        }

        /// <summary>
        /// The quoted '-' and ':' in the date format are literal characters, so the separators do
        /// not depend on the current culture. The file is Base64-encoded: every 3 bytes become 4
        /// characters, so a 300 KB file is sent as roughly 400 KB of text.
        /// </summary>
        public async Task<UploadResultModel> UploadDossierFile(int jaar, string filename, DateTime fileDateTime, byte[] contents, int timeout = 0, string controllerName = null)
        {
            HttpWebResponse response = await PerformRequestAsync("POST", "~/Mobile/" + (controllerName ?? GetControllerName()) + "/Dossier",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "jaar", Convert.ToString(jaar) },
                    { "naam", filename },
                    { "datumTijd", fileDateTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss") },
                    { "contents", Convert.ToBase64String(contents) }
                }, timeout: timeout).ConfigureAwait(false);
            string result = await ReadResponseAsync(response).ConfigureAwait(false);
            return Deserialize<UploadResultModel>(result);
        }

        /// <summary>
        /// Always uses the subclass controller and has no controllerName override. The reply is
        /// read but its content is discarded.
        /// </summary>
        public void MarkFileAsRead(int fileversionid)
        {
            HttpWebResponse response = PerformRequest("PUT", "~/Mobile/" + GetControllerName() + "/MarkFileAsRead",
                new Dictionary<string, string>{
                    { "token", _token },
                    { "fileversionid", Convert.ToString(fileversionid) }
                });
            ReadResponse(response);
        }

        /// <summary>
        /// The request is awaited, but the reply is read synchronously with ReadResponse.
        /// </summary>
        public async Task<string> DeleteFile(int fileId)
        {
            HttpWebResponse response = await PerformRequestAsync("DELETE", "~/Mobile/" + GetControllerName() + "/Dossier",
                new Dictionary<string, string>{
                { "token", _token },
                { "id", Convert.ToString(fileId) }
                }).ConfigureAwait(false);

            return ReadResponse(response);
        }

        /// <summary>
        /// Wraps Json.NET with default settings and no type information, so concrete subclasses
        /// cannot be restored from JSON.
        /// </summary>
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string Serialize<T>(T obj) => JsonConvert.SerializeObject(obj);

        #endregion

        /// <summary>
        /// _token is cleared after deletion, so a second call (for example, from Dispose after an
        /// earlier call) sends nothing.
        /// </summary>
        protected void DeleteToken()
        {
            if (_token != null) // token might not have been retrieved yet
            {
                DeleteToken(UserName, _token);
                _token = null;
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its errors. Each of the
        /// two steps has its own try, so token deletion is still attempted when the logout request
        /// fails. _token is left set afterwards, so a later Dispose sends a second delete for the
        /// same token.
        /// </summary>
        public async void Logout()
        {
            try
            {
                // Fire and forget
                HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/Logout",
                    new Dictionary<string, string>{
                        { "token", _token },
                        { "loginID", string.Format("{0}",LoginId) }
                    });
                await ReadResponseAsync(response);
            }
            catch (Exception e)
            {
                Log.WriteLine(e.Message, e.StackTrace);
            }

            try
            {
                DeleteToken(UserName, Token);
            }
            catch (Exception e)
            {
                Log.WriteLine(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// The request itself is made synchronously; only reading the reply is awaited. On failure
        /// the exception message is returned with a leading "*", so callers must tell these results
        /// apart from server replies by that first character.
        /// </summary>
        public async Task<string> EenmaligeCode(string otpcode)
        {
            try
            {
                HttpWebResponse response = PerformRequest("POST", "~/Mobile/User/EenmaligeCode",
                    new Dictionary<string, string>{
                        { "token", _token },
                        { "otpcode", otpcode },
                        { "username", _userName }
                    });
                return await ReadResponseAsync(response);
            }
            catch (Exception e)
            {
                Log.WriteLine(e.Message, e.StackTrace);
                return $"*{e.Message}";
            }
        }

        /// <summary>
        /// Uses a new WebClient on the services URL, so it can run without a user instance, as
        /// GetAsync needs when construction fails. The username is URL-encoded. Any exception is
        /// logged and swallowed, so token cleanup never throws to its callers.
        /// </summary>
        protected static void DeleteToken(string username, string token)
        {
            WebClient webClient = new WebClient(TokenProviderBase.ServicesUrl);
            try
            {
                webClient.ParseResponse(
                        webClient.ReadResponse(
                            webClient.PerformRequest(
                                "GET",
                                TokenProviderBase.ServicesUrl + "LoginToken/DeleteToken?username=" + HttpUtility.UrlEncode(username) + "&token=" + token)), "Failed to delete token: {0}");
            }
            catch (Exception e)
            {
                Log.WriteLine("Unexpected response deleting token: " + e.Message);
            }
        }

        #region IDisposable

        /// <summary>
        /// The token is deleted only on the first call, and only when disposing is true. The flag
        /// is set afterwards, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    DeleteToken();
                }
            }
            isDisposed = true;
        }

        private bool isDisposed;

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Tells the runtime that no finalizer needs to run for this object, since cleanup has
            // already happened.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Blocks on GetAsync, then rethrows the inner exception so callers see the login error
        /// itself rather than an AggregateException.
        /// </summary>
        public static AlviVioUser Get(String username, String password, UserType expectedUserType = UserType.Auto, TokenProviderBase tokenProvider = null)
        {
            try
            {
                return GetAsync(username, password, expectedUserType, tokenProvider).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Generates a token, and with this token requests the AlviVioUser- object of type filtered by expectedUserType
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        /// <param name="expectedUserType">the type the end user wants to cast the user to</param>
        /// <param name="tokenProvider">the provider that builds the seed and token request urls</param>
        /// <returns>A AlviVioUser, independent of expectedUserType</returns>
        public static async Task<AlviVioUser> GetAsync(String username, String password, UserType expectedUserType = UserType.Auto, TokenProviderBase tokenProvider = null)
        {
            // When no provider is given, WebTokenProvider builds the seed and token URLs.
            if (tokenProvider == null) tokenProvider = new WebTokenProvider();
            WebClient wc = new WebClient(TokenProviderBase.ServicesUrl);

            // A fresh GUID makes each seed request's query string different from earlier ones.
            string nocache = Guid.NewGuid().ToString();
            HttpWebResponse response = await wc.PerformRequestAsync("GET", tokenProvider.BuildRequestSeedUrl(username), new Dictionary<string, string> { { "nocache", nocache } }).ConfigureAwait(false);
            string result = await wc.ReadResponseAsync(response).ConfigureAwait(false);
            // ParseResponse is given a format string so that a failed step is reported with its
            // own message, here for the seed and below for the token.
            string seed = wc.ParseResponse(result, "Failed to get seed: {0}");

            // The server's seed is split into two salts: one applied to the password and one to
            // that first hash.
            HashedPassword.SplitSeed(seed, out byte[] pwdSalt, out byte[] serverSalt);

            // request hashtoken using sha(PasswordSalt + sha(ServerSalt + sha(plaintextpwd + PwdSalt))) 
            byte[] clientHash = HashedPassword.CreateSaltedHash(pwdSalt, password);
            // Only the twice-salted hash is sent in clientData; the password itself never leaves
            // the device in this method.
            string clientData = HashedPassword.HashToString(HashedPassword.CreateSaltedHash(serverSalt, clientHash));
            // The token request carries the original seed back together with the hash computed
            // from it.
            response = await wc.PerformRequestAsync("GET", tokenProvider.BuildRequestTokenUrl(username, seed, clientData)).ConfigureAwait(false);
            result = await wc.ReadResponseAsync(response).ConfigureAwait(false);
            string token = wc.ParseResponse(result, "Failed to get token: {0}");
            Log.WriteLine("Token received");

            // singleton creation is serverside. no inheritance in JSON!
            WebClient wc3 = new WebClient(_dossierUrl);
            
            // The username is URL-encoded, but the token is appended as received.
            response = await wc3.PerformRequestAsync("GET", "~/Mobile/User?token=" + token + "&username=" + HttpUtility.UrlEncode(username)).ConfigureAwait(false);
            string accountJson = wc3.ReadResponse(response);
            
            // Starting at null lets the catch tell whether a user object, which owns the token,
            // was already built.
            AlviVioUser user = null;
            try
            {
                TempAlviVioAccount account = JsonConvert.DeserializeObject<TempAlviVioAccount>(accountJson);
                // The server sends the type as an integer; a number with no matching case below
                // reaches the default branch and throws.
                UserType type = (UserType)account.Type;
                int id = account.ID;
                int loginid = account.LoginId;
                string naam = account.Naam;
                Log.WriteLine($"Created {type} with Id={id}, LoginId={loginid}, Naam={naam}");

                // TypeSafety check: does application expect another user type?
                if (expectedUserType != UserType.Auto && type != expectedUserType)
                {
                    // Throwing here, while user is still null, routes cleanup through the static
                    // token delete in the catch.
                    throw new ApplicationException($"User type mismatch. Expected {expectedUserType}, actual {type}");
                }

                // Each user type maps to one concrete subclass built from the same account fields;
                // the subclass then uses its own controller name for dossier calls.
                switch (type)
                {
                    case UserType.Werknemer:
                        user = new AlviVioWerknemer(loginid, id, naam, username, token, tokenProvider, account.OTP);
                        break;
                    case UserType.Werkgever:
                        user = new AlviVioWerkgever(loginid, id, naam, username, token, tokenProvider, account.OTP);
                        break;
                    case UserType.Klant:
                        user = new AlviVioKlant(loginid, id, naam, username, token, tokenProvider, account.OTP);
                        break;
                    case UserType.Administrator:
                        user = new AlviVioAdministrator(loginid, id, naam, username, token, tokenProvider, account.OTP);
                        break;
                    default:
                        throw new ApplicationException($"Unknown user type: {type}");
                }
                // Guards against a subclass whose UserType differs from the type it was built for.
                // Because user is already set, the catch disposes it.
                if (user.UserType != type)
                {
                    throw new ApplicationException($"Internal error: user type should be {user.UserType}, is {type}");
                }
                return user;
            }
            catch (Exception e)
            {
                // Either way the freshly issued token is deleted before the exception propagates,
                // so a failed login does not leave a live token behind.
                if (user != null)
                {
                    Log.WriteLine("Disposing user because user creation failed: " + e.Message);
                    user.Dispose(); // => it cleans up the token
                }
                else
                {
                    Log.WriteLine("Cleaning up token because user creation failed: " + e.Message);
                    DeleteToken(username, token);
                }
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// A blocking wrapper for the typed GetAsync, unwrapping the AggregateException in the same
        /// way as the untyped Get.
        /// </summary>
        public static T Get<T>(String username, String password, UserType expectedUserType = UserType.Auto, TokenProviderBase tokenProvider = null) where T : AlviVioUser
        {
            try
            {
                return GetAsync<T>(username, password, expectedUserType, tokenProvider).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        public static async Task<T> GetAsync<T>(String username, String password, UserType expectedUserType = UserType.Auto, TokenProviderBase tokenProvider = null) where T : AlviVioUser
        {
            AlviVioUser user = null;
            try
            {
                user = await AlviVioUser.GetAsync(username, password, expectedUserType, tokenProvider).ConfigureAwait(false);
                // The as-cast yields null when the built subclass is not T. For example, asking
                // for AlviVioKlant when the server returns an employee account throws here, and
                // the catch disposes that user.
                if (user as T == null)
                {
                    throw new ApplicationException("Cannot convert " + user.GetType().Name + " to " + typeof(T).Name);
                }
                return user as T;
            }
            catch (Exception e)
            {
                // User is still null when the untyped GetAsync itself threw; that method has
                // already cleaned up its token, so nothing is disposed here.
                if (user != null)
                {
                    Log.WriteLine("Disposing user because user creation with type failed: " + e.Message);
                    user.Dispose(); // => it cleans up the token
                }
                throw;
            }
        }
        #endregion

        #region File Paths

        /// <summary>
        /// Both overloads resolve a name inside the device's documents folder and go through the
        /// same containment check.
        /// </summary>
        public static string CacheFilePath(string filename)
        {
            return CombineInDocumentsFolder(filename);
        }

        public static string CacheFilePath(FileVersionModel fvm)
        {
            return CombineInDocumentsFolder(fvm.Naam);
        }

        /// <summary>
        /// Rejects names that resolve outside the documents folder. With a folder of "/docs",
        /// "../x.pdf" resolves to "/x.pdf" and throws. A rooted name such as "/etc/a" replaces the
        /// folder in Path.Combine and is rejected too.
        /// </summary>
        private static string CombineInDocumentsFolder(string filename)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string path = Path.Combine(folder, filename);
            // An empty folder path is replaced by "." so that GetFullPath receives a valid
            // argument, which makes the check resolve against the current directory.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string separator = Path.DirectorySeparatorChar.ToString();
            // The trailing separator ensures a sibling such as "/docs2/a" does not pass the prefix
            // test for "/docs".
            string prefix = baseFull.EndsWith(separator, StringComparison.Ordinal) ? baseFull : baseFull + separator;
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("File name must refer to a file inside the documents folder", nameof(filename));
            }
            // The combined path is returned as built, not the normalized full path used for the
            // check.
            return path;
        }

        #endregion
        #region Temp account

        //temporary variables used only in the User Get method
        private class TempAlviVioAccount
        {
            /// <summary>
            /// Json.NET fills these public fields from matching JSON property names; Type holds the
            /// integer that GetAsync casts to UserType.
            /// </summary>
            public int Type;
            public int ID;
            public int LoginId;
            public string Naam;
            public bool OTP;

        }
        #endregion
    }
}
