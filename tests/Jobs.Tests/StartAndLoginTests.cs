/*
 * Each test feeds AppRun.Run a script of commands such as "type n text", "tap n", "answer ok",
 * "network …" and "show", then asserts on the screen text it returns. Entries and buttons are
 * addressed by the bracketed numbers shown on each screen. Tests that pass the same app-data
 * folder to several runs check what outlasts a restart: the server address, the chosen language,
 * the login lock and the passcode.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// Start and sign-in jobs: start the app, pick the language on the first start, log in
    ///, set a passcode, unlock on a later start or forget the passcode and get past
    /// "no network".
    /// </summary>
    public class StartAndLoginTests
    {
        /// <summary>
        /// Joins the command groups in order, e.g. {"a"} and {"b","c"} give {"a","b","c"}.
        /// </summary>
        static string[] Commands(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// Fills entry 1 (user name) and entry 2 (password), then taps button 3 (Log in), matching
        /// the login page layout asserted in the first test.
        /// </summary>
        static string[] LogIn(string password) => new[] { "type 1 patient", $"type 2 {password}", "tap 3" };

        /// <summary>
        /// Only builds a unique path under the temp folder (32 hex digits from the "N" format);
        /// Path.Combine does not create the directory.
        /// </summary>
        static string NewFolder() => Path.Combine(Path.GetTempPath(), "jobs-login-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void FirstStart_GoesFromServerUrlToLogIn()
        {
            var screen = AppRun.Run(null, AppRun.ToLogin);
            Assert.Contains("=== ServerUrl ===\nEnter server Url", screen);
            Assert.Contains("=== LoginPage ===\n[1] entry \"User name\": ____\n[2] entry \"Password\": ____\n[3] [ Log in ]", AppRun.Last(screen));
        }

        [Fact]
        public void NoServer_ComesBackToServerUrlAndTheAddressCanBeCorrected()
        {
            var appData = NewFolder();
            // Same address as AppRun.Server but on the port FreePort returns, so the first
            // Continue is expected to end in the "could not be reached" message asserted below.
            var closed = new UriBuilder(AppRun.Server) { Port = AppRun.FreePort() }.Uri;
            // "show" prints the ServerUrl page again after the failed attempt; the address in
            // entry 1 is then corrected, Continue (4) is tapped, and English (1) and Next (3)
            // finish the language step.
            var screen = AppRun.Run(appData, AppRun.ToLanguageAt(closed.ToString()).Concat(new[] { "show", $"type 1 {AppRun.Server}", "tap 4", "tap 1", "tap 3" }).ToArray());
            Assert.Contains($"> show\n=== ServerUrl ===\nEnter server Url\n[1] entry \"Enter server Url\": {closed}\nEnter Client Id\n[2] entry \"Enter Client Id\": ***********\n"
                + "Enter Client Secret\n[3] entry \"Enter Client Secret\": ******************\n[4] [ Continue ]\nThe server could not be reached.", screen);
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(screen));
            // A later start goes straight on.
            var later = AppRun.Run(appData);
            // Reusing the folder with no commands proves the corrected address was kept, since
            // ServerUrl no longer appears.
            Assert.DoesNotContain("ServerUrl", later);
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(later));
        }

        [Fact]
        public void FirstStart_NextWaitsForALanguage_AndTheChosenOneShowsOnLogInNowAndLater()
        {
            var appData = NewFolder();
            // The first "tap 3" hits Next before any language is picked; then Nederlands (2) is
            // chosen and Next (3) is tapped.
            var screen = AppRun.Run(appData, Commands(AppRun.ToLanguage, new[] { "tap 3", "tap 2", "tap 3" }));
            const string login = "=== LoginPage ===\n[1] entry \"Gebruikersnaam\": ____\n[2] entry \"Wachtwoord\": ____\n[3] [ Inloggen ]\n[4] Wachtwoord vergeten?";
            Assert.Contains("=== LanguageSelectionPage ===\nSelect Language\n  [1] English\n  [2] Nederlands\n[3] [ Next ] (disabled)\n> tap 3\n([3] is disabled)", screen);
            Assert.StartsWith(login, AppRun.Last(screen));
            // A new run on the same folder with no commands must still show the Dutch labels.
            Assert.StartsWith(login, AppRun.Last(AppRun.Run(appData)));
        }

        [Fact]
        public void BlankFields_AreRequired()
        {
            var screen = AppRun.Last(AppRun.Run(null, Commands(AppRun.ToLogin, new[] { "tap 3" })));
            Assert.Contains("User name is required.", screen);
            Assert.Contains("Password is required.", screen);
        }

        [Fact]
        public void WrongPassword_CountsAttemptsAndLocksLogInAtTheLimit()
        {
            var appData = NewFolder();
            // LogIn taps Log in once and the two extra "tap 3" make attempts 2 and 3, which reach
            // the limit of 3.
            var screen = AppRun.Run(appData, Commands(AppRun.ToLogin, LogIn("Wrong2024"), new[] { "tap 3", "tap 3", "answer ok" }));
            Assert.Contains("Attempt 1 of 3", screen);
            Assert.Contains("Attempt 3 of 3\n[4] Forgot password?\n*** Notice ***\nThe user name or password is wrong.", screen);
            Assert.Contains("--- popup CustomPopup ---\nLog in disabled", AppRun.Last(screen));
            // The lock outlasts a restart.
            Assert.Contains("--- popup CustomPopup ---\nLog in disabled", AppRun.Last(AppRun.Run(appData)));
        }

        [Fact]
        public void FirstLogIn_SetsThePasscodeAndOpensTheShell()
        {
            var screen = AppRun.Run(null, AppRun.LoginAsPatient);
            Assert.Contains("=== BaseKeyPadPage ===\nEnter a passcode of 4 digits", screen);
            Assert.Contains("Enter the passcode again", screen);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(screen));
        }

        [Fact]
        public void DifferentConfirmation_IsAWrongAttempt()
        {
            // The Unlock keystrokes serve as the confirmation entry; the test expects them not to
            // match the EnterPasscode keystrokes, so one wrong attempt is counted.
            var screen = AppRun.Last(AppRun.Run(null, Commands(AppRun.ToLogin, LogIn("Patient2024"), AppRun.EnterPasscode, AppRun.Unlock)));
            Assert.Contains("Enter a passcode of 4 digits\nWrong passcode. Attempt 1 of 3.", screen);
        }

        [Fact]
        public void LaterStart_UnlocksWithThePasscode_AndForgettingItGoesToLogIn()
        {
            var appData = NewFolder();
            // This run only sets up the passcode; its screen text is not checked.
            AppRun.Run(appData, AppRun.LoginAsPatient);
            var screen = AppRun.Run(appData, AppRun.Unlock);
            Assert.Contains("=== BaseKeyPadPage ===\nLog in with your password\n[1] Forgot passcode?", screen);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(screen));
            // On the keypad page, entry 1 is "Forgot passcode?", so tapping it on a new run leads
            // to the login page.
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(AppRun.Run(appData, "tap 1")));
        }

        [Fact]
        public void WrongPasscodeAtTheLimit_GoesToLogIn()
        {
            var appData = NewFolder();
            AppRun.Run(appData, AppRun.LoginAsPatient);
            // With a 4-digit passcode, 12 taps make three complete entries (3 × 4), which is
            // exactly the limit of 3 attempts.
            var screen = AppRun.Run(appData, Enumerable.Repeat("tap 3", 12).Append("answer ok").ToArray());
            Assert.Contains("Wrong passcode. Attempt 3 of 3.", screen);
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(screen));
        }

        [Fact]
        public void NoNetwork_TryAgainWaitsForTheNetwork()
        {
            // With the network off, Continue leads to the No Internet page. The first tap 1 there
            // fails and is dismissed with "answer ok"; after wifi returns, tap 1 gets through, and
            // English (1) and Next (3) reach login.
            var screen = AppRun.Run(null, "type 1 " + AppRun.Server, "type 2 patient-app", "type 3 patient-app-secret", "network none", "tap 4", "tap 1", "answer ok", "network wifi", "tap 1", "tap 1", "tap 3");
            Assert.Contains("=== AppStaticPage ===\nNo Internet!", screen);
            Assert.Contains("No Internet Connectivity!", screen);
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(screen));
        }
    }
}
