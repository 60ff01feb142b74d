/*
 * Prepares the test host and a local HTTP server. TestApp registers the HTTP handler with
 * DependencyService and then starts the shared platform with a database, once per test process.
 * LocalServer binds to a free loopback port and serves in a background loop. Each request is read
 * in full, logged as "METHOD path" in Requests, and answered with the status and JSON body that
 * the test's function returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using Tests.Shared;
using Xamarin.Forms;

namespace BusinessLogic.Tests
{
    /// <summary>Starts what the Android host gives TalmeDorUKBusinessLogic: app-data folder, Xamarin.Forms services, HTTP handler, SQLite.</summary>
    internal static class TestApp
    {
        /// <summary>
        /// Every caller awaits the same task, so the start runs once. If the start fails, later
        /// callers get the same failure.
        /// </summary>
        private static readonly Lazy<Task> _started = new Lazy<Task>(StartAsync);

        public static Task EnsureStartedAsync() => _started.Value;

        private static Task StartAsync()
        {
            // The handler is registered before the platform starts, so it is in place once
            // EnsureStartedAsync completes.
            DependencyService.Register<IHttpClientHandler, TestHttpClientHandler>();
            return TestPlatform.StartWithDatabaseAsync("bl-tests-");
        }
    }

    public class TestHttpClientHandler : IHttpClientHandler
    {
        /// <summary>
        /// Each call gets a new default handler with no custom settings.
        /// </summary>
        public HttpMessageHandler GetHttpClientHandler() => new HttpClientHandler();
    }

    /// <summary>A local HTTP server on 127.0.0.1: answers each request with what the test's function returns and records the requests.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, string, (int Status, string Body)> _answer;

        public LocalServer(Func<HttpListenerRequest, string, (int Status, string Body)> answer)
        {
            _answer = answer;
            // Port 0 makes the OS pick a free port, which is read back and then released for the
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with "/".
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // The loop runs in the background; the constructor returns as soon as the listener is
            // started.
            _ = Task.Run(ServeAsync);
        }

        public string BaseUrl { get; }
        public List<string> Requests { get; } = new List<string>();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, and the return ends the
                // loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = await reader.ReadToEndAsync();
                // The lock is needed because the loop runs on another thread. An entry looks like
                // "POST /token?x=1".
                lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                var (status, answer) = _answer(context.Request, body);
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                // Every answer is labelled JSON, whatever the function returns.
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
