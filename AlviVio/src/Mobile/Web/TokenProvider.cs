/*
 * Chooses the base address of the web services and builds the login seed and token request URLs on
 * top of it. The address is set when the type is initialized, and the ServicesUrl setter can later
 * switch it between the test and live addresses. WebTokenProvider appends the LoginToken paths and
 * URL-encodes only the username.
 */
using System;
using System.Web; // HttpUtility
using System.Security.Cryptography;
using System.Text; // encoding

namespace AlviVio.Mobile.Web
{
	/// <summary>
	/// Abstract class to provide methods used to generate all of the Web Service URLs
	/// </summary>
	public abstract class TokenProviderBase
	{
        #region Abstract Methods

        protected TokenProviderBase() { }

        public abstract string BuildRequestSeedUrl(string username);
        public abstract string BuildRequestTokenUrl(string username, string seed, string data);

        #endregion
        #region Private Constants

        protected static class ServicesUrls
        {
            public static readonly string Live = "https://services.example/";
            public static readonly string Test = "https://services-test.example/";
        }
        #endregion
        #region Public Properties

        protected static string _servicesUrl = App.IS_DEBUG_MODE ? TokenProviderBase.ServicesUrls.Test : TokenProviderBase.ServicesUrls.Live;
        /// <summary>
        /// Field initializers run before this body, so a set ALVIVIO_SERVER_URL overrides the debug
        /// choice. A slash is appended, so a value that already ends in / ends up with two.
        /// </summary>
        static TokenProviderBase() { if (Environment.GetEnvironmentVariable("ALVIVIO_SERVER_URL") is string server) _servicesUrl = server + "/"; }

        public static string ServicesUrl {
            get { return _servicesUrl; }
            set {
				// Any value other than test or dev, in any letter case, selects the live address.
				// A custom address can't be set through this setter, and a null value throws
				// NullReferenceException.
				if (value.Equals("test", StringComparison.OrdinalIgnoreCase)
					|| value.Equals("dev", StringComparison.OrdinalIgnoreCase))
				{
					_servicesUrl = ServicesUrls.Test;
				}
				else
				{
					_servicesUrl = ServicesUrls.Live;
				}
			}
        }

        #endregion
    }

    public class WebTokenProvider : TokenProviderBase {
        #region Implemented Methods
        public override string BuildRequestSeedUrl(string username) {
            return _servicesUrl + "LoginToken/RequestSeed?username=" + HttpUtility.UrlEncode(username);
        }

        public override string BuildRequestTokenUrl(string username, string seed, string data){
            return _servicesUrl + "LoginToken/GetToken?username=" + HttpUtility.UrlEncode(username) + "&seed=" + seed + "&data=" + data;
        }

        #endregion
    }
}
