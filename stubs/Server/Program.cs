// Stand-in for the app's web servers: the login-token services server (TokenProviderBase.ServicesUrl),
// the dossier server (AlviVioUser.DossierUrl) and the payroll-portal script endpoint
// (LoonPortaalWebClient, here at /psdata). It serves every call the app makes from the state in
// data.json (State.cs): HTTP 200 always, "=value" / "*reason" text or JSON, as the app expects.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using AlviVio.Server;

var app = await AlviVioServer.StartAsync(args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080");
Console.WriteLine("AlviVio-server op " + string.Join(", ", app.Urls));
await app.WaitForShutdownAsync();

namespace AlviVio.Server
{
    public class AlviVioServer
    {
        /// <summary>Starts the server on url (port 0 picks a free one; see app.Urls) with the data in dataPath (default: data.json beside the assembly).</summary>
        public static async Task<WebApplication> StartAsync(string url, string dataPath = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            new AlviVioServer(State.Load(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).Map(app);
            await app.StartAsync();
            return app;
        }

        readonly State s;
        AlviVioServer(State state) { s = state; }

        static readonly string[] Rollen = { null, "Werknemer", "Werkgever", "Klant", "Administrator" };

        class Call
        {
            public Dictionary<string, string> P = new(StringComparer.OrdinalIgnoreCase);   // query and form fields
            public RouteValueDictionary R;
            public Login Login;   // the token's login; null for an unknown or deleted token
            public string IP;
            public string this[string key] => P.TryGetValue(key, out var v) ? v : null;
            public int Int(string key) => int.TryParse(this[key], out var i) ? i : 0;
        }

        /// <summary>Maps a call. Its handler returns text, bytes or an object sent as JSON (null too); a refusal is thrown
        /// and goes back as "*reason". With token, an unknown token is refused before the handler runs.</summary>
        void On(WebApplication app, string methods, string pattern, Func<Call, object> handler, bool token = true)
        {
            app.MapMethods(pattern, methods.Split(','), async (HttpContext ctx) =>
            {
                var c = new Call { R = ctx.Request.RouteValues, IP = ctx.Connection.RemoteIpAddress?.ToString() };
                foreach (var q in ctx.Request.Query) c.P[q.Key] = q.Value;
                if (ctx.Request.HasFormContentType) foreach (var f in await ctx.Request.ReadFormAsync()) c.P[f.Key] = f.Value;
                object result;
                lock (s)
                {
                    c.Login = c["token"] is string t && s.Tokens.TryGetValue(t, out var id) ? s.Logins.Find(l => l.ID == id) : null;
                    try { result = token && c.Login == null ? "*Ongeldig token" : handler(c); }
                    catch (Exception e) { result = "*" + e.Message; }
                }
                return result switch
                {
                    string text => Results.Text(text),
                    byte[] bytes => Results.Bytes(bytes, "application/octet-stream"),
                    _ => Results.Text(JsonSerializer.Serialize(result, State.Json), "application/json"),
                };
            });
        }

        static Exception Nee(string reden) => new(reden);

        void Map(WebApplication app)
        {
            // Login handshake (AlviVioUser.GetAsync): the seed is the stored hash's salt + a fresh server salt.
            On(app, "GET", "/LoginToken/RequestSeed", c =>
            {
                var l = Gebruiker(c["username"]) ?? throw Nee("Geen Login");
                var seed = State.Hex(State.Bytes(l.Hash)[^4..].Concat(RandomNumberGenerator.GetBytes(4)).ToArray());
                s.Seeds[seed] = l.Username;
                return "=" + seed;
            }, token: false);
            On(app, "GET", "/LoginToken/GetToken", c =>
            {
                var l = Gebruiker(c["username"]) ?? throw Nee("Geen Login");
                if (!s.Seeds.Remove(c["seed"] ?? "", out var naam) || naam != l.Username) throw Nee("Ongeldige seed");
                if (l.Geblokkeerd) { Event(l, "Login", "Inlogpoging op geblokkeerd account", c); throw Nee("Geblokkeerd"); }
                if (c["data"] != State.Hex(State.SaltedHash(State.Bytes(c["seed"])[4..], State.Bytes(l.Hash))))
                {
                    Event(l, "Login", "Inloggen mislukt", c);
                    throw Nee("Klantgegevens onjuist");
                }
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                s.Tokens[token] = l.ID;
                Event(l, "Login", "Ingelogd", c);
                return "=" + token;
            }, token: false);
            On(app, "GET", "/LoginToken/DeleteToken", c =>
                c.Login != null && c.Login == Gebruiker(c["username"]) && s.Tokens.Remove(c["token"]) ? "=OK" : "*Onbekend token", token: false);

            // The user
            On(app, "GET", "/Mobile/User", c => c.Login == Gebruiker(c["username"])
                ? new { c.Login.Type, ID = c.Login.EntiteitID, LoginId = c.Login.ID, c.Login.Naam, c.Login.OTP } : throw Nee("Ongeldig token"));
            On(app, "POST", "/Mobile/User/EenmaligeCode", c =>
            {
                bool goed = c.Login.OTP && c["otpcode"] == c.Login.OtpCode;
                Event(c.Login, "OTP", goed ? "Eenmalige code juist" : "Eenmalige code onjuist", c);
                return goed ? "=OK" : "*Eenmalige code onjuist";
            });
            On(app, "POST", "/Mobile/User/Logout", c => { Event(c.Login, "Logout", "Uitgelogd", c); return "=OK"; });
            On(app, "GET", "/Mobile/User/LoginEvents", c => c.Int("loginID") == c.Login.ID
                ? s.LoginEvents.Where(e => e.fkLoginID == c.Login.ID).OrderByDescending(e => e.TimeStampUTC).ToList() : throw Nee("Geen toegang"));

            // Push registrations; "OS" is "iOS" or else Android (GCM), as in the app.
            On(app, "POST", "/Mobile/User/UpdateDeviceIDs", c =>
            {
                foreach (var p in s.PushRegistraties.Where(p => p.fkLoginID == c.Login.ID && p.OS == Os(c["OS"]) && p.DeviceToken == c["oldDeviceID"]))
                    p.DeviceToken = c["newDeviceID"];
                return "=OK";
            });
            On(app, "POST", "/Mobile/Apparaat/UpdateID", c =>
            {
                var lijst = s.PushRegistraties.Where(p => p.OS == Os(c["OS"]) && p.DeviceToken == c["oldDeviceID"]).ToList();
                lijst.ForEach(p => p.DeviceToken = c["newDeviceID"]);
                return "=" + lijst.Count;
            }, token: false);
            On(app, "POST", "/Mobile/User/RequestTestNotification", c =>
                s.PushRegistraties.Any(p => p.fkLoginID == c.Login.ID && p.OS == Os(c["OS"])) ? "=OK" : "*Geen apparaat aangemeld voor meldingen");
            On(app, "POST,DELETE", "/Mobile/User/UnregisterUserForNotifications", c =>
            {
                s.PushRegistraties.RemoveAll(p => p.fkLoginID == c.Login.ID);
                return "=OK";
            });
            On(app, "GET", "/Mobile/User/RegistrationsForUser", c => "=" + s.PushRegistraties.Count(p => p.fkLoginID == c.Login.ID));
            foreach (var (pad, os, veld) in new[] { ("Ios", "iOS", "devicetoken"), ("Gcm", "Android", "registrationID") })
            {
                // The reply is the registration, or null when it failed (also for an unknown token).
                On(app, "POST", $"/Mobile/User/{pad}Pushregistration", c =>
                {
                    if (c.Login == null || string.IsNullOrEmpty(c[veld])) return null;
                    var p = s.PushRegistraties.Find(r => r.fkLoginID == c.Login.ID && r.OS == os && r.DeviceToken == c[veld]);
                    if (p == null) s.PushRegistraties.Add(p = new PushRegistratie { ID = Volgend(s.PushRegistraties.Select(r => r.ID)), fkLoginID = c.Login.ID, OS = os, DeviceToken = c[veld] });
                    return PushModel(p);
                }, token: false);
                On(app, "DELETE", $"/Mobile/User/{pad}Pushregistration", c =>
                {
                    var p = s.PushRegistraties.Find(r => r.fkLoginID == c.Login?.ID && r.OS == os && r.DeviceToken == c[veld]);
                    s.PushRegistraties.Remove(p);
                    return PushModel(p);
                }, token: false);
            }

            // Profiles and lists: {rol} is the caller's role, {sub}/{id} an employee or employer within its reach.
            On(app, "GET", "/Mobile/{rol}", c => Subject(c));
            On(app, "GET", "/Mobile/{rol}/{sub}/{id:int}", c => Subject(c));
            foreach (var pre in new[] { "/Mobile/{rol}", "/Mobile/{rol}/{sub}/{id:int}" })
                On(app, "GET", pre + "/Werknemers", c =>
                {
                    var wg = Subject(c);
                    return s.Werkgevers.Contains(wg) ? Werknemers(wg).Where(w => InJaar(w.Jaar, c)).ToList() : throw Nee("Geen toegang");
                });
            On(app, "GET", "/Mobile/{rol}/Werkgevers", c =>
            {
                var k = Subject(c);
                return s.Klanten.Contains(k) ? Werkgevers(k).Where(w => InJaar(w.Jaar, c)).ToList() : throw Nee("Geen toegang");
            });
            On(app, "GET", "/Mobile/{rol}/Backups", c =>
            {
                var k = Subject(c);
                if (!s.Klanten.Contains(k)) throw Nee("Geen toegang");
                return s.Backups.Where(b => b.fkKlantID == k.ID && (c.Int("jaar") == 0 || b.Jaar == c.Int("jaar")))
                    .Select(b => new { b.Naam, b.Jaar, DatumTijd = b.DatumTijd.ToString("dd-MM-yyyy HH:mm"), b.Grootte, b.Omschrijving }).ToList();
            });

            // Files
            foreach (var pre in new[] { "/Mobile/{rol}", "/Mobile/{rol}/{sub}/{id:int}" })
            {
                On(app, "GET", pre + "/Dossier", c =>
                {
                    var sub = Subject(c);
                    int jaar = c.Int("jaar");
                    return s.Bestanden.Where(f => f.fkOwnerLoginID == sub.fkLoginID && Ziet(c.Login, f) && (jaar == 0 || f.Jaar == jaar || f.Jaar == 0))
                        .Select(f => FileVersion(f, f.Versies[^1], c.Login)).ToList();
                });
                On(app, "GET", pre + "/Dossier/{fv:int}", c =>
                {
                    var sub = Subject(c);
                    var (f, v) = Versie(c, int.Parse((string)c.R["fv"]));
                    if (f.fkOwnerLoginID != sub.fkLoginID) throw Nee("Bestand niet gevonden");
                    return "true".Equals(c["content"], StringComparison.OrdinalIgnoreCase) ? v.Inhoud : FileVersion(f, v, c.Login);
                });
                // An upload goes to the caller's own dossier; one with the name of an own upload becomes its new version.
                On(app, "POST", pre + "/Dossier", c =>
                {
                    if (Subject(c).fkLoginID != c.Login.ID) throw Nee("Geen toegang");
                    var v = new Versie
                    {
                        ID = Volgend(s.Bestanden.SelectMany(b => b.Versies).Select(x => x.ID)), Naam = c["naam"], GelezenDoor = { c.Login.ID },
                        DatumTijd = DateTime.ParseExact(c["datumTijd"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), Inhoud = Convert.FromBase64String(c["contents"])
                    };
                    var f = s.Bestanden.Find(b => b.fkOwnerLoginID == c.Login.ID && b.Jaar == 0 && b.Versies[^1].Naam == v.Naam);
                    if (f == null) s.Bestanden.Add(f = new Bestand { ID = Volgend(s.Bestanden.Select(b => b.ID)), fkOwnerLoginID = c.Login.ID });
                    f.Versies.Add(v);
                    return new { FileID = f.ID, FileVersionID = v.ID };
                });
                On(app, "DELETE", pre + "/Dossier", c =>
                {
                    var sub = Subject(c);
                    var f = s.Bestanden.Find(b => b.ID == c.Int("id"));
                    if (f == null || f.fkOwnerLoginID != c.Login.ID || sub.fkLoginID != c.Login.ID || f.Jaar != 0 || f.PeriodeNummer != null)
                        throw Nee("Bestand kan niet verwijderd worden");
                    s.Bestanden.Remove(f);
                    return "=OK";
                });
            }
            On(app, "PUT", "/Mobile/{rol}/MarkFileAsRead", c =>
            {
                Subject(c);
                var (_, v) = Versie(c, c.Int("fileversionid"));
                if (!v.GelezenDoor.Contains(c.Login.ID)) v.GelezenDoor.Add(c.Login.ID);
                return "=OK";
            });
            On(app, "POST", "/Mobile/{rol}/Share", c => Deel(c, true));
            On(app, "POST", "/Mobile/{rol}/Unshare", c => Deel(c, false));

            // Time registration
            On(app, "GET", "/Mobile/{rol}/OneCall", c =>
            {
                var eigen = Subject(c);
                var wg = c.Login.Type switch
                {
                    1 when c.Int("werknemerID") == eigen.ID => s.Werkgevers.Find(w => w.ID == eigen.fkWerkgeverID),
                    2 when c.Int("werkgeverID") == eigen.ID => eigen,
                    _ => throw Nee("Geen toegang")
                };
                DateTime van = Datum(c["begin"]), tot = Datum(c["einde"]);
                var o = Node(wg);
                o["fkWerkgeverID"] = wg.ID;
                o["Werknemers"] = new JsonArray((c.Login.Type == 1 ? new[] { eigen } : Werknemers(wg)).Select(wn =>
                {
                    var n = Node(wn);
                    n["fkWerknemerID"] = wn.ID;
                    n["Dienstverbanden"] = JsonSerializer.SerializeToNode(s.Dienstverbanden.Where(d => d.fkWerknemerID == wn.ID), State.Json);
                    n["Tijdregistraties"] = new JsonArray(s.Tijdregistraties.Where(r => r.fkWerknemerID == wn.ID && r.Datum <= tot && r.EindDatum >= van)
                        .Select(r => RegistratieModel(r, c.Login.Type)).ToArray());
                    return (JsonNode)n;
                }).ToArray());
                o["Afdelingen"] = JsonSerializer.SerializeToNode(s.Afdelingen.Where(a => a.fkWerkgeverID == wg.ID), State.Json);
                return o;
            });
            On(app, "POST", "/Mobile/{rol}/MaakTijdregistratie", c =>
            {
                Subject(c);
                if (c.Int("status") != 1) throw Nee("Een nieuwe registratie heeft status Ingevoerd");
                var r = Vul(new Registratie { ID = Volgend(s.Tijdregistraties.Select(x => x.ID)), fkOwnerLoginID = c.Login.ID, Versienummer = 2, fkTijdregistratieStatusID = 1 }, c);
                s.Tijdregistraties.Add(r);
                return "=" + r.ID;
            });
            On(app, "POST", "/Mobile/{rol}/UpdateTijdregistratie", c =>
            {
                var r = Registratie(c);
                int oud = r.fkTijdregistratieStatusID, nieuw = c.Int("status");
                if (oud == 4 || oud == 6 || nieuw != oud && !Overgangen(oud, c.Login.Type).Any(o => o.Nieuw == nieuw))
                    throw Nee("Deze statuswijziging is niet toegestaan");
                s.Tijdregistraties[s.Tijdregistraties.IndexOf(r)] = Vul(new Registratie { ID = r.ID, fkOwnerLoginID = r.fkOwnerLoginID, Versienummer = r.Versienummer, fkTijdregistratieStatusID = nieuw }, c);
                return "=OK";
            });
            On(app, "DELETE", "/Mobile/{rol}/VerwijderTijdregistratie", c =>
            {
                var r = Registratie(c);
                if (r.fkTijdregistratieStatusID == 4) throw Nee("Een verwerkte registratie kan niet verwijderd worden");
                s.Tijdregistraties.Remove(r);
                return "=OK";
            });

            // Portal: login codes and the script endpoint
            On(app, "POST", "/LoonOnlineLogin", c =>
                PortaalGebruiker(c["usernameLO"]) is { } g && g.LoginCodes.Remove(c["loginCode"] ?? "") ? "=OK" : "*invalid LO-user", token: false);
            On(app, "POST", "/psdata", Script, token: false);

            app.MapFallback(() => "*Onbekende aanroep");
        }

        Login Gebruiker(string username) => s.Logins.Find(l => string.Equals(l.Username, username, StringComparison.OrdinalIgnoreCase));
        PortaalGebruiker PortaalGebruiker(string username) => s.PortaalGebruikers.Find(g => g.Username == username);
        static string Os(string os) => os == "iOS" ? "iOS" : "Android";
        static int Volgend(IEnumerable<int> ids) => ids.DefaultIfEmpty().Max() + 1;
        static bool InJaar(int jaar, Call c) => c.Int("jaar") == 0 || jaar >= c.Int("jaar");
        static DateTime Datum(string d) => DateTime.ParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        static JsonObject Node(object o) => JsonSerializer.SerializeToNode(o, State.Json).AsObject();

        void Event(Login l, string type, string tekst, Call c) => s.LoginEvents.Add(new LoginEvent
        {
            LoginEventID = Volgend(s.LoginEvents.Select(e => e.LoginEventID)), fkLoginID = l.ID, EventType = type, EventDescription = tekst, IP = c.IP, TimeStampUTC = DateTime.UtcNow
        });

        static object PushModel(PushRegistratie p) => p == null ? null : p.OS == "iOS"
            ? new { p.fkLoginID, IosPushRegistrationID = p.ID, p.DeviceToken }
            : new { p.fkLoginID, GcmPushRegistrationID = p.ID, RegistrationID = p.DeviceToken };

        List<Profiel> Lijst(int type) => type switch { 1 => s.Werknemers, 2 => s.Werkgevers, 3 => s.Klanten, _ => new() };
        IEnumerable<Profiel> Werknemers(Profiel werkgever) => s.Werknemers.Where(w => w.fkWerkgeverID == werkgever.ID);
        IEnumerable<Profiel> Werkgevers(Profiel klant) => s.Werkgevers.Where(w => w.fkClientNumber == klant.Klantnummer);

        /// <summary>The profiles a login may see: its own, an employer's employees, a client's employers and their employees.</summary>
        List<Profiel> Bereik(Login l)
        {
            var r = Lijst(l.Type).Where(p => p.ID == l.EntiteitID).ToList();
            if (l.Type == 2) r.AddRange(r.SelectMany(Werknemers).ToList());
            if (l.Type == 3) r.AddRange(r.SelectMany(Werkgevers).SelectMany(wg => Werknemers(wg).Prepend(wg)).ToList());
            return r;
        }

        /// <summary>The profile a path names: /Mobile/{rol} the caller's own ({rol} must be its role), /Mobile/{rol}/{sub}/{id} one in its reach.</summary>
        Profiel Subject(Call c)
        {
            var eigen = Rollen[c.Login.Type] == (string)c.R["rol"] ? Bereik(c.Login).FirstOrDefault() : null;
            if (eigen == null || !c.R.ContainsKey("sub")) return eigen ?? throw Nee("Geen toegang");
            int id = int.Parse((string)c.R["id"]);
            var p = (string)c.R["sub"] == "Werknemer" ? s.Werknemers.Find(w => w.ID == id) : (string)c.R["sub"] == "Werkgever" ? s.Werkgevers.Find(w => w.ID == id) : null;
            return p != null && p != eigen && Bereik(c.Login).Contains(p) ? p : throw Nee("Geen toegang");
        }

        /// <summary>A file is seen by its owner, and by those with the owner in reach when it is a payroll file (Jaar set) or shared with them.</summary>
        bool Ziet(Login l, Bestand f) =>
            f.fkOwnerLoginID == l.ID || (f.Jaar != 0 || f.GedeeldMet.Contains(l.ID)) && Bereik(l).Any(p => p.fkLoginID == f.fkOwnerLoginID);

        (Bestand, Versie) Versie(Call c, int id)
        {
            var f = s.Bestanden.Find(b => b.Versies.Any(v => v.ID == id));
            return f != null && Ziet(c.Login, f) ? (f, f.Versies.Find(v => v.ID == id)) : throw Nee("Bestand niet gevonden");
        }

        object FileVersion(Bestand f, Versie v, Login l) => new
        {
            v.ID, fkFileID = f.ID, Grootte = v.Inhoud.Length, v.DatumTijd, Inhoud = (byte[])null, IsVisible = true,
            ContentHash = Convert.ToHexString(SHA256.HashData(v.Inhoud)), v.Naam, f.IsPublic, f.fkOwnerLoginID, f.fkFileTypeID,
            f.Jaar, f.PeriodeNummer, f.PeriodeSub, f.Tijdvak, f.NumIV, OwnerDisplayName = s.Logins.Find(o => o.ID == f.fkOwnerLoginID)?.Naam,
            f.FileType, IsUnread = !v.GelezenDoor.Contains(l.ID), OtherShareCount = f.GedeeldMet.Append(f.fkOwnerLoginID).Distinct().Count(i => i != l.ID)
        };

        /// <summary>Own uploads only (Jaar 0). Werknemer: shares with its employer. Werkgever: shares or unshares with its
        /// client an own upload or one an employee shared with it. Klant: unshares one shared with it.</summary>
        string Deel(Call c, bool delen)
        {
            var eigen = Subject(c);
            var (f, _) = Versie(c, c.Int("fileversionID"));
            if (f.Jaar != 0) throw Nee("Dit bestand kan niet gedeeld worden");
            int met = c.Login.Type switch
            {
                1 when delen && f.fkOwnerLoginID == c.Login.ID => s.Werkgevers.Find(w => w.ID == eigen.fkWerkgeverID)?.fkLoginID ?? 0,
                2 => s.Klanten.Find(k => k.Klantnummer == eigen.fkClientNumber)?.fkLoginID ?? 0,
                3 when !delen => c.Login.ID,
                _ => 0
            };
            if (met == 0) throw Nee("Geen toegang");
            if (!delen) f.GedeeldMet.Remove(met);
            else if (!f.GedeeldMet.Contains(met)) f.GedeeldMet.Add(met);
            return "=OK";
        }

        /// <summary>The status transitions offered per status and role (1 werknemer, 2 werkgever; others none): the werknemer
        /// saves (a change after the employer's verdict becomes Gewijzigd) and accepts an employer's change; the werkgever
        /// approves, rejects or changes. Verwerkt (4) and Afgevoerd (6) are final.</summary>
        static IEnumerable<(int Nieuw, string Naam, string Melding)> Overgangen(int status, int rol)
        {
            if (status == 4 || status == 6 || rol > 2) yield break;
            if (rol == 1)
            {
                if (status == 8) yield return (2, "Akkoord", "Akkoord met de wijziging van de werkgever");
                yield return (status <= 1 ? 1 : 5, "Opslaan", "Registratie opslaan");
                yield break;
            }
            if (status != 2) yield return (2, "Goedkeuren", "Registratie goedkeuren");
            if (status != 3 && status != 7) yield return (3, "Afkeuren", "Registratie afkeuren");
            yield return (8, "Wijzigen", "Registratie wijzigen als werkgever");
        }

        JsonNode RegistratieModel(Registratie r, int rol)
        {
            var n = Node(r);
            n["Functie"] = s.Dienstverbanden.Find(d => d.ID == r.fkDienstverbandID)?.Inkomstenperiodes.Find(p => p.Begindatum <= r.Datum && r.Datum <= p.Einddatum)?.Functie;
            n["StatusOvergangen"] = JsonSerializer.SerializeToNode(Overgangen(r.fkTijdregistratieStatusID, rol).Select(o => new
            {
                RegistratieID = r.ID, fkOudeStatusID = r.fkTijdregistratieStatusID, fkNieuweStatusID = o.Nieuw, o.Naam, herhalingsCode = "", o.Melding, r.fkWerknemerID, r.fkDienstverbandID
            }), State.Json);
            return n;
        }

        /// <summary>The registration registratieID names, when its employee is in the caller's reach (werknemer or werkgever).</summary>
        Registratie Registratie(Call c)
        {
            Subject(c);
            var r = s.Tijdregistraties.Find(x => x.ID == c.Int("registratieID"));
            return r != null && c.Login.Type <= 2 && Bereik(c.Login).Any(p => s.Werknemers.Contains(p) && p.ID == r.fkWerknemerID) ? r : throw Nee("Registratie niet gevonden");
        }

        /// <summary>Fills a registration from the fields the app sends.</summary>
        Registratie Vul(Registratie r, Call c)
        {
            var wn = s.Werknemers.Find(w => w.ID == c.Int("werknemerID"));
            if (wn == null || c.Login.Type > 2 || !Bereik(c.Login).Contains(wn)) throw Nee("Geen toegang tot deze werknemer");
            r.fkWerknemerID = wn.ID;
            r.fkTijdregistratieTypeID = c.Int("tijdregistratieTypeID") is 1 or 5 ? c.Int("tijdregistratieTypeID") : throw Nee("Onbekend registratietype");
            var dv = s.Dienstverbanden.Find(d => d.ID == c.Int("dienstverbandID") && d.fkWerknemerID == wn.ID);
            if (dv == null && (c.Int("dienstverbandID") != 0 || r.fkTijdregistratieTypeID == 1)) throw Nee("Onbekend dienstverband");
            r.fkDienstverbandID = dv?.ID ?? 0;
            r.NumIV = int.TryParse(dv?.NumIV, out var numIV) ? numIV : 0;
            r.Datum = Datum(c["datum"]);
            r.EindDatum = Datum(c["eindDatum"]);
            r.BeginTijd = TimeSpan.ParseExact(c["begintijd"], @"hh\:mm", CultureInfo.InvariantCulture);
            r.EindTijd = TimeSpan.ParseExact(c["eindtijd"], @"hh\:mm", CultureInfo.InvariantCulture);
            r.isHeleDag = bool.Parse(c["isHeleDag"]);
            r.Opmerking = c["opmerking"];
            r.fkBoekingsTypeID = c.Int("boekingsTypeID");
            r.fkVerlofVerzuimTypeID = c.Int("verlofVerzuimTypeID");
            if (c["Versienummer"] != null) r.Versienummer = c.Int("Versienummer");
            return r;
        }

        /// <summary>The portal's script endpoint. Arguments is JSON whose string values the app wraps in single quotes.</summary>
        object Script(Call c)
        {
            static object Ok(object data) => new { Status = "OK", Data = data };
            static object Fout(string reden) => new { Status = "ERROR", Data = reden };
            if (c["Token"] != s.Portaal.Token) return Fout("Ongeldig token");
            var a = JsonNode.Parse(c["Arguments"] ?? "{}").AsObject().ToDictionary(p => p.Key, p => p.Value?.ToString().Trim('\''), StringComparer.OrdinalIgnoreCase);
            PortaalGebruiker g;
            switch (c["Script"])
            {
                case "ValidateUserSecure":
                    g = PortaalGebruiker(a["Username"]);
                    return Ok(g != null && State.Match(s.Ontsleutel(a["EncryptedPassword"]), g.Hash) ? new List<string> { g.Username } : new List<string>());
                case "RegisterAndroidDevice":
                case "RegisterIosDevice":
                    if ((g = PortaalGebruiker(a["gebruikersnaam"])) == null) return Fout("Onbekende gebruiker");
                    g.Apparaten.RemoveAll(x => x.DeviceToken == a["deviceToken"]);
                    g.Apparaten.Add(new Apparaat { OS = c["Script"] == "RegisterIosDevice" ? "iOS" : "Android", DeviceToken = a["deviceToken"], DeviceNaam = a["deviceNaam"] });
                    return Ok($"Apparaat {a["deviceNaam"]} aangemeld voor {g.Username}");
                case "devtest":
                    if ((g = PortaalGebruiker(a["gebruikersnaam"])) == null) return Fout("Onbekende gebruiker");
                    int aantal = g.Apparaten.Count;
                    g.Apparaten.Clear();
                    return Ok($"{aantal} apparaat/apparaten afgemeld voor {g.Username}");
                case "UpdateDeviceToken":
                    var apparaten = s.PortaalGebruikers.SelectMany(x => x.Apparaten).Where(x => x.DeviceToken == a["OldToken"]).ToList();
                    apparaten.ForEach(x => x.DeviceToken = a["NewToken"]);
                    return Ok($"{apparaten.Count} apparaat/apparaten bijgewerkt");
                case "SetPushQueryResult":
                    var vraag = PortaalGebruiker(a["Username"])?.Vragen.Find(q => q.Code == a["UUID"] && q.Antwoord == null);
                    if (vraag == null) return Fout("Onbekende vraag");
                    vraag.Antwoord = int.Parse(a["QueryResult"]);
                    return Ok("Antwoord ontvangen");
                default:
                    return Fout("Onbekend script");
            }
        }
    }
}
