/*
 * Holds one user's login preferences: the chosen login type, the device token, a stored secret
 * derived from a code, and a format version. SetGeheim and CheckGeheim rely on the inherited
 * EncryptPassword and DecryptPassword. Update brings stored settings in line with a new device
 * token and the current version.
 */
using System;
using AlviVio.Models;
using Newtonsoft.Json;

namespace LoonPortaal
{
    public class LoonPortaalLoginSettings : LocalEncryptingModal
    {
        public static readonly int CURRENT_VERSION_NUMBER = 1;
        public UserInlogType InlogType;
        public string DeviceToken;
        public string Geheim;
        public string DeviceDescription { get; set; }
        public string Gebruikersnaam { get; set; }

        /// <summary>
        /// Computed display text that is kept out of the JSON. Geen, and any type not listed, falls
        /// through to the last text.
        /// </summary>
        [JsonIgnore]
        public string InlogTypeStr =>
            InlogType == UserInlogType.FaceID ? "FaceID of TouchID" :
            InlogType == UserInlogType.PINCode ? "PINcode" :
            InlogType == UserInlogType.Wachtwoord ? "Wachtwoord" :
            "Moet nog ingesteld worden!";

        public static readonly int MAX_AANTAL_LOGIN_POGINGEN = 5;

        /// <summary>
        /// Settings stored with an older number are raised to CURRENT_VERSION_NUMBER by Update.
        /// </summary>
        public int Versienummer = CURRENT_VERSION_NUMBER;

        public LoonPortaalLoginSettings(string gebruikersnaam, string deviceID, string deviceDescription)
        {
            Gebruikersnaam = gebruikersnaam;
            DeviceToken = deviceID;
            InlogType = UserInlogType.Geen;
            DeviceDescription = deviceDescription;
            Geheim = "";
            Versienummer = CURRENT_VERSION_NUMBER;
        }

        public void SetGeheim(string code)
        {
            // The username is encrypted with the code, so the code itself is never stored.
            Geheim = EncryptPassword(Gebruikersnaam, code);
        }

        public bool CheckGeheim(string code)
        {
            // A code matches only when decrypting Geheim with it gives back the username.
            return DecryptPassword(Geheim, code).Equals(Gebruikersnaam);
        }

        public static string GetSecureStorageKeyForUser(string gebruikersnaam)
        {
            // For example, "jan" gives "jan-LoonOnline-PUSH".
            return gebruikersnaam + "-LoonOnline-PUSH";
        }

        public static bool Update(LoonPortaalLoginSettings prefs, string deviceToken)
        {
            bool changes = false;
            // deviceToken must not be null, because Equals is called on it.
            if (!deviceToken.Equals(prefs.DeviceToken))
            {
                prefs.DeviceToken = deviceToken;
                changes = true;
                // For FaceID the secret is keyed by the device token, so it must be rebuilt when
                // the token changes. Otherwise CheckGeheim with the new token would fail.
                if (prefs.InlogType == UserInlogType.FaceID)
                {
                    prefs.SetGeheim(deviceToken);
                }
            }

            if (prefs.Versienummer < CURRENT_VERSION_NUMBER)
            {
                prefs.Versienummer = CURRENT_VERSION_NUMBER;
                changes = true;
            }

            return changes;
        }
    }
}
