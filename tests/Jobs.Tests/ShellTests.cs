using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// The signed-in shell: consent (J9), moving around (J11), dashboard (J12), to-dos (J13),
    /// a push notification opening a page (J29) and an external link (J30). Each runs from
    /// MainActivity as "shellpatient" (or "consentpatient"), accounts no other job changes.
    /// </summary>
    public class ShellTests
    {
        /// <summary>The passcode on a later start: its keypad has "Forgot passcode?" as [1], so digit d is [d+1].</summary>
        static readonly string[] Unlock = { "tap 2", "tap 4", "tap 6", "tap 8" };

        /// <summary>"tap N" for the control labelled so on the last screen.</summary>
        static string Tap(string screen, string label)
        {
            var match = Regex.Match(AppRun.Last(screen), @"\[(\d+)\] " + Regex.Escape(label));
            Assert.True(match.Success, $"no [N] {label} on:\n{AppRun.Last(screen)}");
            return "tap " + match.Groups[1].Value;
        }

        /// <summary>A new install logged in as shellpatient, on the dashboard; returns that screen.</summary>
        static string LoggedIn(out string appData)
        {
            appData = Path.Combine(Path.GetTempPath(), "jobs-shell-" + System.Guid.NewGuid().ToString("N"));
            return AppRun.Run(appData, AppRun.LoginAs("shellpatient"));
        }

        [Fact]
        public void J9_GrantAndRevokeConsentsWithReason()
        {
            // consentpatient's primary consent is open (or revoked by the last run): the consent page comes after the passcode.
            var appData = Path.Combine(Path.GetTempPath(), "jobs-consent-" + System.Guid.NewGuid().ToString("N"));
            var granted = AppRun.Run(appData, AppRun.LoginAs("consentpatient").Concat(new[] {
                "tap 5", "answer ok",   // Next before the primary consent is granted
                "tap 1", "tap 1",       // its text, and back
                "toggle 2", "tap 5" }).ToArray()); // grant, Next: synced, dashboard
            var more = AppRun.Run(appData, Unlock.Concat(new[] { Tap(granted, "More") }).ToArray());
            // More > Consents, revoke: the reason popup; then log out, which pushes the revoke.
            var revoked = AppRun.Run(appData, Unlock.Concat(new[] { Tap(granted, "More"), Tap(more, "Consents"), "toggle 3",
                "type 2 I changed my mind", "tap 3", "tap 10", Tap(more, "Log out"), "answer Log out" }).ToArray());

            Assert.Contains("Please grant the required consent.", granted);
            Assert.Contains("=== TextTranslationPage ===\nConsent to treatment", granted);
            Assert.DoesNotContain("(web page: html, 0 characters)", granted);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(granted));
            Assert.Contains("[2] Consent to treatment *\n[3] switch: on", revoked);
            Assert.Contains("--- popup InformedConsentPopup ---", revoked);
            Assert.Contains("[2] Consent to treatment *\n[3] switch: off", revoked);
            Assert.StartsWith("=== LoginPage ===", AppRun.Last(revoked));
        }

        [Fact]
        public void J11_MoveAroundFooterMoreMenuAndBack()
        {
            var dashboard = AppRun.Last(LoggedIn(out var appData));
            var more = AppRun.Run(appData, Unlock.Concat(new[] { Tap(dashboard, "More") }).ToArray());
            var screen = AppRun.Run(appData, Unlock.Concat(new[] { Tap(dashboard, "More"), Tap(more, "Consents"), "tap 1", Tap(more, "To-dos") }).ToArray());

            Assert.StartsWith("=== MasterPage > MoreOptionPage ===", AppRun.Last(more));
            Assert.Contains("=== MasterPage > InformedConsentPage ===\n[1] Back", screen);
            Assert.Contains("> tap 1\n=== MasterPage > MoreOptionPage ===", screen);
            Assert.StartsWith("=== MasterPage > TasksListPage ===\nTo-dos", AppRun.Last(screen));
        }

        [Fact]
        public void J12_ViewTheDashboard()
        {
            var dashboard = AppRun.Last(LoggedIn(out _));

            Assert.StartsWith("=== MasterPage > DashboardPage ===\nHome", dashboard);
            Assert.Matches(@"\[1\] TO-DOS\n  \[2\] Sleep questionnaire", dashboard);
            Assert.Contains("Anna Clark | Hello, your sleep test is booked.", dashboard);
            Assert.Contains("Sleep test | Sleep clinic", dashboard);
            Assert.Contains("To-dos | 3", dashboard);
        }

        [Fact]
        public void J13_SeeMyToDos()
        {
            // The to-dos tile header ([1]) opens the full list; its tabs switch between open and completed.
            var screen = AppRun.Run(null, AppRun.LoginAs("shellpatient").Concat(new[] { "tap 1", "tap 2" }).ToArray());
            var list = screen.Substring(screen.LastIndexOf("> tap 1\n"));

            Assert.StartsWith("> tap 1\n=== MasterPage > TasksListPage ===\nTo-dos\n[1] Open\n[2] Completed", list);
            Assert.Contains("Sleep questionnaire", list);
            Assert.Contains("How to clean the mask", list);
            Assert.Contains("No to-dos found.", AppRun.Last(screen));
        }

        [Fact]
        public void J30_OpenAnExternalLinkFromTheMoreMenu()
        {
            var dashboard = AppRun.Last(LoggedIn(out var appData));
            var more = AppRun.Run(appData, Unlock.Concat(new[] { Tap(dashboard, "More") }).ToArray());
            // Help opens the browser and leaves More shown; Back from a page opened after it does not open it again.
            var screen = AppRun.Run(appData, Unlock.Concat(new[] { Tap(dashboard, "More"), Tap(more, "Help"), Tap(more, "Consents"), "tap 1" }).ToArray());

            Assert.Single(Regex.Matches(screen, Regex.Escape($"(the app opened {AppRun.Server}help)")));
            Assert.StartsWith("=== MasterPage > MoreOptionPage ===", AppRun.Last(screen));
        }
    }
}
