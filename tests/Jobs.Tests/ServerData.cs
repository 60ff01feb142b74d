using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Jobs.Tests
{
    /// <summary>
    /// What the server replacement holds for an account, asked as the app asks it (its client
    /// credentials, a password log-in, the bearer token), so a job test can check what the app sent.
    /// </summary>
    public static class ServerData
    {
        static readonly HttpClient _http = new HttpClient();

        /// <summary>The account's rows at a server path (the value of a *UrlKey setting).</summary>
        public static List<JsonNode> Rows(string user, string path) => Send(user, HttpMethod.Get, path, null)["data"].AsArray().ToList();

        /// <summary>Posts a JSON body as the account, for a test that sets up its own state.</summary>
        public static void Post(string user, string path, string json) => Send(user, HttpMethod.Post, path, json);

        static JsonNode Send(string user, HttpMethod method, string path, string json)
        {
            var login = new HttpRequestMessage(HttpMethod.Post, AppRun.Server + "oauth/token")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = user, ["password"] = "Patient2024" })
            };
            login.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("patient-app:patient-app-secret")));
            var token = (string)JsonNode.Parse(_http.Send(login).Content.ReadAsStringAsync().Result)["access_token"];

            var request = new HttpRequestMessage(method, AppRun.Server + path) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = _http.Send(request);
            Assert.True(response.IsSuccessStatusCode, $"{method} {path}: {(int)response.StatusCode}");
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }
    }
}
