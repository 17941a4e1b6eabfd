// Stand-in for the phone's Android (Mono.Android, AndroidX.AppCompat): only the members the head
// (AlviVio.Droid) calls. The installed app's manifest gives its package and version; the phone's
// night mode comes from the PHONE_NIGHT_MODE setting (1 = night).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Java.Lang
{
    public class Object { }

    public sealed class Class : Object
    {
        internal Type Type;
        public static Class FromType(Type type) => new Class { Type = type };
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Brings the resource ids of referenced Android libraries in line with the app's; the head
        // references no library with resources, so there is nothing to bring in line.
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Tiramisu = 33 }

    public static class Build
    {
        // The stand-in phone runs Android 13.
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu; }
    }

    public sealed class Bundle { }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode { NightUndefined = 0, NightNo = 0x10, NightYes = 0x20, NightMask = 0x30, TypeNormal = 0x01 }

    public sealed class Configuration
    {
        public UiMode UiMode => UiMode.TypeNormal | (System.Environment.GetEnvironmentVariable("PHONE_NIGHT_MODE") == "1" ? UiMode.NightYes : UiMode.NightNo);
    }

    public sealed class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }
}

namespace Android.Content.PM
{
    public sealed class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
        public int VersionCode => (int)LongVersionCode;
    }

    // Knows the one installed app, from its AndroidManifest.xml.
    public sealed class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly XElement manifest;
        internal PackageManager(XElement manifest) { this.manifest = manifest; }
        internal string Package => (string)manifest.Attribute("package");

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Package) throw new ArgumentException("NameNotFoundException: " + packageName);
            return new PackageInfo { PackageName = Package, VersionName = (string)manifest.Attribute(android + "versionName"),
                LongVersionCode = (long?)manifest.Attribute(android + "versionCode") ?? 0 };
        }
    }
}

namespace Android.Content
{
    // Every context of the phone shares the installed app's package, resources and system services.
    public abstract class Context : Java.Lang.Object
    {
        static readonly Dictionary<Type, Java.Lang.Object> diensten = new Dictionary<Type, Java.Lang.Object>();
        internal static PM.PackageManager Pakket;
        static readonly Res.Resources bronnen = new Res.Resources();

        public PM.PackageManager PackageManager => Pakket;
        public string PackageName => Pakket.Package;
        public Res.Resources Resources => bronnen;

        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass)
        {
            lock (diensten)
            {
                if (!diensten.TryGetValue(serviceClass.Type, out var dienst))
                    diensten[serviceClass.Type] = dienst = (Java.Lang.Object)Activator.CreateInstance(serviceClass.Type, true);
                return dienst;
            }
        }
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; private set; }

        // Installs the app from its manifest; the application context is then the app's.
        internal static void Installeer(XElement manifest)
        {
            Pakket = new Android.Content.PM.PackageManager(manifest);
            Context = new Application();
        }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        internal void Create(Android.OS.Bundle state) => OnCreate(state);
        internal void Start() => OnStart();
        internal void Stop() => OnStop();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
