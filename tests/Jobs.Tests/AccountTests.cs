using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// Account jobs: reset a forgotten password, forced change of an expired password,
    /// SMS verification at log-in, change password when signed in and log out.
    /// The server mails reset codes and texts SMS codes to its console only, so the reset goes as far
    /// as a wrong code and the SMS test starts a server of its own to read the codes there. The expired
    /// password test changes expiredpatient's expired password, which no client can make expired
    /// again, so it too runs on a server of its own. The change password test first sets back the
    /// password of changepatient that an earlier run changed.
    /// </summary>
    public class AccountTests
    {
        static string[] Commands(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        [Fact]
        public void ResetForgottenPassword_AsksTheSecurityQuestionAndRefusesAWrongCode()
        {
            var screen = AppRun.Run(null, Commands(AppRun.ToLogin, new[] { "tap 4", "type 1 patient", "type 2 patient@mail.example", "tap 3", "answer ok",
                "type 1 rex", "type 2 00000000", "type 3 NewPass2025", "type 4 NewPass2026", "tap 5", "answer ok", "type 4 NewPass2025", "tap 5" }));
            Assert.Contains("A reset code has been sent.", screen);
            Assert.Contains("=== SetNewPasswordPage ===\nSet a new password\nName of your first pet?", screen);
            Assert.Contains("The passwords differ.", screen);
            Assert.Contains("The details are not correct.", AppRun.Last(screen));
        }

        [Fact]
        public void ForgotPassword_UnknownEmailIsRefused()
        {
            var screen = AppRun.Run(null, Commands(AppRun.ToLogin, new[] { "tap 4", "type 1 patient", "type 2 someone@mail.example", "tap 3" }));
            Assert.Contains("=== ForgotPasswordPage ===", AppRun.Last(screen));
            Assert.Contains("The details are not correct.", AppRun.Last(screen));
        }

        [Fact]
        public void ExpiredPassword_MustBeChangedBeforeLogIn()
        {
            using (var server = new OwnServer())
            {
                var screen = AppRun.Run(null, Commands(AppRun.ToLoginAt(server.Url), new[] { "type 1 expiredpatient", "type 2 Patient2024", "tap 3",
                    "type 1 Expired2025", "type 2 Expired2026", "tap 3", "answer ok", "type 2 Expired2025", "tap 3", "answer ok",
                    "type 1 expiredpatient", "type 2 Expired2025", "tap 3" }));
                Assert.Contains("=== NewPasswordPage ===\nYour password has expired", screen);
                Assert.Contains("The new passwords differ.", screen);
                Assert.Contains("The password has been changed.", screen);
                Assert.Contains("=== BaseKeyPadPage ===\nEnter a passcode of 4 digits", AppRun.Last(screen));
            }
        }

        [Fact]
        public void SmsCode_ResentCodeReachesThePasscodeSetupAndTheFirstOneIsRefused()
        {
            using (var server = new OwnServer())
            {
                var screen = AppRun.Run(null, ResendAndEnterBoth(server));
                Assert.Contains("=== BaseKeyPadPage ===\nEnter the code we sent to your mobile.\n[1] Resend code", screen);
                Assert.Contains("Something went wrong. Please try again.", screen);
                Assert.Contains("=== BaseKeyPadPage ===\nEnter a passcode of 4 digits", AppRun.Last(screen));
            }
        }

        /// <summary>Log in as smspatient, resend the code once the link shows, enter the first code, then the resent one (digit d is [d], 0 is [11]).</summary>
        static IEnumerable<string> ResendAndEnterBoth(OwnServer server)
        {
            foreach (var command in AppRun.ToLoginAt(server.Url).Concat(new[] { "type 1 smspatient", "type 2 Patient2024", "tap 3", "wait 31", "tap 1" }))
            {
                yield return command;
            }
            var (sent, resent) = (server.NextCode(), server.NextCode());
            foreach (var command in Keypad(sent).Append("answer ok").Concat(Keypad(resent)))
            {
                yield return command;
            }
        }

        static IEnumerable<string> Keypad(string code) => code.Select(d => d == '0' ? "tap 11" : $"tap {d}");

        [Fact]
        public void ChangePassword_FromTheMoreMenu()
        {
            // Refused when the password is still Patient2024.
            ServerData.Call(HttpMethod.Post, "account/changepassword", new FormUrlEncodedContent(new Dictionary<string, string> { ["newPassword"] = "Patient2024" }),
                ServerData.Basic("changepatient", "Changed2025"));
            var (appData, dashboard, more) = PersonalInstall.SignedIn("changepatient");
            var screen = AppRun.Run(appData, Commands(AppRun.Unlock, new[] { ShellInstall.Tap(dashboard, "More"), ShellInstall.Tap(more, "Change password"),
                "type 2 WrongPass1", "type 3 Changed2025", "type 4 Changed2025", "tap 5", "answer ok",
                "type 2 Patient2024", "tap 5", "answer ok", "type 1 changepatient", "type 2 Changed2025", "tap 3" }));
            Assert.Contains("=== MasterPage > NewPasswordPage ===", screen);
            Assert.Contains("The current password is wrong.", screen);
            Assert.Contains("The password has been changed.", screen);
            Assert.Contains("=== BaseKeyPadPage ===\nEnter a passcode of 4 digits", AppRun.Last(screen));
        }

        [Fact]
        public void LogOut_AfterConfirming()
        {
            var (appData, dashboard, more) = PersonalInstall.SignedIn("patient");
            var logOut = new[] { ShellInstall.Tap(dashboard, "More"), ShellInstall.Tap(more, "Log out") };
            var screen = AppRun.Run(appData, Commands(AppRun.Unlock, logOut, new[] { "answer cancel" }, logOut.Skip(1).ToArray(), new[] { "answer Log out" }));
            Assert.Contains("Do you want to log out?", screen);
            Assert.Contains("> answer cancel\n=== MasterPage > MoreOptionPage ===", screen);
            Assert.Contains("=== LoginPage ===", AppRun.Last(screen));
            Assert.Contains("=== LoginPage ===", AppRun.Last(AppRun.Run(appData, "show")));
        }
    }
}
