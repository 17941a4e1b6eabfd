// Stand-in for the parts of Xamarin.Essentials the shared app calls (the served package throws
// NotImplementedInReferenceAssemblyException off a phone): SecureStorage keeps its values in
// $PHONE_DATA_DIR/securestorage.json, VersionTracking remembers the first launch in the same
// folder, DeviceInfo describes the stand-in Android phone, MainThread uses the Forms main thread,
// FilePicker asks the phone's screen for the path of a file on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AlviVio.Stubs;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object slot = new object();
        static string Bestand => Path.Combine(PhoneData.Folder, "securestorage.json");

        static Dictionary<string, string> Lees() => File.Exists(Bestand)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Bestand)) : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (slot) return Task.FromResult(Lees().TryGetValue(key, out var waarde) ? waarde : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (slot)
            {
                var waarden = Lees();
                waarden[key] = value;
                File.WriteAllText(Bestand, JsonConvert.SerializeObject(waarden, Formatting.Indented));
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (slot)
            {
                var waarden = Lees();
                if (!waarden.Remove(key)) return false;
                File.WriteAllText(Bestand, JsonConvert.SerializeObject(waarden, Formatting.Indented));
                return true;
            }
        }
    }

    public enum DevicePlatform { Android, iOS }
    public enum DeviceType { Physical, Virtual }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceType DeviceType => DeviceType.Physical;
        public static string Name => Environment.MachineName;
        public static Version Version => new Version(11, 0);
    }

    public static class VersionTracking
    {
        // The first use (Track) on a phone without the marker file is its first launch ever.
        static readonly bool eersteStart;

        static VersionTracking()
        {
            var bestand = Path.Combine(PhoneData.Folder, "versiontracking.txt");
            eersteStart = !File.Exists(bestand);
            if (eersteStart) File.WriteAllText(bestand, DateTime.Now.ToString("o"));
        }

        public static void Track() { }
        public static bool IsFirstLaunchEver => eersteStart;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    // A "filepicker" dialog on the phone's screen: answered with a path (answer 0 /path/to/file);
    // Annuleren gives null, as a cancelled pick does.
    public static class FilePicker
    {
        public static async Task<FileResult> PickAsync()
        {
            var antwoord = await PhoneDialogs.Show(new PendingDialog { Kind = "filepicker", Title = "Kies een bestand",
                Message = "Pad van het bestand", Choices = new[] { "Kiezen", "Annuleren" } }).Result;
            return antwoord.Choice == 0 && !string.IsNullOrEmpty(antwoord.Text) ? new FileResult(antwoord.Text) : null;
        }
    }

    public class FileResult
    {
        readonly string pad;
        public FileResult(string fullPath) { pad = fullPath; }
        public string FileName => Path.GetFileName(pad);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(pad));
    }
}
