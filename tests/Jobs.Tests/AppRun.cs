using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// Runs the app as the README starts it (Start.dll, from MainActivity) with a fresh app-data
    /// folder, feeds it typed commands and returns everything the text screen showed.
    /// The server replacement's address comes from TALMEDOR_SERVER_URL (CI starts the server).
    /// </summary>
    public static class AppRun
    {
        public static string Server
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("TALMEDOR_SERVER_URL");
                Assert.False(string.IsNullOrWhiteSpace(url), "TALMEDOR_SERVER_URL must name the running server replacement (see README).");
                return url;
            }
        }

        /// <summary>The commands that get a fresh install to the language page: the server address and client credentials on ServerUrl.</summary>
        public static string[] ToLanguage => ToLanguageAt(Server);

        /// <summary>The same for the server at the given address.</summary>
        public static string[] ToLanguageAt(string server) => new[] { $"type 1 {server}", "type 2 patient-app", "type 3 patient-app-secret", "tap 4" };

        /// <summary>The commands that get a fresh install to the login page: English [1] and Next [3] on the language page.</summary>
        public static string[] ToLogin => ToLoginAt(Server);

        /// <summary>The same for the server at the given address.</summary>
        public static string[] ToLoginAt(string server) => ToLanguageAt(server).Concat(new[] { "tap 1", "tap 3" }).ToArray();

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The passcode LoginAsPatient sets (keypad buttons 1..9 are the digits 1..9, [11] is 0).</summary>
        public const string Passcode = "1357";

        /// <summary>The keypad taps that enter the passcode once.</summary>
        public static string[] EnterPasscode => new[] { "tap 1", "tap 3", "tap 5", "tap 7" };

        /// <summary>The passcode on a later start: its keypad has "Forgot passcode?" as [1], so digit d is [d+1].</summary>
        public static string[] Unlock => new[] { "tap 2", "tap 4", "tap 6", "tap 8" };

        /// <summary>
        /// From a fresh install to the MasterPage (dashboard): log in as patient and set the passcode
        /// (entered twice). Patient's primary consent is granted on the server, so no consent page comes.
        /// </summary>
        public static string[] LoginAsPatient => LoginAs("patient");

        /// <summary>Log in as the given account (password Patient2024) and set the passcode, at the given server or the shared one.</summary>
        public static string[] LoginAs(string user, string server = null) => ToLoginAt(server ?? Server)
            .Concat(new[] { $"type 1 {user}", "type 2 Patient2024", "tap 3" })
            .Concat(EnterPasscode).Concat(EnterPasscode).ToArray();

        /// <summary>Runs the commands in a new app-data folder (or the given one, to start again on the same install).</summary>
        public static string Run(string appData, params string[] commands) => Run(appData, (IEnumerable<string>)commands);

        /// <summary>The same with commands that may be made while the app runs (the screen is read meanwhile).</summary>
        public static string Run(string appData, IEnumerable<string> commands)
        {
            appData = appData ?? Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Start.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["TALMEDOR_APPDATA"] = appData;
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (var command in commands.Concat(new[] { "quit" })) process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
                var screen = output.Result;
                Assert.True(process.WaitForExit(180000));
                Assert.DoesNotContain("!!! the app threw", screen);
                return screen;
            }
        }

        /// <summary>The last screen shown.</summary>
        public static string Last(string screen) => screen.Substring(Math.Max(0, screen.LastIndexOf("=== ", StringComparison.Ordinal)));
    }
}
