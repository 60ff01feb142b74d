using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Droid.Tests
{
    /// <summary>The start: the app run from MainActivity on the text screen, as the README starts it.</summary>
    public class StartTests
    {
        [Fact]
        public void Start_RunsTheAppFromMainActivity_AndShowsItsFirstPage()
        {
            var folder = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Start.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["TALMEDOR_APPDATA"] = folder;

            using (var process = Process.Start(start))
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                var screen = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));

                // A first start has no server address yet, so the app asks for it.
                Assert.Contains("=== ServerUrl ===", screen);
                Assert.Contains("[1] entry \"Enter server Url\":", screen);
                Assert.Contains("[ Continue ]", screen);
                Assert.DoesNotContain("!!! the app threw", screen);
            }
        }
    }
}
