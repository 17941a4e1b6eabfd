using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace AlviVio.Models
{
	/// <summary>
	/// Een gebruiker die op dit toestel onthouden is. Wachtwoord is versleuteld met de pincode, of
	/// voor FaceID met het device id (tot ModelVersion 2 het push token). Alle gebruikers staan
	/// samen als JSON in de SecureStorage.
	/// </summary>
	public class LocalPincodeModel : LocalEncryptingModal
	{
		public static readonly int AantalCijfers = 6;
		static readonly int HUIDIGE_MODEL_VERSIE = 2;
		static readonly string SECURE_STORAGE_KEY = "MLD-PINCODE-GEBRUIKERS";

		public string Gebruikersnaam { get; set; }
		public string Wachtwoord { get; set; }
		public UserInlogType LoginType { get; set; }
		public DateTime LastLogin { get; set; }
		public int ModelVersion { get; set; }

		public async Task<string> GetPassword(string code)
		{
			return DecryptPassword(Wachtwoord, code);
		}

		/// <summary>
		/// Brengt een ouder model naar de huidige versie: FaceID-wachtwoorden worden opnieuw versleuteld met deviceID.
		/// </summary>
		public void VersionUpdate(string wachtwoord, string deviceID)
		{
			if (ModelVersion >= HUIDIGE_MODEL_VERSIE) return;
			if (LoginType == UserInlogType.FaceID) Wachtwoord = EncryptPassword(wachtwoord, deviceID);
			ModelVersion = HUIDIGE_MODEL_VERSIE;
		}

		public static async Task<List<LocalPincodeModel>> GetUsers()
		{
			var json = await SecureStorage.GetAsync(SECURE_STORAGE_KEY);
			return string.IsNullOrEmpty(json) ? new List<LocalPincodeModel>() : JsonConvert.DeserializeObject<List<LocalPincodeModel>>(json);
		}

		static void SaveUsers(List<LocalPincodeModel> users)
		{
			SecureStorage.SetAsync(SECURE_STORAGE_KEY, JsonConvert.SerializeObject(users)).Wait();
		}

		/// <summary>
		/// Bewaart de gebruiker met zijn wachtwoord (nog onversleuteld in Wachtwoord) versleuteld met code.
		/// </summary>
		public static void AddUser(LocalPincodeModel user, string code)
		{
			user.Wachtwoord = EncryptPassword(user.Wachtwoord, code);
			user.ModelVersion = HUIDIGE_MODEL_VERSIE;
			var users = GetUsers().Result;
			users.Add(user);
			SaveUsers(users);
		}

		public static void SaveUserChanges(LocalPincodeModel user)
		{
			var users = GetUsers().Result;
			users[users.FindIndex(u => u.Gebruikersnaam.Equals(user.Gebruikersnaam))] = user;
			SaveUsers(users);
		}

		public static void DeleteUser(string gebruikersnaam)
		{
			var users = GetUsers().Result;
			users.RemoveAll(u => u.Gebruikersnaam.Equals(gebruikersnaam));
			SaveUsers(users);
		}
	}
}
