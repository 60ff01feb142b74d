// Backend replacement (stubs/Server): a small ASP.NET Core program that stands in for the REST backend
// the app talks to (backend.md). It listens on http://127.0.0.1:<port>/ and serves what Api.cs routes,
// from the master data in data.json and what clients send (Store.cs).
// Start: dotnet run --project stubs/Server -- <port> [data file]
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace TalmeDor.UK.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string dataFile = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppContext.BaseDirectory, "data.json");
            string baseUrl = $"http://127.0.0.1:{port}/";
            var api = new Api(new Store(dataFile, baseUrl));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(baseUrl.TrimEnd('/'));
            var app = builder.Build();
            app.Run(context => api.HandleAsync(context));
            Console.WriteLine($"Backend replacement listening on {baseUrl} (data: {dataFile})");
            app.Run();
        }
    }
}
