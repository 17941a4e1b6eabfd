// Stand-in for the app's servers: the state behind stubs/Server, loaded from data.json and changed
// by the calls. Passwords are kept as HashedPassword's salted hashes (SHA1(password || salt) || salt,
// as dashed hex), never as text.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlviVio.Server
{
    public class State
    {
        public static readonly JsonSerializerOptions Json = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };

        /// <summary>The month the dates in data.json are written for; at load they move to the current month.</summary>
        public string Referentiemaand;
        public Portaal Portaal;
        public List<Login> Logins;
        public List<Profiel> Werknemers, Werkgevers, Klanten;
        public List<Afdeling> Afdelingen;
        public List<Dienstverband> Dienstverbanden;
        public List<Registratie> Tijdregistraties;
        public List<Bestand> Bestanden;
        public List<Backup> Backups;
        public List<LoginEvent> LoginEvents;
        public List<PushRegistratie> PushRegistraties;
        public List<PortaalGebruiker> PortaalGebruikers;
        [JsonIgnore] public Dictionary<string, string> Seeds = new();   // pending seed -> username, single use
        [JsonIgnore] public Dictionary<string, int> Tokens = new();     // token -> login ID, until DeleteToken

        public static State Load(string path)
        {
            var s = JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json);
            var referentie = DateTime.ParseExact(s.Referentiemaand, "yyyy-MM", CultureInfo.InvariantCulture);
            int maanden = (DateTime.Today.Year - referentie.Year) * 12 + DateTime.Today.Month - referentie.Month;
            short jaren = (short)(DateTime.Today.Year - referentie.Year);
            // Whole months later; a month's last day stays the last day.
            DateTime Verschuif(DateTime d)
            {
                var n = d.AddMonths(maanden);
                return d.AddDays(1).Day == 1 ? n.AddDays(DateTime.DaysInMonth(n.Year, n.Month) - n.Day) : n;
            }
            foreach (var p in s.Werknemers.Concat(s.Werkgevers)) p.Jaar += jaren;
            foreach (var ip in s.Dienstverbanden.SelectMany(d => d.Inkomstenperiodes))
            {
                ip.Jaar += Verschuif(ip.Begindatum).Year - ip.Begindatum.Year;
                ip.Begindatum = Verschuif(ip.Begindatum);
                ip.Einddatum = Verschuif(ip.Einddatum);
            }
            foreach (var r in s.Tijdregistraties) { r.Datum = Verschuif(r.Datum); r.EindDatum = Verschuif(r.EindDatum); }
            foreach (var f in s.Bestanden)
            {
                var eerste = f.Versies[0].DatumTijd;
                foreach (var v in f.Versies) v.DatumTijd = Verschuif(v.DatumTijd);
                // A period's file is dated in its period; another year's file keeps the distance to its date.
                if (f.PeriodeNummer != null) { f.Jaar = (short)f.Versies[0].DatumTijd.Year; f.PeriodeNummer = (short)f.Versies[0].DatumTijd.Month; }
                else if (f.Jaar != 0) f.Jaar += (short)(f.Versies[0].DatumTijd.Year - eerste.Year);
                foreach (var v in f.Versies) v.Naam = v.Naam.Replace("{periode}", f.PeriodeNummer == null ? $"{f.Jaar}" : $"{f.Jaar}-{f.PeriodeNummer:00}");
            }
            foreach (var b in s.Backups) { b.Jaar += Verschuif(b.DatumTijd).Year - b.DatumTijd.Year; b.DatumTijd = Verschuif(b.DatumTijd); }
            foreach (var e in s.LoginEvents) e.TimeStampUTC = Verschuif(e.TimeStampUTC);
            return s;
        }

        public static byte[] SaltedHash(byte[] salt, byte[] data) => SHA1.HashData(data.Concat(salt).ToArray()).Concat(salt).ToArray();
        public static string Hex(byte[] bytes) => BitConverter.ToString(bytes);
        public static byte[] Bytes(string hex) => Convert.FromHexString(hex.Replace("-", ""));
        public static bool Match(string password, string hash) => Hex(SaltedHash(Bytes(hash)[^4..], Encoding.UTF8.GetBytes(password))) == hash;

        /// <summary>Undoes LoonPortaal's Encryptor: AES-CBC, zero padding, key from PBKDF2-SHA1 (10000 rounds).</summary>
        public string Ontsleutel(string base64)
        {
            using var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Portaal.PassPhrase, Encoding.UTF8.GetBytes(Portaal.Salt), 10000, HashAlgorithmName.SHA1, 32);
            var tekst = aes.DecryptCbc(Convert.FromBase64String(base64), Encoding.UTF8.GetBytes(Portaal.InitVector), PaddingMode.Zeros);
            return Encoding.UTF8.GetString(tekst).TrimEnd('\0');
        }
    }

    public class Portaal { public string Token, PassPhrase, Salt, InitVector; }

    /// <summary>Type: 1 Werknemer, 2 Werkgever, 3 Klant, 4 Administrator; EntiteitID is the ID in that type's list.</summary>
    public class Login
    {
        public int ID, Type, EntiteitID;
        public string Username, Hash, Naam, OtpCode;
        public bool OTP, Geblokkeerd;
    }

    /// <summary>A werknemer, werkgever or klant: the keys the server works with; the other profile fields pass through.</summary>
    public class Profiel
    {
        public int ID, fkLoginID;
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] public int fkWerkgeverID, fkClientNumber, Klantnummer;
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] public short Jaar;
        [JsonExtensionData] public Dictionary<string, JsonElement> Velden { get; set; }
    }

    public class Afdeling { public int fkWerkgeverID, LoonAfdelingID; public string Naam, Nummer; }

    public class Dienstverband
    {
        public int ID, fkWerknemerID;
        public string NumIV, Tijdvak;
        public bool IsEindig;
        public List<Inkomstenperiode> Inkomstenperiodes;
    }

    public class Inkomstenperiode
    {
        public string Functie, SchemaType;
        public int LoonAfdelingID, Jaar;
        public DateTime Begindatum, Einddatum;
        public JsonElement Werkschemas;
    }

    /// <summary>Status: 0 Gegenereerd, 1 Ingevoerd, 2 Goedgekeurd, 3 Afgekeurd, 4 Verwerkt, 5 Gewijzigd, 6 Afgevoerd, 7 AfgekeurdAdmin, 8 GewijzigdWerkgever.</summary>
    public class Registratie
    {
        public int ID, fkTijdregistratieStatusID, fkTijdregistratieTypeID, fkDienstverbandID, fkWerknemerID, fkVerlofVerzuimTypeID, fkOwnerLoginID, fkBoekingsTypeID, Versienummer, NumIV;
        public bool isHeleDag;
        public string Opmerking;
        public TimeSpan BeginTijd, EindTijd;
        public DateTime Datum, EindDatum;
    }

    /// <summary>A file with its versions (the last is current); Jaar 0 marks an own upload.</summary>
    public class Bestand
    {
        public int ID, fkOwnerLoginID, fkFileTypeID;
        public short Jaar;
        public short? PeriodeNummer, NumIV;
        public string PeriodeSub, Tijdvak, FileType;
        public bool IsPublic;
        public List<int> GedeeldMet = new();   // login IDs besides the owner
        public List<Versie> Versies = new();
    }

    public class Versie
    {
        public int ID;
        public string Naam;
        public DateTime DatumTijd;
        public byte[] Inhoud;
        public List<int> GelezenDoor = new();   // login IDs
    }

    public class Backup { public int fkKlantID, Jaar, Grootte; public string Naam, Omschrijving; public DateTime DatumTijd; }

    public class LoginEvent { public int LoginEventID, fkLoginID; public string EventType, EventDescription, IP; public DateTime TimeStampUTC; }

    public class PushRegistratie { public int ID, fkLoginID; public string OS, DeviceToken; }

    public class PortaalGebruiker
    {
        public string Username, Hash;
        public int Klantnummer;
        public List<string> LoginCodes;   // pending portal login codes
        public List<Vraag> Vragen;
        public List<Apparaat> Apparaten = new();
    }

    public class Vraag { public string Code, Title, Message; public int? Antwoord; }

    public class Apparaat { public string OS, DeviceToken, DeviceNaam; }
}
