using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
        public readonly (string AppData, string Dashboard, string More) Install = SignedIn("personalpatient");

        /// <summary>A new install signed in as the user: its folder, and the dashboard and More page of a later start.</summary>
        public static (string AppData, string Dashboard, string More) SignedIn(string user)
        {
            var appData = ShellInstall.NewFolder();
            AppRun.Run(appData, AppRun.LoginAs(user).Concat(new[] { "wait 5" }).ToArray());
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
    /// Personal jobs from the More menu: the diary, the profile, the language,
    /// notification settings and the static pages. Diary entries and profile edits reach
    /// the server at Save; the tests ask the server what it holds.
    /// </summary>
    public class PersonalTests : IClassFixture<PersonalInstall>
    {
        readonly PersonalInstall _install;

        public PersonalTests(PersonalInstall install) { _install = install; }

        string More => _install.Install.More;

        static string Tap(string screen, string label) => PersonalInstall.Tap(screen, label);

        static List<JsonNode> Server(string path) => ServerData.Rows("personalpatient", "jsonapi/Patients/" + path);

        [Fact]
        public void KeepADiary_AddEditAndRemoveAnEntryWithAMood()
        {
            string note = "Night " + Guid.NewGuid().ToString("N").Substring(0, 8), edited = note + " edited";
            // One copy started three times: a blank save, then a new entry (newest, so [5]) with mood Happy [6];
            // the entry edited; the entry removed ([10] on its page). Each start waits for its push before it quits.
            var install = _install.Copy();
            var screen = _install.Run(new[] { Tap(More, "Diary"), "tap 2", "tap 2", "answer ok", $"type 5 {note}", "tap 6", "tap 2", "wait 2" }, install);
            Assert.Contains("Write something first.", screen);
            var entry = Server("Diary").Single(d => d["DiaryContents"]?.ToString() == note);
            Assert.Equal("1", entry["HowDoYouFeel"].ToString());

            screen = _install.Run(new[] { Tap(More, "Diary"), "tap 5", $"type 5 {edited}", "tap 2", "wait 2" }, install);
            Assert.Contains($"| {edited}\n", screen);
            Assert.Equal(edited, Server("Diary").Single(d => d["id"].ToString() == entry["id"].ToString())["DiaryContents"].ToString());

            screen = _install.Run(new[] { Tap(More, "Diary"), "tap 5", "tap 10", "answer ok", "wait 2" }, install);
            Assert.Contains("Delete this entry?", screen);
            Assert.StartsWith("=== MasterPage > DiaryListPage ===", AppRun.Last(screen));
            Assert.DoesNotContain(edited, AppRun.Last(screen));
            Assert.Equal("true", Server("Diary").Single(d => d["id"].ToString() == entry["id"].ToString())["_deleted"].ToString());
        }

        [Fact]
        public void EditMyProfile_GenderDateOfBirthAndPhotoReachTheServerAtSave()
        {
            var photo = Path.Combine(Path.GetTempPath(), "personal-photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var profile = Tap(More, "Profile");
            // The gender and date of birth the server does not hold yet, so that every run changes them.
            bool male = Server("Profile")[0]["Gender"].ToString() != "M";
            var (gender, dob) = male ? ("Male", "1980-02-03") : ("Female", "1975-06-20");
            var install = _install.Copy();
            string screen;
            Environment.SetEnvironmentVariable("TALMEDOR_PICK_FILE", photo);
            try
            {
                // The photo [2] opens the overlay, whose upload label [5] offers camera or gallery; gender [7] and date of birth [8] once Save [2] shows.
                screen = _install.Run(new[] { profile, "tap 2", "tap 5", "answer Choose from gallery", $"pick 7 {(male ? 1 : 0)}", $"date 8 {dob}", "tap 2", "wait 2" }, install);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALMEDOR_PICK_FILE", null);
            }
            Assert.Contains("=== MasterPage > UserProfilePage ===\n[1] Back\nProfile\n[2] RB\n", screen);
            Assert.Contains("[1] Back\n[2] Save\nProfile\n[3] <StreamImageSource>\n", screen);
            Assert.StartsWith("=== MasterPage > MoreOptionPage ===", AppRun.Last(screen));
            var sent = Server("Profile")[0];
            Assert.Equal(male ? "M" : "F", sent["Gender"].ToString());
            Assert.StartsWith(dob, sent["DOB"].ToString());
            Assert.NotEqual(string.Empty, sent["UserPhotoBase64String"].ToString());

            // A restart shows what the server holds; removing the photo [6] and saving [2] clears it there.
            screen = _install.Run(new[] { profile, "tap 2", "tap 6", "tap 2", "wait 2" }, install);
            Assert.Contains("=== MasterPage > UserProfilePage ===\n[1] Back\nProfile\n[2] <StreamImageSource>\n", screen);
            Assert.Contains($"picker \"Gender\": {gender}", screen);
            Assert.Contains($"date: {dob}", screen);
            Assert.Contains("[3] Remove photo | Upload new photo\n", screen);
            Assert.Contains("[1] Back\n[2] Save\nProfile\n[3] RB\n", screen);
            Assert.Equal(string.Empty, Server("Profile")[0]["UserPhotoBase64String"].ToString());
        }

        [Fact]
        public void ChangeLanguage_MoreFooterAndDashboardShowItAtOnceAndAfterARestart_AndBack()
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
        public void NotificationSettings_TheSwitchesKeepTheirStateAfterReopeningAndRestarting()
        {
            var copy = _install.Copy();
            var screen = _install.Run(new[] { Tap(More, "Notifications"), "toggle 2", "toggle 4", "tap 1", Tap(More, "Notifications") }, copy);
            Assert.Contains("=== MasterPage > NotificationSettingsPage ===\n[1] Back\nNotifications\n[2] switch: off\nReceive notifications\n[3] switch: off\nTime\n[4] switch: off\n", screen);
            const string TwoOn = "=== MasterPage > NotificationSettingsPage ===\n[1] Back\nNotifications\n[2] switch: on\nReceive notifications\n[3] switch: off\nTime\n[4] switch: on\nNo notifications\n";
            Assert.StartsWith(TwoOn, AppRun.Last(screen));
            Assert.StartsWith(TwoOn, AppRun.Last(_install.Run(new[] { Tap(More, "Notifications") }, copy)));
        }

        [Fact]
        public void ReadAboutUsThenTheLicenceAndThePrivacyPolicy()
        {
            // About us links to the licence [2] and the privacy policy [3]; Back [1] returns to it.
            var screen = _install.Run(new[] { Tap(More, "About us"), "tap 2", "tap 1", "tap 3" });
            Assert.Contains("=== MasterPage > StaticContentPage ===\n[1] Back\nAbout us\n(web page) This app connects you with your sleep clinic care team.\n[2] LICENCES\n[3] PRIVACY\n", screen);
            Assert.Contains("=== MasterPage > LicenseInfoPage ===\n[1] Back\nLicences\nThird-party software used by this app\n", screen);
            Assert.StartsWith("=== MasterPage > StaticContentPage ===\n[1] Back\nPrivacy\n(web page) Your data is kept by your care team.\n", AppRun.Last(screen));
        }
    }
}
