using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// One install signed in as personalpatient (an account no other job changes), with the
    /// dashboard and More page a later start shows; tests go on from copies of it or from new installs.
    /// </summary>
    public class PersonalInstall
    {
        public readonly (string AppData, string Dashboard, string More) Install = SignedIn();

        /// <summary>A new install signed in as personalpatient: its folder, and the dashboard and More page of a later start.</summary>
        public static (string AppData, string Dashboard, string More) SignedIn()
        {
            var appData = ShellInstall.NewFolder();
            AppRun.Run(appData, AppRun.LoginAs("personalpatient").Concat(new[] { "wait 5" }).ToArray());
            var dashboard = AppRun.Last(AppRun.Run(appData, AppRun.Unlock));
            return (appData, dashboard, AppRun.Last(AppRun.Run(appData, AppRun.Unlock.Append(Tap(dashboard, "More")).ToArray())));
        }

        /// <summary>"tap N" for the first control whose line holds the label (list rows may start with initials or a date).</summary>
        public static string Tap(string screen, string label)
        {
            var match = Regex.Match(screen, @"\[(\d+)\][^\n]*" + Regex.Escape(label));
            Assert.True(match.Success, $"no [N] {label} on:\n{screen}");
            return "tap " + match.Groups[1].Value;
        }

        /// <summary>A copy of the shared install, to start more than once.</summary>
        public (string AppData, string Dashboard, string More) Copy()
        {
            var appData = ShellInstall.NewFolder();
            Directory.CreateDirectory(appData);
            foreach (var file in Directory.GetFiles(Install.AppData)) File.Copy(file, Path.Combine(appData, Path.GetFileName(file)));
            return (appData, Install.Dashboard, Install.More);
        }

        /// <summary>Starts the install (or a copy of the shared one), unlocks it, opens More and gives it the commands.</summary>
        public string Run(string[] commands, (string AppData, string Dashboard, string More)? install = null)
        {
            var (appData, dashboard, _) = install ?? Copy();
            return AppRun.Run(appData, AppRun.Unlock.Append(Tap(dashboard, "More")).Concat(commands).ToArray());
        }
    }

    /// <summary>
    /// Personal jobs from the More menu: the diary (J19), the profile (J22), the language (J24),
    /// notification settings (J25) and the static pages (J26). Diary entries and profile edits reach
    /// the server through the push the code runs at log-out; a new install shows them from there.
    /// </summary>
    public class PersonalTests : IClassFixture<PersonalInstall>
    {
        readonly PersonalInstall _install;

        public PersonalTests(PersonalInstall install) { _install = install; }

        string More => _install.Install.More;

        static string Tap(string screen, string label) => PersonalInstall.Tap(screen, label);

        [Fact]
        public void J19_KeepADiary_AddEditAndRemoveAnEntryWithAMood()
        {
            string note = "Night " + Guid.NewGuid().ToString("N").Substring(0, 8), edited = note + " edited";
            // Blank save, then a new entry (newest, so [5]) with mood Happy [6], edited; back [1] to More and log out (the push).
            var screen = _install.Run(new[] { Tap(More, "Diary"), "tap 2", "tap 2", "answer ok", $"type 5 {note}", "tap 6", "tap 2",
                "tap 5", $"type 5 {edited}", "tap 2", "tap 1", Tap(More, "Log out"), "answer Log out" });
            Assert.Contains("Write something first.", screen);
            Assert.Contains($"| {edited}\n", screen);
            Assert.Contains("=== LoginPage ===", AppRun.Last(screen));

            // A new install gets the entry from the server; remove it ([10] on the entry page) and log out (the push).
            var other = PersonalInstall.SignedIn();
            screen = _install.Run(new[] { Tap(other.More, "Diary"), "tap 5", "tap 10", "answer ok", "show", "tap 1", Tap(other.More, "Log out"), "answer Log out" }, other);
            Assert.Contains($"| {edited}\n", screen);
            Assert.Contains("Delete this entry?", screen);
            var list = screen.Substring(screen.LastIndexOf("> show\n", StringComparison.Ordinal));
            Assert.StartsWith("> show\n=== MasterPage > DiaryListPage ===", list);
            Assert.DoesNotContain(edited, list);
        }

        [Fact]
        public void J22_EditMyProfile_GenderAndPhotoSavedAndThePhotoReachesTheServerAndIsRemoved()
        {
            var photo = Path.Combine(Path.GetTempPath(), "personal-photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var profile = Tap(More, "Profile");
            string screen;
            Environment.SetEnvironmentVariable("TALMEDOR_PICK_FILE", photo);
            try
            {
                // The photo [2] opens the overlay, whose upload label [5] offers camera or gallery; gender [7] once Save [2] shows.
                screen = _install.Run(new[] { profile, "tap 2", "tap 5", "answer Choose from gallery", "pick 7 1", "tap 2", profile, "tap 1", Tap(More, "Log out"), "answer Log out" });
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALMEDOR_PICK_FILE", null);
            }
            Assert.Contains("=== MasterPage > UserProfilePage ===\n[1] Back\nProfile\n[2] RB\n", screen);
            Assert.Contains("[1] Back\n[2] Save\nProfile\n[3] <StreamImageSource>\n", screen);
            Assert.Contains("> tap 2\n=== MasterPage > MoreOptionPage ===", screen);
            Assert.Contains("[1] Back\nProfile\n[2] <StreamImageSource>\nRuth Baker\n", screen);
            Assert.Contains("picker \"Gender\": Male", screen);

            // A new install pulls the profile with the uploaded photo; removing it [6] and saving [2] clears it there.
            var other = PersonalInstall.SignedIn();
            screen = _install.Run(new[] { Tap(other.More, "Profile"), "tap 2", "tap 6", "tap 2", Tap(other.More, "Log out"), "answer Log out" }, other);
            Assert.Contains("=== MasterPage > UserProfilePage ===\n[1] Back\nProfile\n[2] <StreamImageSource>\n[3] Remove photo | Upload new photo\n", screen);
            Assert.Contains("[1] Back\n[2] Save\nProfile\n[3] RB\n", screen);
            Assert.Contains("=== LoginPage ===", AppRun.Last(screen));
        }

        [Fact]
        public void J24_ChangeLanguage_MoreFooterAndDashboardShowItAtOnceAndAfterARestart_AndBack()
        {
            // Nederlands [3] and Save [4] show More and its footer in Dutch; Home (Start) the dashboard.
            var install = _install.Copy();
            var screen = _install.Run(new[] { Tap(More, "Language"), "tap 3", "tap 4", Tap(More, "Home") }, install);
            Assert.Contains("Choose your language\n  [2] English\n  [3] Nederlands\n[4] [ Save ] (disabled)\n", screen);
            Assert.Contains("=== MasterPage > MoreOptionPage ===\nMeer\n-- <Grid> --\n  [1] Dagboek\n", screen);
            Assert.Contains("  [13] Taal\n", screen);
            Assert.Contains("[17] Start\n[18] Taken", screen);
            Assert.StartsWith("=== MasterPage > DashboardPage ===\nStart\n[1] TAKEN\n", AppRun.Last(screen));

            // A restart keeps it; English [2] and Save (Opslaan) [4] switch back.
            screen = _install.Run(new[] { Tap(More, "Language"), "tap 2", "tap 4" }, install);
            Assert.Contains("=== BaseKeyPadPage ===\nInloggen met uw wachtwoord\n[1] Pincode vergeten?", screen);
            Assert.Contains("=== MasterPage > DashboardPage ===\nStart\n[1] TAKEN\n", screen);
            Assert.Contains("[1] Terug\nKies uw taal\n  [2] English\n  [3] Nederlands\n[4] [ Opslaan ] (disabled)\n", screen);
            Assert.StartsWith("=== MasterPage > MoreOptionPage ===\nMore\n-- <Grid> --\n  [1] Diary\n", AppRun.Last(screen));
            Assert.Contains("[17] Home\n[18] To-dos", AppRun.Last(screen));
        }

        [Fact]
        public void J25_NotificationSettings_TheSwitchesKeepTheirStateAfterReopeningAndRestarting()
        {
            var copy = _install.Copy();
            var screen = _install.Run(new[] { Tap(More, "Notifications"), "toggle 2", "toggle 4", "tap 1", Tap(More, "Notifications") }, copy);
            Assert.Contains("=== MasterPage > NotificationSettingsPage ===\n[1] Back\nNotifications\n[2] switch: off\nReceive notifications\n[3] switch: off\nTime\n[4] switch: off\n", screen);
            const string TwoOn = "=== MasterPage > NotificationSettingsPage ===\n[1] Back\nNotifications\n[2] switch: on\nReceive notifications\n[3] switch: off\nTime\n[4] switch: on\nNo notifications\n";
            Assert.StartsWith(TwoOn, AppRun.Last(screen));
            Assert.StartsWith(TwoOn, AppRun.Last(_install.Run(new[] { Tap(More, "Notifications") }, copy)));
        }

        [Fact]
        public void J26_ReadAboutUsThenTheLicenceAndThePrivacyPolicy()
        {
            // About us links to the licence [2] and the privacy policy [3]; Back [1] returns to it.
            var screen = _install.Run(new[] { Tap(More, "About us"), "tap 2", "tap 1", "tap 3" });
            Assert.Contains("=== MasterPage > StaticContentPage ===\n[1] Back\nAbout us\n(web page) This app connects you with your sleep clinic care team.\n[2] LICENCES\n[3] PRIVACY\n", screen);
            Assert.Contains("=== MasterPage > LicenseInfoPage ===\n[1] Back\nLicences\nThird-party software used by this app\n", screen);
            Assert.StartsWith("=== MasterPage > StaticContentPage ===\n[1] Back\nPrivacy\n(web page) Your data is kept by your care team.\n", AppRun.Last(screen));
        }
    }
}
