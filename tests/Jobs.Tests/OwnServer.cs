using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// A server replacement of the test's own on a free port, for a job that changes on the server what
    /// no client can set back, or whose server console it reads (the codes the server texts).
    /// </summary>
    public sealed class OwnServer : IDisposable
    {
        readonly Process _process;
        readonly BlockingCollection<string> _codes = new BlockingCollection<string>();
        public readonly string Url = $"http://127.0.0.1:{AppRun.FreePort()}/";

        public OwnServer()
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Server.dll")}\" {new Uri(Url).Port}") { RedirectStandardOutput = true, UseShellExecute = false };
            var listening = new BlockingCollection<bool>();
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) =>
            {
                var code = Regex.Match(e.Data ?? string.Empty, @"Your log-in code is (\d+)");
                if (code.Success) _codes.Add(code.Groups[1].Value);
                if (e.Data?.StartsWith("Backend replacement listening", StringComparison.Ordinal) == true) listening.Add(true);
            };
            _process.BeginOutputReadLine();
            Assert.True(listening.TryTake(out _, 60000), "the test's server did not start");
        }

        /// <summary>The next code the server texts.</summary>
        public string NextCode()
        {
            Assert.True(_codes.TryTake(out var code, 120000), "the server texted no code");
            return code;
        }

        public void Dispose()
        {
            _process.Kill();
            _process.Dispose();
        }
    }
}
