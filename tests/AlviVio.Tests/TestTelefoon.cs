using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlviVio.Droid;
using AlviVio.Server;
using AlviVio.Stubs;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace AlviVio.Tests
{
    // One collection: Forms, the phone and App's statics are process-wide.
    [CollectionDefinition("PhoneData", DisableParallelization = true)]
    public class PhoneDataCollection { }

    /// <summary>
    /// The phone with the server in-process on a loopback port. The app reads ALVIVIO_SERVER_URL
    /// once per process, so the server keeps its address and is restarted there for fresh data.
    /// </summary>
    public static class TestTelefoon
    {
        static WebApplication server;
        public static string ServerUrl;

        public static void StartServer()
        {
            // Off the phone's main-thread context, which waits on this thread.
            if (server != null) Task.Run(() => server.StopAsync()).Wait();
            server = Task.Run(() => AlviVioServer.StartAsync(ServerUrl ?? "http://127.0.0.1:0")).Result;
            if (ServerUrl == null)
            {
                ServerUrl = server.Urls.First();
                Environment.SetEnvironmentVariable("ALVIVIO_SERVER_URL", ServerUrl);
            }
        }

        /// <summary>Fresh server data, an empty phone (unless the data folder is kept), the app started.</summary>
        public static string Start(bool nieuweTelefoon = true, bool nieuweServer = true)
        {
            if (nieuweServer || server == null) StartServer();
            if (nieuweTelefoon) Environment.SetEnvironmentVariable("PHONE_DATA_DIR", Path.Combine(Path.GetTempPath(), "alvivio-test-" + Guid.NewGuid()));
            App.CurrentUser = null;
            Telefoon.StartApp(typeof(MainActivity).Assembly);
            return PhoneScreen.Execute("");
        }

        public static string Doe(string commando) => PhoneScreen.Execute(commando);

        /// <summary>The number the screen gives the element whose text starts with tekst.</summary>
        public static string Nummer(string scherm, string tekst)
        {
            var m = Regex.Match(scherm, @"\[(\d+)\] \[?" + Regex.Escape(tekst));
            Assert.True(m.Success, $"'{tekst}' staat niet op het scherm:\n{scherm}");
            return m.Groups[1].Value;
        }

        public static string Tik(string scherm, string tekst) => Doe("tap " + Nummer(scherm, tekst));

        public static string LogIn(string gebruiker, string wachtwoord = "geheim")
        {
            var scherm = Doe("");
            Doe($"type {Nummer(scherm, "Gebruikersnaam:")} {gebruiker}");
            Doe($"type {Nummer(scherm, "Wachtwoord:")} {wachtwoord}");
            return Tik(scherm, "Aanmelden");
        }

        /// <summary>Chooses a menu item, opening the menu first when it is closed.</summary>
        public static string KiesMenu(string scherm, string item)
        {
            if (!scherm.Contains("-- menu --")) scherm = Doe("flyout");
            return Doe($"select {Nummer(scherm, "lijst:")} {Regex.Match(scherm, @"(\d+): " + Regex.Escape(item)).Groups[1].Value}");
        }

        public static PendingDialog Dialoog => PhoneDialogs.Pending.FirstOrDefault();
    }
}
