/*
 * Calls a remote script-executing web service over one shared HttpClient. Most calls go through
 * GetJsonAsyncPost. It posts a form holding the script name, the token and the JSON-serialized
 * arguments, and Deserialize turns the reply text into a PSDataResult. String arguments are quoted
 * by PSSave first. BevestigInlogPoging is the exception: it posts plain form fields to a different
 * URL and returns the raw reply. Each public call logs any failure and rethrows it wrapped in a
 * new Exception whose message is Dutch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlviVio.Mobile.Web;
using Newtonsoft.Json;
using AlviVio.Mobile.Logging;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using AlviVio.Models;

namespace LoonPortaal
{
    public class LoonPortaalWebClient
    {
        private readonly HttpClient httpClient;

        private static readonly string _servicesUrl = Environment.GetEnvironmentVariable("ALVIVIO_SERVER_URL") is string server ? server + "/psdata" : "https://services-test.example/psdata";
        private const string loonPortaalToken = "YOUR_API_TOKEN";
        private const string passPhrase = "YOUR_PASSPHRASE";
        /// <summary>
        /// ValidateUser encrypts with passPhrase, salt and initVector together. initVector must be
        /// 16 UTF-8 bytes long.
        /// </summary>
        private const string salt = "YOUR_SALT";
        private const string initVector = "YOUR_INIT_VECTOR";
        /// <summary>
        /// 10 seconds. This is the client Timeout, and BevestigInlogPoging also applies it per
        /// request.
        /// </summary>
        private readonly TimeSpan defaultTimeout = new TimeSpan(0, 0, 10);

        public LoonPortaalWebClient()
        {
            httpClient = new HttpClient
            {
                BaseAddress = new Uri(_servicesUrl),
                Timeout = defaultTimeout
            };

            // Every request sends the header "Authorization: token <value>". GetJsonAsyncPost
            // sends the same token again in the form body.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("token", loonPortaalToken);
        }

        public async Task<bool> ValidateUser(string username, string password)
        {

            try
            {
                // The password is sent as Base64 ciphertext.
                string encryptedPassword = Encryptor.EncryptString(password, passPhrase, salt, initVector);
                string json = await GetJsonAsyncPost("ValidateUserSecure", new
                {
                    Username = PSSave(username),
                    EncryptedPassword = PSSave(encryptedPassword)
                }
                );
               
                // If the reply lacks Status, it stays null and Equals throws, which the catch
                // below wraps.
                PSDataResult<List<string>> list = Deserialize<PSDataResult<List<string>>>(json);

                // Only a Status of "OK" with a non-null, non-empty Data list counts as valid.
                // Every other reply returns false.
                if (list.Status.Equals("OK"))
                {
                    if (list.Data != null)
                    {
                        if (list.Data.Count > 0)
                            return true;
                    }
                }

                return false;
            }
            catch (Exception ew)
            {
                Log.WriteLine(ew.Message, ew.StackTrace);
                throw new Exception("Er is iets fout gegaan bij het valideren van een gebruiker", ew);
            }

        }

        public async Task<PSDataResult<string>> RegisterUser(string username, string deviceToken, string OS, string deviceDescription)
        {
            try
            {
                // The comparison is case-sensitive, so any OS other than exactly "iOS" registers
                // as Android.
                string script = OS.Equals("iOS") ? "RegisterIosDevice" : "RegisterAndroidDevice";
                string json = await GetJsonAsyncPost(script, new {
                    gebruikersnaam = PSSave(username),
                    deviceToken = PSSave(deviceToken),
                    deviceNaam = PSSave(deviceDescription)
                } );
                
                return Deserialize<PSDataResult<string>>(json);
            }
            catch (Exception ew)
            {
                Log.WriteLine(ew.Message, ew.StackTrace);
                throw new Exception("Er is iets fout gegaan bij het registreren", ew);
            }
        }

        public async Task<PSDataResult<string>> UnregisterUser(string username)
        {
            try
            {
                string json = await GetJsonAsyncPost("devtest", new {
                    gebruikersnaam = PSSave(username)
                });
                
                PSDataResult<string> rslt = Deserialize<PSDataResult<string>>(json);
                // PSDataResult is a struct, so this changes the local copy that is then returned.
                rslt.Data = "LET OP: NOG NIET GEIMPLEMENTEERD!! \n\n" + rslt.Data;
                return rslt;
            }
            catch (Exception ew)
            {
                Log.WriteLine(ew.Message, ew.StackTrace);
                throw new Exception("Er is iets fout gegaan bij het ontregistreren", ew);
            }
        }

        public async Task<PSDataResult<string>> UpdateToken(string oldToken, string newToken, string OS)
        {
            // Unlike RegisterUser, this check ignores case. For any non-Android OS, no request is
            // made and a local "OK" result is returned.
            if (OS.Equals("Android", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    string json = await GetJsonAsyncPost("UpdateDeviceToken", new {
                        OldToken = PSSave(oldToken),
                        NewToken = PSSave(newToken)
                    });
                    
                    PSDataResult<string> rslt = Deserialize<PSDataResult<string>>(json);
                    rslt.Data = "LET OP: NOG NIET GEIMPLEMENTEERD!! \n\n" + rslt.Data;
                    return rslt;
                }
                catch (Exception ew)
                {
                    Log.WriteLine(ew.Message, ew.StackTrace);
                    throw new Exception("Er is iets fout gegaan bij het registreren", ew);
                }
            }

            return new PSDataResult<string>("OK", "Niet nodig om te updaten");
        }

        /// <summary>
        /// BevestigInlogPoging 
        /// </summary>
        /// <returns>resultcode</returns>
        public async Task<string> BevestigInlogPoging(string username, string loginCode)
        {
            try
            {
                System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>(2) {
                    { "usernameLO", username },
                    { "loginCode", loginCode  }
                };

                // Posted as ordinary form fields, not through the script executor.
                FormUrlEncodedContent content = new FormUrlEncodedContent(values);
                // The timeout is given per request: the client's Timeout can't change after its first request.
                using var timeout = new CancellationTokenSource(defaultTimeout);
                // "LoonOnlineLogin" is appended directly, so ServicesUrl must already end with a
                // separator. The body is returned whatever the HTTP status code.
                string result = await (await httpClient.
                    PostAsync(TokenProviderBase.ServicesUrl + "LoonOnlineLogin", content, timeout.Token))
                    .Content.ReadAsStringAsync();

                return result;
            }
            catch (Exception ew)
            {
                Log.WriteLine(ew.Message, ew.StackTrace);
                throw new Exception("Er is iets fout gegaan bij het bevestigen van uw inlogpoging", ew);
            }
        }

        public async Task<PSDataResult<string>> PostQueryResult(string username, string code, int result)
        {
            try
            {
                string json = await GetJsonAsyncPost("SetPushQueryResult", new
                {
                    Username = PSSave(username),
                    UUID = PSSave(code),
                    QueryResult = PSSave(result)
                });

                return Deserialize<PSDataResult<string>>(json);
            }
            catch (Exception ew)
            {
                Log.WriteLine("Er is iets fout gegaan bij PostQueryResult", ew.Message, ew.StackTrace);
                throw new Exception("Er is iets fout gegaan bij PostQueryResult", ew);
            }

        }

        /// <summary>
        /// Posts a request to the script executor url and returns the resulting string in a task
        /// </summary>
        /// <param name="script">Name of the script that is to be executed</param>
        /// <param name="jsonArguments">Json structured arguments to pass to the script (these are read as JObject at their entry point)</param>
        /// <returns>Task that results into the string that was retuned by the executor of the script</returns>
        protected async Task<string> GetJsonAsyncPost(string script, object jsonArguments)
        {
            // The arguments object becomes one JSON string in the "Arguments" field.
            var values = new List<KeyValuePair<string, string>>(3) {
                new KeyValuePair<string, string>("Script", script),
                new KeyValuePair<string, string>("Token", loonPortaalToken),
                new KeyValuePair<string, string>("Arguments", Serialize(jsonArguments))
            };
            
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            // No HTTP status check is made here. The client Timeout cancels the request after 10
            // seconds, and the caller's catch wraps that error.
            string result = await (await httpClient.PostAsync(_servicesUrl, content)).Content.ReadAsStringAsync();

            return result;
        }

        public string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Deserializes a json string return from the script executor
        /// </summary>
        /// <typeparam name="T">Type of returned content</typeparam>
        /// <param name="json">json string to deserialize</param>
        /// <returns>Object T</returns>
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        private string PSSave(string val)
        {
            // Wraps the value in single quotes and turns any inner single quote into a double
            // quote, so a'b becomes 'a"b'. val must not be null.
            return "'" + val.Replace("'", "\"") + "'";
        }

        private string PSSave(int val)
        {
            // Formats with the current culture, so under a Dutch culture a double 1.5 becomes
            // "1,5" and a bool becomes "True" or "False".
            return String.Format("{0}", val);
        }

        private string PSSave(double val)
        {
            return String.Format("{0}", val);
        }

        private string PSSave(float val)
        {
            return String.Format("{0}", val);
        }

        private string PSSave(char val)
        {
            return String.Format("{0}", val);
        }

        private string PSSave(byte val)
        {
            return String.Format("{0}", val);
        }

        private string PSSave(bool val)
        {
            return String.Format("{0}", val);
        }
    }
    
    /// <summary>
    /// Reply shape from the script executor, where "OK" in Status marks success. As a struct, its
    /// default has a null Status and default Data.
    /// </summary>
    public struct PSDataResult<RsltType>
    {
        public string Status;
        public RsltType Data;

        public PSDataResult(string status, RsltType data)
        {
            Status = status;
            Data = data;
        }
    }
}
