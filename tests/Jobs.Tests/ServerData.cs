using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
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

        /// <summary>Sends a JSON body (or none) as the account, for a test that sets up its own state; the answer must be a success.</summary>
        public static JsonNode Send(string user, HttpMethod method, string path, string json)
        {
            var login = Call(HttpMethod.Post, "oauth/token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = user, ["password"] = "Patient2024" }),
                Basic("patient-app", "patient-app-secret"));
            var token = (string)JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["access_token"];
            var response = Call(method, path, json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"), "Bearer " + token);
            Assert.True(response.IsSuccessStatusCode, $"{method} {path}: {(int)response.StatusCode}");
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A request to the server with the given Authorization header.</summary>
        public static HttpResponseMessage Call(HttpMethod method, string path, HttpContent content, string authorization)
        {
            var request = new HttpRequestMessage(method, AppRun.Server + path) { Content = content };
            request.Headers.TryAddWithoutValidation("Authorization", authorization);
            return _http.Send(request);
        }

        /// <summary>Basic credentials: the app's client, or a user and password.</summary>
        public static string Basic(string user, string secret) => "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + secret));
    }
}
