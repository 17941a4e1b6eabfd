// The phone itself (no package stands behind it): the launcher that installs an Android head and
// starts its main-launcher activity, and the plain text screen that prints the shown page
// after each input and hands the app taps, typing, dialog answers and device events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Android.Views;
using Android.Views.Autofill;
using Android.Widget;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AndroidApp = Android.App;
using Application = Xamarin.Forms.Application;
using View = Xamarin.Forms.View;

namespace AlviVio.Stubs
{
    public static class Telefoon
    {
        public static AndroidApp.Activity Activity { get; private set; }
        public static bool OpVoorgrond { get; private set; }

        // Installs the app (its AndroidManifest.xml) and starts the activity marked MainLauncher.
        public static AndroidApp.Activity StartApp(Assembly app)
        {
            var type = app.GetTypes().Single(t => t.GetCustomAttribute<AndroidApp.ActivityAttribute>()?.MainLauncher == true);
            using (var manifest = app.GetManifestResourceStream("AndroidManifest.xml"))
                AndroidApp.Application.Installeer(XElement.Load(manifest));
            PhoneDialogs.Reset();
            Plugin.PushNotification.CrossPushNotification.Phone.Reset();
            PhoneScreen.Leeg();
            // The phone's Documents folder is in its data folder (.NET reads it from XDG_DOCUMENTS_DIR).
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(PhoneData.Folder, "Documents")).FullName);
            Activity = (AndroidApp.Activity)Activator.CreateInstance(type);
            Activity.Create(null);
            // Only OnCreate and OnStart run here; an Android launch goes on to OnResume, which
            // this phone never calls.
            Activity.Start();
            OpVoorgrond = true;
            CrossPushNotification.Phone.Start();
            Hoofdthread.Pump();
            return Activity;
        }

        /// <summary>
        /// Going to the background calls only OnStop, without the OnPause that Android calls first.
        /// Resuming calls only OnStart, without Android's OnRestart and OnResume.
        /// </summary>
        public static void Slaap() { if (OpVoorgrond) { OpVoorgrond = false; Activity.Stop(); } }
        public static void Hervat() { if (!OpVoorgrond) { OpVoorgrond = true; Activity.Start(); } }
    }

    public static class PhoneScreen
    {
        public const string Hulp = "commando's: tap N | type N tekst | pick N i | toggle N | select N i | refresh N | menu N i ACTIE | answer N [tekst] | "
            + "back | flyout | push TYPE JSON | token | link URL | sleep | resume | quit";

        sealed class Gebruik : Exception { public Gebruik(string m) : base(m) { } }
        sealed record Rijen(ListView Lijst, List<(int Groep, int Index, Cell Cel)> Cellen);
        sealed record TabelCel(TableView Tabel, Cell Cel);
        sealed class Houder : ViewGroup { }

        static readonly List<object> nummers = new List<object>();
        static readonly ConditionalWeakTable<VisualElement, Android.Views.View> natief = new ConditionalWeakTable<VisualElement, Android.Views.View>();
        static List<Page> getoond = new List<Page>();
        static List<string> regels;
        static int toasts, fouten, commits;

        internal static void Leeg()
        {
            nummers.Clear();
            getoond = new List<Page>();
            toasts = commits = 0;
            fouten = Hoofdthread.Fouten.Count;
            regels = null;
        }

        // Drives the phone from a reader until `quit` or its end, printing the page after each line.
        public static void Run(TextReader invoer, TextWriter uitvoer)
        {
            uitvoer.Write(Scherm());
            for (string regel; (regel = invoer.ReadLine()) != null && regel.Trim() != "quit";)
                uitvoer.Write(Execute(regel));
        }

        // Runs one input line, lets the app finish its work and returns the page as printed.
        public static string Execute(string regel)
        {
            string melding = null;
            if (regels == null)  // the numbers refer to the page as shown; its messages come with this answer
            {
                var (t, f, c) = (toasts, fouten, commits);
                Scherm();
                (toasts, fouten, commits) = (t, f, c);
            }
            try { Voer(regel.Trim()); }
            catch (Gebruik g) { melding = "?? " + g.Message + "\n"; }
            catch (Exception e) { lock (Hoofdthread.Fouten) Hoofdthread.Fouten.Add(e); }
            Hoofdthread.Pump();
            return melding + Scherm();
        }

        static void Voer(string regel)
        {
            var woorden = regel.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (woorden.Length == 0) return;
            string rest = woorden.Length > 2 ? woorden[2] : "";
            switch (woorden[0])
            {
                case "tap": Tik(Element(woorden)); break;
                case "type": Typ(Element(woorden), rest); break;
                case "pick": ((Aan(Element(woorden)) as Picker) ?? throw new Gebruik("geen keuzelijst")).SelectedIndex = Getal(rest); break;
                case "toggle": Schakel(Aan(Element(woorden))); break;
                case "select": Kies(Element(woorden), Getal(rest)); break;
                case "refresh":  // pull to refresh
                    var lv = (Element(woorden) as Rijen)?.Lijst ?? throw new Gebruik("geen lijst");
                    if (lv.IsPullToRefreshEnabled) ((IListViewController)lv).SendRefreshing(); else throw new Gebruik("niet te vernieuwen");
                    break;
                case "menu": var m = rest.Split(' ', 2); Menu(Element(woorden), Getal(m[0]), m.Length > 1 ? m[1] : ""); break;
                case "answer": Antwoord(Getal(woorden.Length > 1 ? woorden[1] : ""), woorden.Length > 2 ? woorden[2] : null); break;
                case "back": Terug(); break;
                case "flyout":
                    var f = getoond.OfType<FlyoutPage>().FirstOrDefault() ?? throw new Gebruik("geen menu");
                    f.IsPresented = !f.IsPresented;
                    break;
                case "push":
                    CrossPushNotification.Phone.Receive(new Dictionary<string, object> { ["notificationID"] = Guid.NewGuid().ToString(),
                        ["notificationType"] = woorden.Length > 1 ? woorden[1] : "", ["content"] = rest });
                    break;
                case "token": CrossPushNotification.Phone.SetToken(Guid.NewGuid().ToString("N")); break;
                case "link": Application.Current.SendOnAppLinkRequestReceived(new Uri(woorden.Length > 1 ? woorden[1] : throw new Gebruik("link URL"))); break;
                case "sleep": Telefoon.Slaap(); break;
                case "resume": Telefoon.Hervat(); break;
                default:
                    if (int.TryParse(woorden[0], out _) && PhoneDialogs.Pending.Count > 0) { Voer("answer " + regel); break; }
                    throw new Gebruik(Hulp);
            }
        }

        static int Getal(string s) => int.TryParse(s, out var n) ? n : throw new Gebruik("getal verwacht: " + s);

        static object Element(string[] woorden)
        {
            int n = Getal(woorden.Length > 1 ? woorden[1] : "");
            return n >= 1 && n <= nummers.Count ? nummers[n - 1] : throw new Gebruik("geen element " + n);
        }

        static object Aan(object o) => o is VisualElement { IsEnabled: false } ? throw new Gebruik("staat uit") : o;

        static void Tik(object o)
        {
            Aan(o);
            switch (o)
            {
                case IButtonController b: b.SendPressed(); b.SendReleased(); b.SendClicked(); break;
                case MenuItem mi: ((IMenuItemController)mi).Activate(); break;
                case TabelCel c: ((ITableViewController)c.Tabel).Model.RowSelected(c.Cel); break;
                case WebView w when Natief(w) is WebViewRenderer r: r.DispatchTouchEvent(new MotionEvent()); break;
                case Switch: Schakel(o); break;
                default: throw new Gebruik("niet aan te tikken");
            }
        }

        static void Typ(object o, string tekst)
        {
            if (o is VisualElement v && !v.IsEnabled || o is InputView { IsReadOnly: true }) throw new Gebruik("staat uit");
            switch (o)
            {
                // The whole text is set at once, so TextChanged fires once with the full value.
                // Typing on Android changes the text, and raises the event, key by key.
                case Entry e: e.Text = tekst; break;
                case DatePicker dp: dp.Date = DateTime.Parse(tekst, new CultureInfo("nl-NL")); break;
                case TimePicker tp: tp.Time = TimeSpan.Parse(tekst, CultureInfo.InvariantCulture); break;
                default: throw new Gebruik("geen invoerveld");
            }
        }

        static void Schakel(object o)
        {
            switch (o)
            {
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case TabelCel { Cel: SwitchCell sc }: sc.On = !sc.On; break;
                default: throw new Gebruik("geen schakelaar");
            }
        }

        static (int Groep, int Index, Cell Cel) Rij(object o, int i) =>
            o is Rijen r ? (i >= 0 && i < r.Cellen.Count ? r.Cellen[i] : throw new Gebruik("geen rij " + i)) : throw new Gebruik("geen lijst");

        static void Kies(object o, int i)
        {
            var (groep, index, cel) = Rij(o, i);
            var lijst = ((Rijen)o).Lijst;
            if (groep < 0) lijst.NotifyRowTapped(index, cel); else lijst.NotifyRowTapped(groep, index, cel);
        }

        static void Menu(object o, int i, string actie)
        {
            var item = Rij(o, i).Cel.ContextActions.FirstOrDefault(a => string.Equals(a.Text, actie, StringComparison.OrdinalIgnoreCase))
                ?? throw new Gebruik("geen actie " + actie);
            ((IMenuItemController)item).Activate();
        }

        static void Antwoord(int keuze, string tekst)
        {
            PendingDialog d;
            lock (PhoneDialogs.Pending) d = PhoneDialogs.Pending.FirstOrDefault() ?? throw new Gebruik("geen dialoog");
            if (keuze < 0 || keuze >= d.Choices.Count) throw new Gebruik("geen keuze " + keuze);
            d.Answer(keuze, tekst);
        }

        // Android's back button: the top page may handle it (a NavigationPage pops), else a modal page
        // closes, else the app goes to the background.
        static void Terug()
        {
            var nav = Application.Current.MainPage.Navigation;
            var boven = nav.ModalStack.Count > 0 ? nav.ModalStack[nav.ModalStack.Count - 1] : Application.Current.MainPage;
            if (boven.SendBackButtonPressed()) return;
            if (nav.ModalStack.Count > 0) nav.PopModalAsync(); else Telefoon.Slaap();
        }

        // The shown pages: from the modal on top (or MainPage) down to the page in front, then the
        // flyout menus.
        static List<Page> Paginas(out Page voorste)
        {
            var pad = new List<Page>();
            var flyouts = new List<Page>();
            voorste = null;
            var app = Application.Current;
            if (app?.MainPage == null) return pad;
            var modals = app.MainPage.Navigation.ModalStack;
            for (var p = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage; p != null;)
            {
                pad.Add(p);
                voorste = p;
                if (p is FlyoutPage f && f.Flyout != null) flyouts.Add(f.Flyout);
                p = p switch { FlyoutPage f2 => f2.Detail, NavigationPage n => n.CurrentPage, _ => null };
            }
            return pad.Concat(flyouts).ToList();
        }

        // Pages that leave the screen disappear, new ones appear (with the platform enabled, so Forms
        // sends them their alerts); true when anything changed.
        static bool Verschijn()
        {
            var nu = Paginas(out _);
            bool veranderd = false;
            foreach (var p in getoond.Where(p => !nu.Contains(p)).Reverse().ToList())
            {
                p.SendDisappearing();
                if (p.Parent == null) Ruim(p);
                veranderd = true;
            }
            foreach (var p in nu)
            {
                p.IsPlatformEnabled = true;
                if (!getoond.Contains(p)) { p.SendAppearing(); veranderd = true; }
            }
            getoond = nu;
            return veranderd;
        }

        // A page that left the app (replaced or popped) loses its native views: the renderers let go
        // of their elements and the effects detach.
        static void Ruim(Element e)
        {
            foreach (var k in ((IElementController)e).LogicalChildren) Ruim(k);
            if (!(e is VisualElement v) || !natief.TryGetValue(v, out var n)) return;
            natief.Remove(v);
            if (n is WebViewRenderer r) r.SetElement(null); else v.EffectControlProvider = null;
        }

        static string Scherm()
        {
            for (int i = 0; i < 5 && Verschijn(); i++) Hoofdthread.Pump();
            nummers.Clear();
            regels = new List<string>();
            Paginas(out var voorste);
            if (!Telefoon.OpVoorgrond) regels.Add("(de app staat op de achtergrond: resume)");
            else if (voorste == null) regels.Add("(geen pagina)");
            else
            {
                var menu = getoond.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
                if (menu != null) { regels.Add("-- menu --"); Loop(menu.Flyout); regels.Add("-- einde menu --"); }
                regels.Add("== " + (string.IsNullOrEmpty(voorste.Title) ? voorste.GetType().Name : voorste.Title) + " ==");
                foreach (var item in getoond.SelectMany(p => p.ToolbarItems).Distinct()) Nummer(item, "{" + Glyf(item.Text ?? (item.IconImageSource as FontImageSource)?.Glyph) + "}");
                Loop(voorste);
            }
            Meldingen();
            return string.Join("\n", regels) + "\n";
        }

        // Toasts, loading, autofill, errors of the app and the dialogs that wait for an answer.
        static void Meldingen()
        {
            lock (PhoneDialogs.Toasts)
            {
                if (toasts > PhoneDialogs.Toasts.Count) toasts = 0;
                foreach (var t in PhoneDialogs.Toasts.Skip(toasts)) regels.Add("Toast: " + t);
                toasts = PhoneDialogs.Toasts.Count;
            }
            if (PhoneDialogs.Loading != null) regels.Add("Laden: " + PhoneDialogs.Loading);
            var autofill = (AutofillManager)AndroidApp.Application.Context.GetSystemService(Java.Lang.Class.FromType(typeof(AutofillManager)));
            if (autofill.Commits > commits) regels.Add("Autofill: invoer vastgelegd (commit)");
            commits = autofill.Commits;
            lock (Hoofdthread.Fouten)
            {
                foreach (var e in Hoofdthread.Fouten.Skip(fouten)) regels.Add("!! Fout in de app: " + string.Join("\n   ", e.ToString().Split('\n').Take(4)));
                fouten = Hoofdthread.Fouten.Count;
            }
            lock (PhoneDialogs.Pending)
            {
                foreach (var d in PhoneDialogs.Pending)
                {
                    regels.Add($"-- {d.Kind}: {d.Title}");
                    if (!string.IsNullOrEmpty(d.Message)) regels.Add("   " + d.Message);
                    if (d.Kind == "prompt") regels.Add($"   invoer ({d.InputType}): {d.Placeholder}");
                    regels.Add("   " + string.Join("  ", d.Choices.Select((c, i) => $"{i}={c}{(d.Destructive == i ? "(!)" : "")}")));
                }
                if (PhoneDialogs.Pending.Count > 0) regels.Add("(antwoord op de eerste: answer N [tekst])");
            }
        }

        static void Nummer(object o, string tekst)
        {
            nummers.Add(o);
            regels.Add($"[{nummers.Count}] {tekst}" + (o is VisualElement { IsEnabled: false } ? " (uit)" : ""));
        }

        // Icon-font glyphs (private use area) are shown by their code.
        static string Glyf(string tekst) => string.Concat((tekst ?? "").Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"<{(int)c:X4}>" : c.ToString()));
        static bool Icoon(string tekst) => tekst.Length > 0 && tekst.All(c => c >= '\uE000' && c <= '\uF8FF');
        static string Tekst(Label l) => (l.FormattedText?.ToString() ?? l.Text ?? "").Replace('\n', ' ').Trim();
        static string AanUit(bool b) => b ? "aan" : "uit";

        static void Loop(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            if (e is VisualElement metEffect && metEffect.Effects.Count > 0) Natief(metEffect);
            switch (e)
            {
                case Label l: var tekst = Tekst(l); if (tekst != "" && !Icoon(tekst)) regels.Add(tekst); break;
                case Button b: Nummer(b, "[" + Glyf(b.Text) + "]"); break;
                case Entry en: Invoer(en, en.Placeholder, en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text); break;
                case Switch s: Nummer(s, "schakelaar: " + AanUit(s.IsToggled)); break;
                case Picker p:
                    Nummer(p, $"{p.Title}: {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}  ("
                        + string.Join(", ", p.Items.Select((x, i) => $"{i} {x}")) + ")");
                    break;
                case DatePicker dp: Nummer(dp, "datum: " + dp.Date.ToString(dp.Format ?? "d", new CultureInfo("nl-NL"))); break;
                case TimePicker tp: Nummer(tp, "tijd: " + tp.Time.ToString(@"hh\:mm")); break;
                case WebView w: Web(w); break;
                case ListView lv: Lijst(lv); break;
                case TableView tv: Tabel(tv); break;
                case Grid g: foreach (var rij in g.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key)) Rij(rij.OrderBy(Grid.GetColumn)); break;
                case StackLayout { Orientation: StackOrientation.Horizontal } sl: Rij(sl.Children); break;
                default: foreach (var k in ((IElementController)e).LogicalChildren) Loop(k); break;
            }
        }

        // Views side by side that take a line each share one line.
        static void Rij(IEnumerable<View> kinderen)
        {
            int voor = regels.Count;
            foreach (var k in kinderen) Loop(k);
            if (regels.Count - voor < 2 || regels.Count - voor != kinderen.Count(k => k.IsVisible)) return;
            var samen = string.Join("  ", regels.Skip(voor));
            regels.RemoveRange(voor, regels.Count - voor);
            regels.Add(samen);
        }

        // An input without placeholder is named by the label just above it.
        static void Invoer(VisualElement v, string naam, string waarde)
        {
            if (string.IsNullOrEmpty(naam) && regels.Count > 0 && !regels[^1].StartsWith("[") && !regels[^1].StartsWith("=="))
            {
                naam = regels[^1];
                regels.RemoveAt(regels.Count - 1);
            }
            string autofill = "";
            if (natief.TryGetValue(v, out var n) && n is ViewRenderer { Control: EditText et } && et.ImportantForAutofill == ImportantForAutofill.Yes)
                autofill = "  (autofill" + (et.AutofillHints == null ? "" : ": " + string.Join(", ", et.AutofillHints)) + ")";
            Nummer(v, $"{naam}: {waarde}{autofill}");
        }

        static IEnumerable<string> Teksten(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            if (e is Label l) { var t = Tekst(l); if (t != "" && !Icoon(t)) yield return t; }
            else if (e is Button b) yield return "[" + Glyf(b.Text) + "]";
            else if (e is Entry en) yield return en.Text;
            else foreach (var k in ((IElementController)e).LogicalChildren) foreach (var t in Teksten(k)) yield return t;
        }

        static string CelTekst(Cell c) => c switch
        {
            TextCell t => t.Text + (string.IsNullOrEmpty(t.Detail) ? "" : " | " + t.Detail),
            SwitchCell s => s.Text + ": " + AanUit(s.On),
            ViewCell vc when vc.View != null => string.Join(" | ", Teksten(vc.View)),
            _ => "",
        };

        static void Lijst(ListView lv)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var rijen = new Rijen(lv, new List<(int, int, Cell)>());
            Nummer(rijen, "lijst:" + (lv.IsRefreshing ? " (vernieuwt)" : ""));
            void Rij(int groep, int index, Cell cel)
            {
                var acties = cel.HasContextActions ? "  {" + string.Join(", ", cel.ContextActions.Select(a => a.Text)) + "}" : "";
                regels.Add($"    {rijen.Cellen.Count}: {CelTekst(cel)}{acties}");
                rijen.Cellen.Add((groep, index, cel));
            }
            if (!lv.IsGroupingEnabled) { for (int i = 0; i < items.Count; i++) Rij(-1, i, items[i]); return; }
            for (int g = 0; g < items.Count; g++)
            {
                var groep = items.GetGroup(g);
                regels.Add("  # " + CelTekst(groep.HeaderContent));
                for (int i = 0; i < groep.Count; i++) Rij(g, i, groep[i]);
            }
        }

        static void Tabel(TableView tv)
        {
            foreach (var sectie in tv.Root)
            {
                if (!string.IsNullOrEmpty(sectie.Title)) regels.Add("  # " + sectie.Title);
                foreach (var cel in sectie)
                {
                    if (cel is ViewCell vc) Loop(vc.View);
                    else Nummer(new TabelCel(tv, cel), CelTekst(cel));
                }
            }
        }

        static void Web(WebView w)
        {
            if (!(Natief(w) is WebViewRenderer r)) { Nummer(w, "web: " + ((w.Source as UrlWebViewSource)?.Url ?? "(html)")); return; }
            var s = r.Control.Settings;
            Nummer(w, $"web: {r.Control}  (bestanden {AanUit(s.AllowFileAccess)}, vanuit bestand-URL's {AanUit(s.AllowFileAccessFromFileURLs)}, "
                + $"universeel {AanUit(s.AllowUniversalAccessFromFileURLs)}, content {AanUit(s.AllowContentAccess)}, javascript {AanUit(s.JavaScriptEnabled)}"
                + ((r.Parent as ViewGroup)?.DisallowIntercept == true ? ", houdt aanrakingen zelf" : "") + ")");
        }

        // The native view of an element, made once: the renderer the head registered for it (through
        // the Forms registrar), or a plain one that gives its effects their control.
        static Android.Views.View Natief(VisualElement ve)
        {
            if (natief.TryGetValue(ve, out var n)) return n;
            if (ve is WebView w && Registrar.Registered.GetHandlerTypeForObject(w) is Type t && typeof(WebViewRenderer).IsAssignableFrom(t))
            {
                var renderer = Registrar.Registered.GetHandlerForObject<WebViewRenderer>(w, AndroidApp.Application.Context);
                renderer.Parent = new Houder();
                natief.Add(ve, renderer);
                renderer.SetElement(w);
                return renderer;
            }
            // A web view whose head registers no WebViewRenderer of its own gets no native view
            // here. Xamarin.Forms would give it its default WebViewRenderer.
            if (ve is WebView) { natief.Add(ve, null); return null; }
            var gewoon = new ViewRenderer { Control = ve is InputView ? new EditText() : new Android.Views.View() };
            natief.Add(ve, gewoon);
            ve.EffectControlProvider = gewoon;
            return gewoon;
        }
    }
}
