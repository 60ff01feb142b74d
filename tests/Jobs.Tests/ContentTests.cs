using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// One install logged in as contentpatient (an account no other job uses), its dashboard and More
    /// page as a later start shows them; each test goes on from a copy of it. None of these tests
    /// changes on the server what another reads.
    /// </summary>
    public class ContentInstall : ShellInstall
    {
        public ContentInstall() : base(ReopenExplanationTask()) { }

        /// <summary>Opens contentpatient's explanation task (803) again on the server, as reading it in the explanation task test closes it there.</summary>
        public static string ReopenExplanationTask()
        {
            ServerData.Send("contentpatient", HttpMethod.Post, "jsonapi/Patients/EducationContentLog", "{\"data\":{\"type\":\"SaveContentNotificationAndLog\",\"Notification\":\"803\",\"EducationContentState\":\"Open\"}}");
            return "contentpatient";
        }
    }

    /// <summary>
    /// Content jobs: a questionnaire task, an explanation task, education content and a
    /// message task, a server-defined form.
    /// </summary>
    public class ContentTests : IClassFixture<ContentInstall>
    {
        readonly ContentInstall _install;

        public ContentTests(ContentInstall install) { _install = install; }

        [Fact]
        public void CompleteAQuestionnaireTask()
        {
            // Its own account and server, as finishing closes the task and keeps the answers there. The questionnaire is
            // the first to-do ([2]): Start, answer Q1, Next on an empty mandatory Q2, an answer out of range, a valid one,
            // Previous from Q3 (the server gives Q2's answer back), Next, Finish, Done.
            var appData = ShellInstall.NewFolder();
            string screen;
            using (var server = new OwnServer())
            {
                AppRun.Run(appData, AppRun.LoginAs("questionpatient", server.Url).Concat(new[] { "wait 5" }).ToArray());
                screen = AppRun.Run(appData, AppRun.Unlock.Concat(new[] { "tap 2", "tap 2", "tap 3", "tap 6",
                    "tap 4", "answer ok", "type 2 30", "tap 4", "type 2 7.5", "tap 4", "tap 4", "tap 4", "type 3 Fine", "tap 5", "tap 2" }).ToArray());
            }

            Assert.Contains("(web page) A few questions about your sleep last week.\n[2] [ Start ]", screen);
            Assert.Contains("How did you sleep last week?", screen);
            Assert.Contains("An answer is required.", screen);
            Assert.Contains("[2] entry: 30\nh\nEnter a value from 0 to 24.\nprogress: 33 %\n[3] [ Previous ]\n[4] [ Next ]\n> type 2 7.5", screen);
            Assert.Contains("> tap 4\n=== MasterPage > QuestionnairePage ===\n[1] Back\nSleep questionnaire\nHow many hours did you sleep per night?\n[2] entry: 7.5", screen);
            Assert.Contains("progress: 67 %", screen);
            Assert.Contains("Completed\n[2] [ Done ]", screen);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(screen));
            Assert.DoesNotContain("Sleep questionnaire", AppRun.Last(screen));
        }

        [Fact]
        public void ReadAndConfirmAnExplanationTask()
        {
            try
            {
                var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "How to clean the mask"), "tap 2");

                Assert.Contains("=== MasterPage > ShowExplanationPage ===\n[1] Back\nHow to clean the mask\n(web page) Wash the mask with warm water every morning.\n[2] [ Read ]", screen);
                Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(screen));
                Assert.Contains("To-dos | 2", AppRun.Last(screen));
                // Read finished the activity on the server; a later start gets it closed and lists it no more.
                Assert.Equal("Closed", ServerData.Rows("contentpatient", "jsonapi/Patients/Tasks").Single(t => (string)t["id"] == "803")["NotificationStatus"].ToString());
                Assert.DoesNotContain("How to clean the mask", AppRun.Last(_install.Run("wait 3")));
            }
            finally
            {
                // The other tests' starts pull the tasks changed since the install: they find it open, as it was.
                ContentInstall.ReopenExplanationTask();
            }
        }

        [Fact]
        public void ReadEducationContentInLibraryAndCategory()
        {
            // Library, search "apn", the item (its URL fetched from the server), back, the category header.
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "More"), ShellInstall.Tap(_install.More, "Library"),
                "type 2 apn", "tap 4", "tap 1", "tap 3");

            Assert.Contains("[2] search \"Search\": apn\n[3] -- SLEEP --\n  [4] Sleep apnoea | Read more online\n[5] Home", screen);
            Assert.Contains("=== MasterPage > EducationContentPage ===\n[1] Back\nSleep apnoea\n(web page: " + AppRun.Server.TrimEnd('/') + "/education/sleep-apnoea)", screen);
            var category = AppRun.Last(screen);
            Assert.StartsWith("=== MasterPage > EducationListPage ===\n[1] Back\nSleep\n", category);
            Assert.Contains("Sleep hygiene | Simple habits for better sleep", category);
            Assert.DoesNotContain("-- SLEEP --", category);
        }

        [Fact]
        public void MarkAMessageTaskRead()
        {
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "Read: using your device"), "tap 2");

            Assert.Contains("=== MasterPage > EducationContentPage ===\n[1] Back\nRead: using your device\n(web page) Put the mask on before you switch the device on.\n[2] [ Read ]", screen);
            Assert.StartsWith("=== MasterPage > DashboardPage ===", AppRun.Last(screen));
            Assert.DoesNotContain("Read: using your device", AppRun.Last(screen));
        }

        [Fact]
        public void FillAServerDefinedForm()
        {
            // Save the health form, leave it, open it again: the answers come back from the server.
            var form = ShellInstall.Tap(_install.More, "Health form");
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "More"), form, "type 2 172", "tap 4", "tap 5", "answer ok", "tap 1", form);

            Assert.Contains("=== MasterPage > DynamicPage ===\n[1] Back\nHealth form\n[2] entry \"Height (cm)\":", screen);
            Assert.Contains("Data successfully sent to the server", screen);
            Assert.StartsWith("=== MasterPage > DynamicPage ===\n[1] Back\nHealth form\n[2] entry \"Height (cm)\": 172\nDo you smoke?\n[3] ( ) Yes\n[4] (o) No", AppRun.Last(screen));
        }
    }
}
