using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.DataAccess;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusinessLogic.Tests
{
    /// <summary>Starts what the Android host gives 003: app-data folder, Xamarin.Forms services, HTTP handler, SQLite.</summary>
    internal static class TestApp
    {
        private static readonly Lazy<Task> _started = new Lazy<Task>(StartAsync);

        public static Task EnsureStartedAsync() => _started.Value;

        private static async Task StartAsync()
        {
            var folder = Path.Combine(Path.GetTempPath(), "bl-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("TALMEDOR_APPDATA", folder);
            Device.PlatformServices = new TestPlatformServices();
            DependencyService.Register<IHttpClientHandler, TestHttpClientHandler>();
            DependencyService.Register<ISqliteDatabase, TestSqliteDatabase>();
            await new DataBaseConnection().InitializeDatabaseAsync();
        }
    }

    public class TestHttpClientHandler : IHttpClientHandler
    {
        public HttpMessageHandler GetHttpClientHandler() => new HttpClientHandler();
    }

    public class TestSqliteDatabase : ISqliteDatabase
    {
        public Task<SQLiteAsyncConnection> GetNativeSqlConnectionAsync() =>
            Task.FromResult(new SQLiteAsyncConnection(Path.Combine(Environment.GetEnvironmentVariable("TALMEDOR_APPDATA"), "app.db3")));
    }

    internal sealed class TestPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => input;
        public string GetMD5Hash(string input) => input;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => default(SizeRequest);
    }

    /// <summary>A local HTTP server on 127.0.0.1: answers each request with what the test's function returns and records the requests.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, string, (int Status, string Body)> _answer;

        public LocalServer(Func<HttpListenerRequest, string, (int Status, string Body)> answer)
        {
            _answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public string BaseUrl { get; }
        public List<string> Requests { get; } = new List<string>();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = await reader.ReadToEndAsync();
                lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                var (status, answer) = _answer(context.Request, body);
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
