using System.IO;
using System.Linq;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// One install logged in as carepatient (an account no other job uses), its dashboard and More
    /// page as a later start shows them; each test goes on from a copy of it.
    /// </summary>
    public class CareInstall : ShellInstall
    {
        public CareInstall() : base("carepatient") { }
    }

    /// <summary>
    /// Care jobs: chat with the care team, appointments and a video visit, files and
    /// their attachments, care networks and their teams.
    /// </summary>
    public class CareTests : IClassFixture<CareInstall>
    {
        readonly CareInstall _install;

        public CareTests(CareInstall install) { _install = install; }

        [Fact]
        public void ChatWithTheCareTeam_TheServerKeepsTheMessage()
        {
            // Messages, the conversation, Send with a blank editor (nothing), a reply, Send.
            var sent = _install.Run(ShellInstall.Tap(_install.Dashboard, "Messages"), "tap 1", "tap 5", "type 4 See you on Monday.", "tap 5", "wait 2");
            // Another copy of the install (made before the reply) gets it from the server.
            var other = _install.Run("wait 5", ShellInstall.Tap(_install.Dashboard, "Messages"), "tap 1");

            Assert.Contains("=== MasterPage > ChatListPage ===\nMessages\n  [1] AC | Anna Clark |", sent);
            Assert.Contains("Anna Clark\n  [2] Hello, your sleep test is booked. |", sent);
            Assert.Contains("  [3] leaflet.txt | Here is the leaflet. |", sent);
            Assert.Equal(AppRun.Last(After(sent, "tap 1")), AppRun.Last(After(sent, "tap 5")));
            Assert.Contains("  [4] See you on Monday. |", AppRun.Last(sent));
            Assert.Contains("  [4] See you on Monday. |", AppRun.Last(other));
        }

        /// <summary>What the screen showed after the first such command.</summary>
        static string After(string screen, string command) => screen.Split("\n> ").First(step => step.StartsWith(command + "\n")).Substring(command.Length + 1);

        [Fact]
        public void JoinAVideoVisit_TheProviderJoinsTheRoom()
        {
            // The lobby forgets a patient who stopped polling 15 s ago, so each run registers afresh.
            // More > Appointments, Past (both are to come), Upcoming, the video visit, Join now; the provider joins after 10 s; end the call.
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "More"), ShellInstall.Tap(_install.More, "Appointments"),
                "tap 3", "tap 2", "tap 4", "tap 2", "wait 20", "show", "tap 2");

            Assert.Contains("[2] Upcoming\n[3] Past\n(empty list)\nNo appointments found.", screen);
            Assert.Contains("[2] Upcoming\n[3] Past\n  [4] Video visit | Online,Anna Clark |", screen);
            Assert.Contains("=== MasterPage > VideoConsultInfoPage ===\n[1] Back\nVideo visit\nAC\nAnna Clark\nSleep nurse\n", screen);
            Assert.Contains("=== VideoCallingPage ===\nAC\nStarting the video visit with Anna Clark", screen);
            // Connected to the (empty) room: the waiting texts are gone, the microphone is live.
            Assert.Contains("> show\n=== VideoCallingPage ===\n[1] [ <TalmeDor.UK.Images.Icon_Microphone.svg> ]\n[2] [ <TalmeDor.UK.Images.Icon_cancel.svg> ]", screen);
            Assert.StartsWith("=== MasterPage > VideoConsultInfoPage ===", AppRun.Last(screen));
        }

        [Fact]
        public void DownloadAndOpenAFileAttachment()
        {
            // Files, the file; the download icon offline (refused), online; then open the attachment.
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "More"), ShellInstall.Tap(_install.More, "Files"),
                "tap 2", "network none", "tap 3", "answer ok", "network wifi", "tap 3", "wait 2", "tap 2");

            Assert.Contains("  [2] Sleep test | Sleep clinic |", screen);
            Assert.Contains("Description\nResults of your sleep test\nType\nReport\nFiles\n  [2] results.txt\n    [3] <TalmeDor.UK.Images.Download_Icon.svg>", screen);
            Assert.Contains("No internet connection", screen);
            Assert.Contains("  [2] results.txt | Uploaded ", screen);
            Assert.Matches(@"\(the app started android\.intent\.action\.VIEW content://[^ ]*/external/Pictures/results\.txt\)", screen);
        }

        [Fact]
        public void ViewMyCareNetworkAndItsTeam()
        {
            var screen = _install.Run(ShellInstall.Tap(_install.Dashboard, "More"), ShellInstall.Tap(_install.More, "Care networks"), "tap 3", "tap 2");

            // The networks, their teams and the medical record page are the server's.
            Assert.Contains("=== MasterPage > CareNetworksPage ===\n[1] Back\nCare networks\n  [2] Sleep Care Network | London\n  [3] St Anne's Practice | London Camden", screen);
            Assert.Contains("St Anne's Practice\nMEDICAL RECORD\n[2] View medical record | Last synchronised ", screen);
            Assert.Contains("CARE TEAM\n  [3] Sarah Green | General Practitioner, St Anne's Practice\n[", screen);
            Assert.StartsWith("=== MasterPage > CareNetworkVIPPViewerPage ===\n[1] Back\nMedical record\n(web page) Medical record  Sleep study of 10 December", AppRun.Last(screen));
        }
    }
}
