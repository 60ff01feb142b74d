using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// One install logged in as shellpatient (an account no other job changes), its dashboard and
    /// More page as a later start shows them; each test goes on from a copy of it.
    /// </summary>
    public class ShellInstall
    {
        public readonly string AppData = NewFolder(), FirstDashboard, Dashboard, More;

        public ShellInstall() : this("shellpatient", moreOnCopy: false) { }

        /// <summary>An install of another account; moreOnCopy reads the More page on a copy, leaving the install as it was.</summary>
        protected ShellInstall(string user, bool moreOnCopy = true)
        {
            // The first log-in syncs the rest in the background: wait for it, so later starts show it all.
            FirstDashboard = AppRun.Last(AppRun.Run(AppData, AppRun.LoginAs(user).Concat(new[] { "wait 5" }).ToArray()));
            Dashboard = AppRun.Last(AppRun.Run(AppData, AppRun.Unlock));
            More = AppRun.Last(moreOnCopy ? Run(Tap(Dashboard, "More")) : AppRun.Run(AppData, AppRun.Unlock.Concat(new[] { Tap(Dashboard, "More") }).ToArray()));
        }

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "jobs-shell-" + Guid.NewGuid().ToString("N"));

        /// <summary>"tap N" for the control labelled so on the screen.</summary>
        public static string Tap(string screen, string label)
        {
            var match = Regex.Match(screen, @"\[(\d+)\] " + Regex.Escape(label));
            Assert.True(match.Success, $"no [N] {label} on:\n{screen}");
            return "tap " + match.Groups[1].Value;
        }

        /// <summary>Starts a copy of the install, unlocks it and gives it the commands.</summary>
        public string Run(params string[] commands)
        {
            var copy = NewFolder();
            Directory.CreateDirectory(copy);
            foreach (var file in Directory.GetFiles(AppData)) File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            return AppRun.Run(copy, AppRun.Unlock.Concat(commands).ToArray());
        }
    }

    /// <summary>
    /// The signed-in shell: consent, moving around, the dashboard, to-dos,
    /// a push notification opening a page and an external link.
    /// </summary>
    public class ShellTests : IClassFixture<ShellInstall>
    {
        readonly ShellInstall _install;

        public ShellTests(ShellInstall install) { _install = install; }

        static string Tap(string screen, string label) => ShellInstall.Tap(screen, label);

        [Fact]
        public void GrantAndRevokeConsentsWithReason()
        {
            // consentpatient's consents are first revoked on the server, so the consent page comes after the passcode.
            RevokeConsents("consentpatient", 1301, 1302);
            var appData = ShellInstall.NewFolder();
            var granted = AppRun.Run(appData, AppRun.LoginAs("consentpatient").Concat(new[] {
                "tap 5", "answer ok",                // Next before the primary consent is granted
                "tap 1", "tap 1",                    // its text, and back
                "toggle 2", "toggle 4", "tap 5",     // grant both, Next: synced, dashboard
                "wait 5" }).ToArray());
            var dashboard = AppRun.Last(AppRun.Run(appData, AppRun.Unlock));
            // More > Consents (the consent page itself, outside the shell): revoking research asks a reason.
            var revoked = AppRun.Run(appData, AppRun.Unlock.Concat(new[] { Tap(dashboard, "More"), Tap(_install.More, "Consents"),
                "toggle 4", "type 2 I changed my mind", "tap 3", "tap 5" }).ToArray());

            Assert.Contains("Please grant the required consent.", granted);
            Assert.Contains("=== TextTranslationPage ===\nConsent to treatment", granted);
            Assert.DoesNotContain("(web page: html, 0 characters)", granted);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", dashboard);
            Assert.Contains("[1] Consent to treatment *\n[2] switch: on", revoked);
            Assert.Contains("--- popup InformedConsentPopup ---\nReason", revoked);
            Assert.Contains("[3] Consent to research use\n[4] switch: off", revoked);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(revoked));
        }

        /// <summary>Revokes the account's consents on the server with a reason, through the API the app uses.</summary>
        static void RevokeConsents(string user, params int[] consentLineIds)
        {
            foreach (var id in consentLineIds)
            {
                ServerData.Send(user, HttpMethod.Patch, $"jsonapi/Patients/Consents/{id}", "{\"data\":{\"Status\":\"Revoked\",\"ReasonTextRevoked\":\"Set-up\"}}");
            }
        }

        [Fact]
        public void MoveAroundFooterMoreMenuAndBack()
        {
            var screen = _install.Run(Tap(_install.Dashboard, "More"), Tap(_install.More, "Privacy"), "tap 1", Tap(_install.More, "To-dos"));

            Assert.StartsWith("=== MasterPage > MoreOptionPage ===\nMore", _install.More);
            Assert.Contains("=== MasterPage > StaticContentPage ===\n[1] Back\nPrivacy", screen);
            Assert.Contains("> tap 1\n=== MasterPage > MoreOptionPage ===", screen);
            Assert.StartsWith("=== MasterPage > TasksListPage ===\nTo-dos", AppRun.Last(screen));
        }

        [Fact]
        public void ViewTheDashboard()
        {
            var dashboard = _install.Dashboard;

            Assert.StartsWith("=== MasterPage > DashboardPage ===\nHome", dashboard);
            Assert.Contains("[1] TO-DOS\n  [2] Sleep questionnaire", dashboard);
            Assert.Contains("Anna Clark | Hello, your sleep test is booked.", dashboard);
            Assert.Contains("Sleep test | Sleep clinic", dashboard);
            Assert.Contains("To-dos | 3", dashboard);
            // The first dashboard after the log-in already lists the conversation the server holds.
            Assert.Contains("MESSAGES\n  [6] AC | Anna Clark | Hello, your sleep test is booked.", _install.FirstDashboard);
            // ShowBackgroundSyncMessageKey is off: no sync banner, not even while the first log-in syncs.
            Assert.DoesNotContain("Synchronising your data...", _install.FirstDashboard);
        }

        [Fact]
        public void SeeMyToDos()
        {
            // The to-dos tile header ([1]) opens the full list; its tabs switch between open and completed.
            var screen = _install.Run("tap 1", "tap 2");
            var list = screen.Substring(screen.LastIndexOf("> tap 1\n"));

            Assert.StartsWith("> tap 1\n=== MasterPage > TasksListPage ===\nTo-dos\n[1] Open\n[2] Completed", list);
            Assert.Contains("Sleep questionnaire", list);
            Assert.Contains("How to clean the mask", list);
            Assert.Contains("No to-dos found.", AppRun.Last(screen));
        }

        [Fact]
        public void OpenTheAppFromAPushNotification()
        {
            // A push for the to-dos (menu key M2) arrives with the app in the background; tapping it opens the to-dos.
            // A push naming the chat page (M45) and a conversation (its provider's chat id) opens that conversation;
            // Back goes to the dashboard. A notification tapped while that conversation is shown opens its own page.
            const string toDosPush = "push title=To-dos message=You have a new to-do category=M2 notificationID=";
            const string chatPush = "push title=New message=Hello category=M45 notificationIdentifier=P501 notificationID=";
            var screen = _install.Run(toDosPush + 7, "sleep", "notification 7", chatPush + 8, "sleep", "notification 8",
                toDosPush + 9, "notification 9", chatPush + 10, "notification 10", "back");
            var steps = screen.Split("\n> ");
            var toDos = steps.First(step => step.StartsWith("notification 7\n"));
            var chat = steps.First(step => step.StartsWith("notification 8\n"));
            var toDosOverChat = steps.First(step => step.StartsWith("notification 9\n"));

            Assert.Contains("(notification 7: To-dos - You have a new to-do)", screen);
            Assert.Contains("=== MasterPage > TasksListPage ===\nTo-dos\n[1] Open", toDos);
            Assert.Contains("=== MasterPage > ChatPage ===\n[1] Back\nAC\nAnna Clark\n  [2] Hello, your sleep test is booked. |", chat);
            Assert.Contains("=== MasterPage > TasksListPage ===\nTo-dos\n[1] Open", toDosOverChat);
            Assert.StartsWith("=== MasterPage > DashboardPage ===\nHome\n[1] TO-DOS", AppRun.Last(screen));
        }

        [Fact]
        public void OpenAnExternalLinkFromTheMoreMenu()
        {
            // Help opens the browser and leaves More shown; Back from a page opened after it does not open it again.
            var screen = _install.Run(Tap(_install.Dashboard, "More"), Tap(_install.More, "Help"), Tap(_install.More, "Privacy"), "tap 1");

            Assert.Single(Regex.Matches(screen, Regex.Escape($"(the app opened {AppRun.Server}help)")));
            Assert.StartsWith("=== MasterPage > MoreOptionPage ===", AppRun.Last(screen));
        }
    }
}
