using AlviVio.Utils;
using Newtonsoft.Json;
using System.Web;

namespace AlviVio.Mobile.Web
{
    /// <summary>
    /// Interface for the push registration model class
    /// </summary>
    public interface IPushRegistration
    {
        /// <summary>
        /// Lets iOS and GCM registrations be handled together by their login ID.
        /// </summary>
        int fkLoginID { get; set; } // foreign key
    }

    /// <summary>
    /// Class to contain the details of an iOS push registration from IsoPushRegistration table
    /// </summary>
    public class IosPushregistrationModel : IPushRegistration
    {
        public int fkLoginID { get; set; } // foreign key
        public int IosPushRegistrationID;
        public string DeviceToken;
    }

    /// <summary>
    /// Class to contain the details of a GCM push registration from GcmPushRegistration table
    /// </summary>
    public class GcmPushregistrationModel : IPushRegistration
    {
        public int fkLoginID { get; set; } // foreign key
        public int GcmPushRegistrationID;
        public string RegistrationID;
    }
}
