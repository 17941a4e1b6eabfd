using AlviVio.Mobile.Logging;
using AlviVio.Mobile.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlviVio.Models
{
	/// <summary>
	/// Stored the logged in User's details.
	/// </summary>
	public class LocalUserModel
	{
		/// <summary>
		/// Set true by SaveUserState and false by DeleteUserState; no other code shown here changes
		/// it.
		/// </summary>
		public bool Stored;
		/// <summary>
		/// Selects which of the four role models is live. The constructor fills exactly one of
		/// them, and every member below dispatches on this value, so it must stay in step with
		/// whichever model is non-null.
		/// </summary>
		public UserType Usertype;
		private AlviVioAdministrator adminModel;
		private AlviVioKlant klantModel;
		private AlviVioWerkgever werkgeverModel;
		private AlviVioWerknemer werknemerModel;
		/// <summary>
		/// Cache for GetDossier. While it holds items, they are returned without a server call
		/// for the same year unless a refresh is requested.
		/// </summary>
		public List<FileVersionModel> Dossier = new List<FileVersionModel>();
		int dossierJaar;	// the year Dossier was fetched for

		//If user has passwordmanager installed and store login with that password, we need this field as well
		public string Password { get; set; }
		public bool ReceivesNotifications { get; set; }
		public UserInlogType InlogType { get; set; }
		public DateTime LoginTimeStamp { get; set; }
		/// <summary>
		/// Reads from the model of the current role. It throws for Geen or an unknown type, and
		/// also throws if that role's model was never filled.
		/// </summary>
		public string Naam
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer:
						return werknemerModel.Naam;
					case UserType.Werkgever: return werkgeverModel.Naam;
					case UserType.Klant: return klantModel.Naam;
					case UserType.Administrator: return adminModel.Naam;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}
		/// <summary>
		/// Returns the role model as a plain object, so callers must cast to the matching
		/// AlviVio type.
		/// </summary>
		public Object Me
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer: return werknemerModel;
					case UserType.Werkgever: return werkgeverModel;
					case UserType.Klant: return klantModel;
					case UserType.Administrator: return adminModel;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}
		public string Username
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer:
						return werknemerModel.UserName;
					case UserType.Werkgever: return werkgeverModel.UserName;
					case UserType.Klant: return klantModel.UserName;
					case UserType.Administrator: return adminModel.UserName;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}
		public string Token
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer: return werknemerModel.Token;
					case UserType.Werkgever: return werkgeverModel.Token;
					case UserType.Klant: return klantModel.Token;
					case UserType.Administrator: return adminModel.Token;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}
		/// <summary>
		/// The login id, which is separate from ID, the role-specific record id.
		/// </summary>
		public int fkLoginID
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer: return werknemerModel.LoginId;
					case UserType.Werkgever: return werkgeverModel.LoginId;
					case UserType.Klant: return klantModel.LoginId;
					case UserType.Administrator: return adminModel.LoginId;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}
		/// <summary>
		/// The record id of the role. GetSynchronisatieModel passes it through to the server call.
		/// </summary>
		public int ID
		{
			get
			{
				switch (Usertype)
				{
					case UserType.Werknemer: return werknemerModel.Id;
					case UserType.Werkgever: return werkgeverModel.Id;
					case UserType.Klant: return klantModel.Id;
					case UserType.Administrator: return adminModel.Id;
					case UserType.Geen: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
					default: throw new NullReferenceException("Dit type gebruiker bestaat niet.");
				}
			}
		}

		/// <summary>
		/// Constructor for new login
		/// </summary>
		public LocalUserModel(AlviVioUser um, string ww)
		{
			// The password is kept so a password manager can store the login. It travels with this
			// object.
			Password = ww;
			LoginTimeStamp = DateTime.Now;
			// Matches on the enum's name as a string. Any role other than these four, such as Auto
			// or Geen, throws, so a constructed instance always has one filled model.
			switch (um.UserType.ToString())
			{
				case "Werknemer":
					Usertype = UserType.Werknemer;
					werknemerModel = new AlviVioWerknemer(um.LoginId, um.Id,
												  um.Naam, um.UserName,
												  um.Token, null, um.Uses2FA);
					break;
				case "Werkgever":
					Usertype = UserType.Werkgever;
					werkgeverModel = new AlviVioWerkgever(um.LoginId, um.Id,
												  um.Naam, um.UserName,
												  um.Token, null, um.Uses2FA);
					break;
				case "Klant":
					Usertype = UserType.Klant;
					klantModel = new AlviVioKlant(um.LoginId, um.Id,
												  um.Naam, um.UserName,
												  um.Token, null, um.Uses2FA);
					break;
				case "Administrator":
					Usertype = UserType.Administrator;
					adminModel = new AlviVioAdministrator(um.LoginId, um.Id,
												  um.Naam, um.UserName,
												  um.Token, null, um.Uses2FA);
					break;
				default: throw new Exception("Geen functionaliteiten");
			}
		}

		/// <summary>
		/// This constructor is used to restore the logged in user after a shutdown/restart.
		/// </summary>
		public LocalUserModel() { }

		/// <summary>
		/// With the proper credentials, get dossier from the API server
		/// </summary>
		/// <returns>List of the documents in the logged on persons dossier</returns>
		public async Task<List<FileVersionModel>> GetDossier(int jaar, bool isRefresh)
		{
			try
			{
				// The cached list of the same year is returned as is, unsorted. Only a fresh fetch
				// goes through the ordering below.
				if (Dossier.Count > 0 && !isRefresh && jaar == dossierJaar) return Dossier;
				dossierJaar = jaar;
				// Administrator, Auto and Geen get an empty list. An empty list also makes the
				// next call fetch again, because the cache check needs Count > 0.
				Dossier = Usertype switch
				{
					UserType.Werknemer => await werknemerModel.GetDossier(jaar, null),
					UserType.Werkgever => await werkgeverModel.GetDossier(jaar, null),
					UserType.Klant => await klantModel.GetDossier(jaar, null),
					UserType.Administrator => new List<FileVersionModel>(),
					UserType.Auto => new List<FileVersionModel>(),
					UserType.Geen => new List<FileVersionModel>(),
					_ => new List<FileVersionModel>(),
				};
				// Sorts ascending by period, sub-period and time, then reverses, so the newest
				// comes first. Period 12 sorts before period 3 and so on. The stored Dossier
				// itself keeps server order.
				return Dossier.OrderBy(a => a.PeriodeNummer).ThenBy(b => b.PeriodeSub).ThenBy(c => c.DatumTijd).Reverse().ToList();
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<FileVersionModel>();
			}
		}

		/// <summary>
		/// Retrieve a specific document from the API server for the dossier of the logged in user.
		/// </summary>
		/// <param name="fvm">FileVersionModel of the document in question.</param>
		/// <returns>true/false upon success/error</returns>
		public async Task<bool> GetDossierFile(FileVersionModel fvm)
		{
			// Returns true even for roles that download nothing. False only means an exception was
			// thrown.
			try
			{
				switch (Usertype)
				{
					case UserType.Werknemer: await Task.Run(() => werknemerModel.GetWerknemerDossierFile(fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Werkgever: await Task.Run(() => werkgeverModel.GetWerkgeverDossierFile(fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Klant: await Task.Run(() => klantModel.GetKlantDossierFile(fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Administrator: break;
					case UserType.Auto: break;
					case UserType.Geen: break;
				}
				return true;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Set file as seen on the server.
		/// </summary>
		/// <param name="fvm">FileversionModel containing the fileid</param>
		public void SetFileAsSeen(FileVersionModel fvm)
		{
			try
			{
				// Already-read files return at once, so no repeat server call is made.
				if (!fvm.IsUnread) return;
				// Removing and re-adding moves the item to the end of Dossier. Callers relying on
				// list order see it shift. A file of another dossier is not in Dossier and stays out.
				bool eigen = Dossier.Remove(fvm);
				fvm.IsUnread = false;
				if (eigen) Dossier.Add(fvm);
				switch (Usertype)
				{
					// Fire-and-forget. The server call is not awaited, so its failures never reach
					// this catch, and the local flag stays cleared either way.
					case UserType.Werknemer: Task.Run(() => werknemerModel.MarkFileAsRead(fvm.ID)); break;
					case UserType.Werkgever: Task.Run(() => werkgeverModel.MarkFileAsRead(fvm.ID)); break;
					case UserType.Klant: Task.Run(() => klantModel.MarkFileAsRead(fvm.ID)); break;
					case UserType.Administrator: break;
					case UserType.Auto: break;
					case UserType.Geen: break;
				}
			}
			catch (Exception e) { Log.WriteLine(e.Message, e.StackTrace); }
		}

		/// <summary>
		/// Delete a file from the dossier on the server
		/// </summary>
		/// <param name="fvm">FileVersionModel of the file in question</param>
		/// <returns>Result of the operation (deletion), or error message</returns>
		public async Task<string> DeleteFile(FileVersionModel fvm)
		{
			try
			{
				// Other roles get an empty string.
				return Usertype switch
				{
					UserType.Werknemer => await Task.Run(() => werknemerModel.DeleteFile(fvm.fkFileID)),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.DeleteFile(fvm.fkFileID)),
					UserType.Klant => await Task.Run(() => klantModel.DeleteFile(fvm.fkFileID)),
					_ => "",
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				// The leading "*" marks the string as an error message, which is the convention
				// the string-returning methods here use.
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Upload a new file to the dossier
		/// </summary>
		/// <param name="filename">Filename of the file (incl. path)</param>
		/// <param name="bytes">The contents of the file in question</param>
		public async Task<UploadResultModel> UploadFile(string filename, byte[] bytes)
		{
			try
			{
				return Usertype switch
				{
					UserType.Werknemer => await Task.Run(() => werknemerModel.UploadWerknemerDossierFile(DateTime.Now.Year, filename, DateTime.Now, bytes, 30000)),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.UploadWerkgeverDossierFile(DateTime.Now.Year, filename, DateTime.Now, bytes, 30000)),
					UserType.Klant => await Task.Run(() => klantModel.UploadKlantDossierFile(DateTime.Now.Year, filename, DateTime.Now, bytes, 30000)),
					_ => null,
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Get a list of available "Werknemers" from the SOAP webservice, functionality depends on usertype.
		/// </summary>
		/// <param name="ookHistorisch">Boolean value to determine if historical objects need to be returned</param>
		/// <returns>List of WerknemerModels</returns>
		public async Task<List<WerknemerModel>> GetWerknemers(int werkgeverID = 0, bool ookHistorisch = false)
		{
			try
			{
				// Administrator, Auto and Geen fall through with this empty list.
				List<WerknemerModel> werknemers = new();
				switch (Usertype)
				{
					case UserType.Werknemer: throw new Exception("Werknemers hebben geen werknemers en mogen daarom niet in GetWerknemers() terecht komen.");
					case UserType.Werkgever:
						// werkgeverID is only used for Klant. An employer always lists its own
						// staff.
						werknemers = await Task.Run(() => werkgeverModel.GetWerknemers(0)); break;
					case UserType.Klant:
						werknemers = await Task.Run(() => klantModel.GetWerknemers(werkgeverID, 0)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto:
						break;
					case UserType.Geen:
						break;
				}
				// Without ookHistorisch, only entries whose Jaar is the current year or later are
				// kept. Both branches sort by number, then name, then birth date.
				return ookHistorisch
					? werknemers.OrderBy(a => a.Nummer).ThenBy(a => a.Naam).ThenBy(b => b.Geboortedatum).ToList()
					: werknemers.FindAll(wn => wn.Jaar >= DateTime.Now.Year).OrderBy(a => a.Nummer).ThenBy(a => a.Naam).ThenBy(b => b.Geboortedatum).ToList();
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<WerknemerModel>();
			}
		}

		/// <summary>
		/// Get a list of dossieritems of werknemer with the specified ID.
		/// </summary>
		/// <param name="wnID">ID of the werknemer in question</param>
		/// <returns>List of FileVersionModels</returns>
		public async Task<List<FileVersionModel>> GetWerknemerDossier(int wnID)
		{
			try
			{
				List<FileVersionModel> fvms = new();
				switch (Usertype)
				{
					// The throw is caught below, so a Werknemer gets an empty list rather than an
					// exception.
					case UserType.Werknemer: throw new Exception("Werknemers mogen niet in GetWerknemerDossier() terecht komen");
					case UserType.Werkgever:
						fvms = await Task.Run(() => werkgeverModel.GetWerknemerDossier(wnID, 0)); break;
					case UserType.Klant:
						fvms = await Task.Run(() => klantModel.GetWerknemerDossier(wnID, 0)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto:
						break;
					case UserType.Geen:
						break;
				}
				return fvms;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<FileVersionModel>();
			}
		}

		/// <summary>
		/// Retrieve a specific document from the API server for the dossier of a werknemer " this user of usertype werkgever.
		/// </summary>
		/// <param name="wnID">ID of the werknemer in question</param>
		/// <param name="fvm">FileVersionModel of the document in question.</param>
		/// <returns>true/false upon success/error</returns>
		public async Task<bool> GetWerknemerFile(int wnID, FileVersionModel fvm)
		{
			try
			{
				switch (Usertype)
				{
					case UserType.Werknemer: throw new Exception("Werknemers mogen niet in de methode GetWerknemerFile() terecht komen.");
					case UserType.Werkgever:
						await Task.Run(() => werkgeverModel.GetWerknemerDossierFile(wnID, fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Klant:
						await Task.Run(() => klantModel.GetWerknemerDossierFile(wnID, fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto:
						break;
					case UserType.Geen:
						break;
				}
				// True for roles that fetch nothing as well.
				return true;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Get a list of available "Werkgevers" from the SOAP webservice
		/// </summary>
		/// <param name="ookHistorisch">Boolean value to determine if historical objects need to be returned</param>
		/// <returns>List of WerkgeverModels</returns>
		public async Task<List<WerkgeverModel>> GetWerkgevers(bool ookHistorisch = false)
		{
			try
			{
				List<WerkgeverModel> werkgevers = new();
				switch (Usertype)
				{
					// Only Klant can list employers. The other roles' throws become an empty list
					// through the catch.
					case UserType.Werknemer: throw new Exception("Werknemers hebben geen werkgevers, dus mogen niet in de methode GetWerkgevers() terecht komen.");
					case UserType.Werkgever: throw new Exception("Werkgevers hebben geen werkgevers, dus mogen niet in de methode GetWerkgevers() terecht komen.");
					case UserType.Klant:
						werkgevers = await Task.Run(() => klantModel.GetWerkgevers(0)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto: break;
					case UserType.Geen: break;
				}
				// Same year filter as GetWerknemers, but sorted by name first, then number, then
				// client number.
				return ookHistorisch
					? werkgevers.OrderBy(a => a.Naam).ThenBy(b => b.Nummer).ThenBy(c => c.fkClientNumber).ToList()
					: werkgevers.FindAll(wg => wg.Jaar >= DateTime.Now.Year).OrderBy(a => a.Naam).ThenBy(b => b.Nummer).ThenBy(c => c.fkClientNumber).ToList();
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<WerkgeverModel>();
			}
		}

		/// <summary>
		/// Get list of dossieritems of werkgever with the specified ID.
		/// </summary>
		/// <param name="wgID">ID of the werkgever in question</param>
		/// <returns>List of FileVersionModels</returns>
		public async Task<List<FileVersionModel>> GetWerkgeverDossier(int wgID)
		{
			try
			{
				List<FileVersionModel> fvms = new();
				switch (Usertype)
				{
					case UserType.Werknemer: throw new Exception("Werknemers hebben geen werkgevers, dus mogen niet in de methode GetWerkgeverDossier() terecht komen.");
					case UserType.Werkgever: throw new Exception("Werkgevers hebben geen werkgevers, dus mogen niet in de methode GetWerkgeverDossier() terecht komen.");
					case UserType.Klant:
						fvms = await Task.Run(() => klantModel.GetWerkgeverDossier(wgID, 0)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto:
						break;
					case UserType.Geen:
						break;
				}
				return fvms;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<FileVersionModel>();
			}
		}

		/// <summary>
		/// Retrieve a specific document from the API server for the dossier of a werkgever" by this user of usertype klant.
		/// </summary>
		/// <param name="wgID">ID of the werkgever in question</param>
		/// <param name="fvm">FileVersionModel of the document in question.</param>
		/// <returns>true/false upon success/error</returns>
		public async Task<bool> GetWerkgeverFile(int wgID, FileVersionModel fvm)
		{
			try
			{
				switch (Usertype)
				{
					case UserType.Werknemer: throw new Exception("Werknemers hebben geen werkgevers, dus mogen niet in de methode GetWerkgeverFile() terecht komen.");
					case UserType.Werkgever: throw new Exception("Werkgevers hebben geen werkgevers, dus mogen niet in de methode GetWerkgeverFile() terecht komen.");
					case UserType.Klant:
						await Task.Run(() => klantModel.GetWerkgeverDossierFile(wgID, fvm.Jaar, fvm.ID, fvm.Naam)); break;
					case UserType.Administrator:
						break;
					case UserType.Auto:
						break;
					case UserType.Geen:
						break;
				}
				return true;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Share a document to another user
		/// </summary>
		/// <param name="fileversionID">ID of the document to share</param>
		/// <param name="ownerID">ownerID (of werknemer) if the document is to be shared on behalve of</param>
		/// <returns></returns>
		public async Task<string> ShareFile(int fileversionID, int ownerID)
		{
			try
			{
				return Usertype switch
				{
					UserType.Werknemer => await werknemerModel.ShareFile(fileversionID, null),
					UserType.Werkgever => await werkgeverModel.ShareFile(fileversionID, ownerID, null),
					UserType.Klant => "*Klanten kunnen niet delen",
					_ => "*default niet delen",
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Unshare a document as requested by the user
		/// </summary>
		/// <param name="fileversionID">ID of the document to be unshared</param>
		/// <param name="ownerID">Werknemer ID if document is to be unshared with klant on behalve of that werknemer</param>
		/// <returns></returns>
		public async Task<string> UnshareFile(int fileversionID, int ownerID)
		{
			try
			{
				return Usertype switch
				{
					UserType.Werknemer => "*niks te ontdelen voor werknemers",
					UserType.Werkgever => await werkgeverModel.UnshareFile(fileversionID, ownerID, null),
					UserType.Klant => await klantModel.UnshareFile(fileversionID, ownerID, null),
					_ => "*default niet unsharen",
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Gets the specific/logged on user details.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns>Returns the specific/logged on user details.</returns>
		public async Task<T> GetGegevens<T>() where T : UserBaseModel
		{
			try
			{
				switch (Usertype)
				{
					case UserType.Werknemer:
						// If T is not the type the role returns, "as" yields null instead of
						// throwing.
						return (object)await Task.Run(() => werknemerModel.GetWerknemer()) as T;
					case UserType.Werkgever:
						return (object)await Task.Run(() => werkgeverModel.GetWerkgever()) as T;
					case UserType.Klant:
						return (object)await Task.Run(() => klantModel.GetKlant()) as T;
					default:
						throw new Exception("Ongeldig usertype");
				}
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Gets the login and profiel events of the logged in users across all her + administrator accounts.
		/// </summary>
		/// <returns>A list of ProfielGeschiedenisEvents.</returns>
		public async Task<List<ProfielGeschiedenisEvent>> GetUserEvents()
		{
			try
			{
				// Every role without a login history throws. The catch turns that into an empty
				// list.
				return Usertype switch
				{
					UserType.Werknemer => await Task.Run(() => werknemerModel.GetLoginEvents()),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.GetLoginEvents()),
					UserType.Klant => await Task.Run(() => klantModel.GetLoginEvents()),
					UserType.Administrator => throw new Exception("Ongeldig usertype"),
					UserType.Auto => throw new Exception("Ongeldig usertype"),
					UserType.Geen => throw new Exception("Ongeldig usertype"),
					_ => throw new Exception("Ongeldig usertype"),
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return new List<ProfielGeschiedenisEvent>();
			}
		}

		/// <summary>
		/// Syncs the device tokens received from the server with the device (this code is executed on every startup).
		/// </summary>
		/// <param name="platform">The platform of the device for push notifications.</param>
		/// <param name="oldDeviceID">Previously registered id for this device on the PNS.</param>
		/// <param name="newDeviceID">Currently assigned ID for the device on the PNS.</param>
		public async void SyncDeviceTokens(string platform, string oldDeviceID, string newDeviceID)
		{
			// async void: callers cannot await or observe completion, so all failures must be
			// handled inside this catch.
			try
			{
				switch (Usertype)
				{
					case UserType.Geen: break;
					case UserType.Werknemer: await Task.Run(() => werknemerModel.SyncDeviceTokens(platform, oldDeviceID, newDeviceID)); break;
					case UserType.Werkgever: await Task.Run(() => werkgeverModel.SyncDeviceTokens(platform, oldDeviceID, newDeviceID)); break;
					case UserType.Klant: await Task.Run(() => klantModel.SyncDeviceTokens(platform, oldDeviceID, newDeviceID)); break;
					case UserType.Administrator: break;
					case UserType.Auto: break;
				}
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Registers the device for push notifications on iOS or Android.
		/// </summary>
		/// <param name="platform">The platform (Android/iOS) of the device.</param>
		/// <param name="deviceID">ID of the device on the PNS.</param>
		/// <returns>A push registration model.</returns>
		public async Task<IPushRegistration> RegisterForNotifications(string platform, string deviceID)
		{
			try
			{
				// Stays null for Geen, Administrator and Auto. Null is also returned on error, so
				// callers cannot tell the two apart.
				IPushRegistration result = null;
				switch (Usertype)
				{
					case UserType.Geen: break;
					// Only the exact, case-sensitive "iOS" selects the iOS path. Every other
					// platform string registers through GCM.
					case UserType.Werknemer: await Task.Run(() => result = platform.Equals("iOS") ? werknemerModel.RegisterForIosPushNotifications(deviceID) : werknemerModel.RegisterForGcmPushNotifications(deviceID)); break;
					case UserType.Werkgever: await Task.Run(() => result = platform.Equals("iOS") ? werkgeverModel.RegisterForIosPushNotifications(deviceID) : werkgeverModel.RegisterForGcmPushNotifications(deviceID)); break;
					case UserType.Klant: await Task.Run(() => result = platform.Equals("iOS") ? klantModel.RegisterForIosPushNotifications(deviceID) : klantModel.RegisterForGcmPushNotifications(deviceID)); break;
					case UserType.Administrator: break;
					case UserType.Auto: break;
				}
				return result;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Unregisters the device for push notifications on iOS or Android.
		/// </summary>
		/// <param name="platform">The platform (Android/iOS) of the device.</param>
		/// <param name="deviceID">ID of the device on the PNS.</param>
		/// <returns>A push registration model.</returns>
		public async Task<IPushRegistration> UnregisterForNotifications(string platform, string deviceID)
		{
			try
			{
				IPushRegistration result = null;
				switch (Usertype)
				{
					case UserType.Geen: break;
					// Same platform rule as RegisterForNotifications: anything but "iOS" goes
					// through GCM.
					case UserType.Werknemer: await Task.Run(() => result = platform.Equals("iOS") ? werknemerModel.UnregisterForIosPushNotifications(deviceID) : werknemerModel.UnregisterForGcmPushNotifications(deviceID)); break;
					case UserType.Werkgever: await Task.Run(() => result = platform.Equals("iOS") ? werkgeverModel.UnregisterForIosPushNotifications(deviceID) : werkgeverModel.UnregisterForGcmPushNotifications(deviceID)); break;
					case UserType.Klant: await Task.Run(() => result = platform.Equals("iOS") ? klantModel.UnregisterForIosPushNotifications(deviceID) : klantModel.UnregisterForGcmPushNotifications(deviceID)); break;
					case UserType.Administrator: break;
					case UserType.Auto: break;
				}
				return result;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Requests a push notification to be sent to the active registrations for the app on iOS or Android.
		/// </summary>
		/// <param name="os">Operating system of the device where the notification is to be sent to.</param>
		/// <returns>Empty string or error message.</returns>
		public async Task<string> RequestNotificatie(string os)
		{
			try
			{
				// Unsupported roles throw. The catch returns the message with a "*" prefix.
				return Usertype switch
				{
					UserType.Geen => throw new NotImplementedException(),
					UserType.Werknemer => await Task.Run(() => werknemerModel.RequestPushNotification(os)),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.RequestPushNotification(os)),
					UserType.Klant => await Task.Run(() => klantModel.RequestPushNotification(os)),
					UserType.Administrator => throw new NotImplementedException(),
					UserType.Auto => throw new NotImplementedException(),
					_ => throw new NotImplementedException(),
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message);
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Gets the number of active push notification registrations "this user" can send to.
		/// </summary>
		/// <returns>The number of active push notification registrations.</returns>
		public async Task<int> GetNotificatieRegistratieCount()
		{
			try
			{
				// Unsupported roles throw inside the switch.
				return Usertype switch
				{
					UserType.Werknemer => await Task.Run(() => werknemerModel.GetRegistratiesVoorGebruiker()),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.GetRegistratiesVoorGebruiker()),
					UserType.Klant => await Task.Run(() => klantModel.GetRegistratiesVoorGebruiker()),
					UserType.Administrator => throw new Exception("ongeldige usermodel"),
					UserType.Geen => throw new Exception("ongeldige usermodel"),
					_ => throw new Exception("ongeldige usermodel"),
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message);
				// -1 signals failure, as distinct from zero registrations.
				return -1;
			}
		}

		/// <summary>
		/// Removes all push notification registrations that belong to the current user.
		/// </summary>
		/// <returns>true/false upon success/error</returns>
		public async Task<bool> RemoveNotificatieRegistratiesVoorUser()
		{
			try
			{
				// Unsupported roles throw, and the catch reports false.
				return Usertype switch
				{
					UserType.Werknemer => await Task.Run(() => werknemerModel.RemoveAllUserNotifications()),
					UserType.Werkgever => await Task.Run(() => werkgeverModel.RemoveAllUserNotifications()),
					UserType.Klant => await Task.Run(() => klantModel.RemoveAllUserNotifications()),
					UserType.Administrator => throw new Exception("ongeldige usermodel"),
					UserType.Geen => throw new Exception("ongeldige usermodel"),
					_ => throw new Exception("ongeldige usermodel"),
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message);
				return false;
			}
		}

		/// <summary>
		/// Get a snapshot of the timeregistrations and total hours worked for the logged in user (within werknemer/werkgever module) in the specified timeframe.
		/// </summary>
		/// <param name="start">Start of the time period.</param>
		/// <param name="eind">End of the time period.</param>
		/// <returns>A synchronisatiemodel of the logged in user.</returns>
		public async Task<SyncWerkgeverModel> GetSynchronisatieModel(DateTime start, DateTime eind)
		{
			try
			{
				// Stays null for Geen, Administrator and Auto. The ForEach below then throws and
				// the method returns null.
				SyncWerkgeverModel syncModel = null;
				switch (Usertype)
				{
					case UserType.Geen: break;
					// 10000 is passed straight through to the model call.
					case UserType.Werknemer: syncModel = await Task.Run(() => werknemerModel.GetSynchronisatieModel(start, eind, ID, 10000)); break;
					case UserType.Werkgever: syncModel = await Task.Run(() => werkgeverModel.GetSynchronisatieModel(start, eind, ID, 10000)); break;
					case UserType.Klant: throw new NotImplementedException("Voor gebruikerstype Klant wordt dit niet ondersteund.");
					case UserType.Administrator: break;
					case UserType.Auto: break;
				}
				syncModel.Werknemers.ForEach(wn =>
				{
					// With a single employment the server's Functie is kept. With more than one,
					// each registration's function is looked up from the period of its own
					// employment on its date (none without an employment).
					if (wn.Dienstverbanden.Count > 1)
						wn.Tijdregistraties.ForEach(tr => tr.Functie = wn.Dienstverbanden.Find(dv => dv.ID == tr.fkDienstverbandID)?.GetInkomstenperiode(tr.Datum)?.Functie);
				});
				return syncModel;
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Save the changes made to or added to a timeregistration.
		/// </summary>
		/// <param name="registratie">Timeregistration to be stored.</param>
		/// <returns>Empty string or error message.</returns>
		public async Task<string> SaveTijdregistratie(TijdregistratieModel registratie)
		{
			try
			{
				switch (Usertype)
				{
					case UserType.Werknemer:
						// An ID of zero or less means the registration is new and is created. A
						// positive ID updates the existing one.
						return registratie.ID <= 0 ? await werknemerModel.MaakTijdregistratie(registratie, 0) : await werknemerModel.UpdateTijdregistratie(registratie, 0);
					case UserType.Werkgever:
						return registratie.ID <= 0 ? await werkgeverModel.MaakTijdregistratie(registratie, 0) : await werkgeverModel.UpdateTijdregistratie(registratie, 0);
					case UserType.Klant: throw new NotImplementedException();
					case UserType.Administrator: break;
					case UserType.Auto: break;
					case UserType.Geen: break;
				}
				// Reached only by the roles that break out of the switch.
				return "*Ongeldig usertype";
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Delete the timeregistration with the specified registratieID
		/// </summary>
		/// <param name="registratieID">ID of the timeregistration to be deleted.</param>
		/// <returns>Empty string or error message.</returns>
		public async Task<string> DeleteTijdregistratie(int registratieID)
		{
			try
			{
				return Usertype switch
				{
					UserType.Werknemer => await werknemerModel.DeleteTijdregistratie(registratieID),
					UserType.Werkgever => await werkgeverModel.DeleteTijdregistratie(registratieID),
					UserType.Klant => throw new NotImplementedException("Nog niet voor Klanten"),
					_ => "*Ongeldig usertype",
				};
			}
			catch (Exception e)
			{
				Log.WriteLine(e.Message, e.StackTrace);
				return "*" + e.Message;
			}
		}

		/// <summary>
		/// Need to store the current login details for persistence.
		/// </summary>
		public void SaveUserState()
		{
			Stored = true;
			// Every role key is written. Unused roles store a serialized empty string, so each key
			// always exists for RestoreUserState to read.
			Application.Current.Properties["alvivioKlant"] = JsonConvert.SerializeObject((object)klantModel ?? "");
			Application.Current.Properties["alvivioWerkgever"] = JsonConvert.SerializeObject((object)werkgeverModel ?? "");
			Application.Current.Properties["alvivioWerknemer"] = JsonConvert.SerializeObject((object)werknemerModel ?? "");
			Application.Current.Properties["alvivioAdministrator"] = JsonConvert.SerializeObject((object)adminModel ?? "");
		}

		/// <summary>
		/// Restore the saved user state (can be used after the app was shutdown/crashed)
		/// </summary>
		/// <returns>Boolean value regarding the success of the restoration</returns>
		public bool RestoreUserState()
		{
			// The indexer reads each key directly, so SaveUserState or DeleteUserState must have
			// run before, or reading a missing key throws.
			klantModel = JsonConvert.DeserializeObject<AlviVioKlant>(Application.Current.Properties["alvivioKlant"] as string);
			werkgeverModel = JsonConvert.DeserializeObject<AlviVioWerkgever>(Application.Current.Properties["alvivioWerkgever"] as string);
			werknemerModel = JsonConvert.DeserializeObject<AlviVioWerknemer>(Application.Current.Properties["alvivioWerknemer"] as string);
			adminModel = JsonConvert.DeserializeObject<AlviVioAdministrator>(Application.Current.Properties["alvivioAdministrator"] as string);
			// Priority is Klant, then Werkgever, else Werknemer. A restored Administrator is never
			// selected as the type, and with no model at all the type still becomes Werknemer.
			Usertype = klantModel != null ? UserType.Klant : werkgeverModel != null ? UserType.Werkgever : UserType.Werknemer;
			// Administrator-only state counts as not restored.
			return klantModel != null || werkgeverModel != null || werknemerModel != null;
		}

		/// <summary>
		/// Delete the store login details including password and user type
		/// </summary>
		public void DeleteUserState()
		{
			try
			{
				// Stored is cleared before the keys, so the flag is already false even if clearing
				// the keys throws.
				Stored = false;
				Application.Current.Properties["alvivioKlant"] = "";
				Application.Current.Properties["alvivioWerkgever"] = "";
				Application.Current.Properties["alvivioWerknemer"] = "";
				Application.Current.Properties["alvivioAdministrator"] = "";
			}
			catch (NullReferenceException e) { Log.WriteLine(e.Message, e.StackTrace); }
			catch (Exception e) { Log.WriteLine(e.Message, e.StackTrace); }
		}

		/// <summary>
		/// Logout of the web server
		/// </summary>
		public async void Logout()
		{
			try
			{
				switch (Usertype)
				{
					case UserType.Geen: break;
					case UserType.Werknemer: await Task.Run(() => werknemerModel.Logout()); break;
					case UserType.Werkgever: await Task.Run(() => werkgeverModel.Logout()); break;
					case UserType.Klant: await Task.Run(() => klantModel.Logout()); break;
					case UserType.Administrator: break;
				}
			}
			catch (Exception e) { Log.WriteLine(e.Message, e.StackTrace); }
		}

		/// <summary>
		/// Check eenmalige code via het OTP mechanisme.
		/// </summary>
		/// <param name="otpcode">OTP code om te testen.</param>
		/// <returns>true/false bij goede/slechte controle.</returns>
		public async Task<bool> ControleerEenmaligeCode(string otpcode)
		{
			try
			{
				// This value is kept for roles not handled below, which makes the result false.
				string resultaat = "*Niet geprobeerd";
				// Surrounding spaces from pasting are removed before the length check. A null code
				// throws and yields false.
				otpcode = otpcode.Trim();
				// Exactly six characters are required. Length is the only local check, so any six
				// characters go to the server.
				if (otpcode.Length != 6) throw new Exception("Code length incorrect");
				switch (Usertype)
				{
					case UserType.Werknemer: resultaat = await Task.Run(() => werknemerModel.EenmaligeCode(otpcode)); break;
					case UserType.Werkgever: resultaat = await Task.Run(() => werkgeverModel.EenmaligeCode(otpcode)); break;
					case UserType.Klant: resultaat = await Task.Run(() => klantModel.EenmaligeCode(otpcode)); break;
				}
				// Only the exact reply "=OK" counts as success.
				return resultaat.Equals("=OK");
			}
			catch (Exception e) { Log.WriteLine(e.Message, e.StackTrace); return false; }
		}
	}
}
