// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, WebViewRenderer,
// PlatformEffect, ExportRenderer) and the platform services Forms needs off a phone: one main-thread
// queue, timers, named sizes, the store behind Application.Properties ($PHONE_DATA_DIR) and the
// alerts Forms sends through MessagingCenter, shown as AlviVio.Stubs.PhoneDialogs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlviVio.Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments go unused in this stub, while Xamarin.Forms keeps the activity as its
        /// context.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Hoofdthread.Installeer();
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            DependencyService.Register<IDeserializer, Platform.Android.Deserializer>();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using global::Android.Views;

    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool gestart;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Meldingen.Abonneer();
        }

        // The first start starts the app; a start after a stop resumes it.
        protected override void OnStart()
        {
            if (gestart) application.SendResume(); else application.SendStart();
            gestart = true;
        }

        protected override void OnStop() => application.SendSleep();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, View> { }

    // The native view of an element that carries effects: an EditText for text input.
    sealed class ViewRenderer : ViewGroup, IEffectControlProvider
    {
        public View Control;
        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect) { platformEffect.SetContainer(this); platformEffect.SetControl(Control); }
        }
    }

    public class WebViewRenderer : ViewGroup, IRegisterable, IWebViewDelegate
    {
        /// <summary>
        /// The context is dropped here; in Xamarin.Forms the renderer hands it to its Android view
        /// base class.
        /// </summary>
        public WebViewRenderer(global::Android.Content.Context context) { }
        public global::Android.Webkit.WebView Control { get; private set; }
        public WebView Element { get; private set; }

        public void SetElement(WebView element)
        {
            var oud = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<WebView>(oud, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.OldElement != null) e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            if (e.NewElement == null) return;
            if (Control == null) Control = new global::Android.Webkit.WebView { Parent = this };
            e.NewElement.PropertyChanged += OnElementPropertyChanged;
            e.NewElement.Source?.Load(this);
        }

        void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Element.Source?.Load(this);
        }

        // The renderer hands touches on to its web view.
        public override bool DispatchTouchEvent(MotionEvent e) => Control.DispatchTouchEvent(e);

        void IWebViewDelegate.LoadHtml(string html, string baseUrl) => Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);
        void IWebViewDelegate.LoadUrl(string url) => Control.LoadUrl(url);
    }

    sealed class PlatformServices : IPlatformServices
    {
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public bool IsInvokeRequired => Thread.CurrentThread != Hoofdthread.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => (global::Android.App.Application.Context.Resources.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask)
            == global::Android.Content.Res.UiMode.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Hoofdthread.Post(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16, NamedSize.Title => 24,
            _ => typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14,
        };

        // Runs the callback on the main thread after each interval until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Hoofdthread.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // Nothing is measured, drawn or opened outside the app on the text screen.
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        /// <summary>
        /// This stub throws here, while Xamarin.Forms on Android downloads the stream over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Device.OpenUri throws in this stub, while Xamarin.Forms on Android opens the URI through
        /// a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    // Animation frames, 60 a second, on the main thread.
    sealed class PhoneTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Hoofdthread.Post(() => SendSignals()), null, 0, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The sizes are fixed in this stub, while Xamarin.Forms reads them from the display
        /// metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(411, 891);
        public override double ScalingFactor => 2.625;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub returns an empty dictionary, while Xamarin.Forms on Android fills it with the
        /// styles behind Device.Styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties, kept in $PHONE_DATA_DIR/PropertyStore.forms.
    sealed class Deserializer : IDeserializer
    {
        static string Bestand => Path.Combine(PhoneData.Folder, "PropertyStore.forms");
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(Bestand)) return Task.FromResult<IDictionary<string, object>>(null);
            using var stroom = File.OpenRead(Bestand);
            return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stroom));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using var stroom = File.Create(Bestand);
            serializer.WriteObject(stroom, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    // DisplayAlert, DisplayActionSheet and DisplayPromptAsync reach the platform as messages.
    static class Meldingen
    {
        static readonly object abonnee = new object();

        public static void Abonneer()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(abonnee, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(abonnee, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(abonnee, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(abonnee, Page.AlertSignalName, async (p, a) =>
            {
                var d = PhoneDialogs.Show(new PendingDialog { Kind = a.Accept == null ? "alert" : "confirm", Title = a.Title, Message = a.Message,
                    Choices = a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel } });
                a.SetResult(a.Accept != null && (await d.Result).Choice == 0);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(abonnee, Page.ActionSheetSignalName, async (p, a) =>
            {
                var keuzes = (a.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                int? destructief = null;
                if (a.Destruction != null) { destructief = keuzes.Count; keuzes.Add(a.Destruction); }
                if (a.Cancel != null) keuzes.Add(a.Cancel);
                var d = PhoneDialogs.Show(new PendingDialog { Kind = "actionsheet", Title = a.Title, Choices = keuzes, Destructive = destructief });
                a.SetResult(keuzes[(await d.Result).Choice]);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(abonnee, Page.PromptSignalName, async (p, a) =>
            {
                var d = PhoneDialogs.Show(new PendingDialog { Kind = "prompt", Title = a.Title, Message = a.Message, Choices = new[] { a.Accept, a.Cancel },
                    Placeholder = a.Placeholder, InputType = a.Keyboard == Keyboard.Numeric ? "Number" : "Default" });
                var (keuze, tekst) = await d.Result;
                tekst ??= a.InitialValue ?? "";
                a.SetResult(keuze != 0 ? null : a.MaxLength >= 0 && tekst.Length > a.MaxLength ? tekst.Substring(0, a.MaxLength) : tekst);
            });
        }
    }
}

namespace AlviVio.Stubs
{
    // The phone's main thread: one queue of work (Android's main looper), run by whoever drives the
    // phone (its screen or a test) between inputs. Its SynchronizationContext posts to the same queue.
    public static class Hoofdthread
    {
        static readonly BlockingCollection<Action> wachtrij = new BlockingCollection<Action>();
        static int lopend;  // async void methods started and not yet done
        public static Thread Thread { get; private set; }
        public static readonly List<Exception> Fouten = new List<Exception>();

        internal static void Installeer()
        {
            Thread = Thread.CurrentThread;
            while (wachtrij.TryTake(out _)) { }
            lopend = 0;
            SynchronizationContext.SetSynchronizationContext(new Context());
        }

        public static void Post(Action actie) => wachtrij.Add(actie);

        // Runs queued work until the app is idle: nothing queued for a moment and no async void
        // method still busy, unless a dialog waits for its answer; at most `max` seconds.
        public static void Pump(double max = 5)
        {
            var eind = DateTime.UtcNow.AddSeconds(max);
            var stil = DateTime.UtcNow;
            while (DateTime.UtcNow < eind)
            {
                if (wachtrij.TryTake(out var actie, 10))
                {
                    try { actie(); } catch (Exception e) { lock (Fouten) Fouten.Add(e); }
                    stil = DateTime.UtcNow;
                    continue;
                }
                bool wacht;
                lock (PhoneDialogs.Pending) wacht = lopend > 0 && PhoneDialogs.Pending.Count == 0;
                if (!wacht && (DateTime.UtcNow - stil).TotalMilliseconds > 100) return;
            }
        }

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => wachtrij.Add(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref lopend);
            public override void OperationCompleted() => Interlocked.Decrement(ref lopend);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
