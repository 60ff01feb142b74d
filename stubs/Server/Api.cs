// Backend replacement (stubs/Server): the endpoints. Paths come from the *UrlKey settings in data.json
// (plus the two the client hard-codes), so a request is routed by the setting whose path it matches.
// Answers are computed from the Store; shapes follow TalmeDorUKBusinessLogic's services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace TalmeDor.UK.Server
{
    /// <summary>One request as the handlers see it.</summary>
    public sealed class Req
    {
        public string Method, Path, RawBody;
        public string[] Rest = Array.Empty<string>();
        public Dictionary<string, string> Query = new Dictionary<string, string>(), Form = new Dictionary<string, string>();
        public IHeaderDictionary Headers;
        public JsonNode Json;
        public Account Account;
        public string QueryValue(string key) => Query.TryGetValue(key, out var v) ? v : null;
        public string FormValue(string key) => Form.TryGetValue(key, out var v) ? v : null;
        public string DataValue(string key) => Json?["data"]?[key]?.ToString();
    }

    public enum Auth { None, Client, User }

    public sealed class Api
    {
        const string CurrentDateTimePath = "jsonapi/Comps/CurrentDateTime", SettingsPath = "jsonapi/Comps/Settings";
        static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] _profileFields = { "UserLanguage", "UserFirstName", "UserMiddleName", "UserLastName", "UserFullName", "UserEmail",
            "UserMobileNumber", "UserCulture", "UserTimeZone", "UserLoginAlias", "UserConversationContextMarker", "Gender", "DOB" };
        readonly Store _store;
        readonly Dictionary<(string Key, string Method), (Auth Auth, Func<Req, (int, JsonNode)> Run)> _handlers = new Dictionary<(string, string), (Auth, Func<Req, (int, JsonNode)>)>();

        public Api(Store store)
        {
            _store = store;
            On(CurrentDateTimePath, "GET", Auth.Client, r => (200, new JsonObject { ["data"] = new JsonArray(new JsonObject { ["CurrentDateTime"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) }) }));
            On(SettingsPath, "GET", Auth.Client, r => List(r, Changed(r, _store.Settings)));
            On("GetLanguagesUrlKey", "GET", Auth.Client, r => List(r, Changed(r, _store.Languages)));
            On("GetResourcesUrlKey", "GET", Auth.Client, r => List(r, Changed(r, _store.Resources.Where(x => x["Culture"] == Culture(r)))));
            On("GetTextTranslationsUrlKey", "GET", Auth.Client, r => List(r, Changed(r, _store.Translations.Where(x => x["Culture"] == Culture(r)))));
            On("GetPrivacyMessageSettingsUrlKey", "GET", Auth.Client, r => List(r, new[] { _store.PrivacyMessage }));
            On("AccessTokenUrlKey", "POST", Auth.Client, TokenGrant);
            On("VerifySmsCodeUrlKey", "POST", Auth.Client, TokenGrant);
            On("ResendSmsCodeUrlKey", "POST", Auth.Client, ResendSmsCode);
            On("ForgotPasswordUrlKey", "POST", Auth.None, ForgotPassword);
            On("SetNewPasswordUrlKey", "POST", Auth.None, SetNewPassword);
            On("ChangePasswordUrlKey", "POST", Auth.None, ChangePassword);
            On("PasswordStrengthUrlKey", "POST", Auth.None, r => UserBasic(r, out var user, out var password) == null ? (400, OAuth("invalid_request", "Basic user credentials are missing"))
                : (200, new JsonObject { ["IsStrongEnough"] = Strong(password) }));
            On("GetMenuUrlKey", "GET", Auth.User, r => List(r, Changed(r, _store.Menus)));
            On("GetDynamicPagesUrlKey", "GET", Auth.User, r => List(r, Changed(r, _store.MobilePages)));
            On("ProviderProfileUrlWithoutBaseUrlKey", "GET", Auth.User, r => List(r, Changed(r, _store.Providers)));
            On("ProfessionalsProfileUrlWithoutBaseUrlKey", "GET", Auth.User, r => List(r, Changed(r, _store.Professionals)));
            On("UserProfileUrlKey", "GET", Auth.User, r => List(r, Changed(r, new[] { r.Account.Profile })));
            On("UserProfileUrlKey", "PATCH", Auth.User, PatchProfile);
            On("GetTasksUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "Tasks")), Without("QuestionnaireIdentifier")));
            On("PostFinishWorkflowActivityUrlKey", "POST", Auth.User, r => SetTaskStatus(r, "WFInstActIdentifier", r.DataValue("WFInstActIdentifier"), "Closed"));
            On("PostEducationContentUrlKey", "POST", Auth.User, r => SetTaskStatus(r, "id", r.DataValue("Notification"), r.DataValue("EducationContentState")));
            On("GetQuestionnaireUrlKey", "GET", Auth.User, Questionnaire);
            // URLs only when asked for (DoGetURLs=1); the app fetches an in-app item's URL later by itself.
            On("GetEducationContentUrlKey", "GET", Auth.User, r => List(r, Changed(r, _store.Education.Where(x => string.IsNullOrEmpty(r.QueryValue("AssignedFrom")) || x["AssignedFrom"] == r.QueryValue("AssignedFrom"))),
                r.QueryValue("DoGetURLs") == "1" ? null : Without("URL")));
            On("GetURLForCustomContentItemKey", "GET", Auth.User, r => List(r, _store.Education.Where(x => x["id"] == r.QueryValue("RecordIID") && x["URL"] != "")
                .Select(x => new JsonObject { ["id"] = x["id"], ["URL"] = x["URL"] })));
            On("GetMessageUrlKey", "GET", Auth.User, r => r.Rest.Length == 3 ? Download(AccountList(r, "Messages").FirstOrDefault(m => m["id"] == r.Rest[0] && m["FileName"] == r.Rest[2]))
                : List(r, Changed(r, AccountList(r, "Messages")), MessageOut));
            On("PostMessageUrlKey", "POST", Auth.User, PostMessage);
            On("GetConversationListUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "Conversations")), Without("Provider")));
            On("PatchConversationListUrlKey", "PATCH", Auth.User, PatchConversation);
            On("GetAppointmentsUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "Appointments"))));
            On("GetDiaryDataUrlKey", "GET", Auth.User, r => r.Rest.Length == 3 ? Download(AccountList(r, "Diary").FirstOrDefault(d => d["id"] == r.Rest[0] && d["FileName"] == r.Rest[2] && d["_deleted"] != "true"))
                : List(r, Changed(r, AccountList(r, "Diary")), DiaryOut));
            On("GetDiaryDataUrlKey", "POST", Auth.User, r => SaveDiary(r, null));
            On("GetDiaryDataUrlKey", "PATCH", Auth.User, r => SaveDiary(r, AccountList(r, "Diary").FirstOrDefault(d => r.Rest.Length == 1 && d["id"] == r.Rest[0] && d["_deleted"] != "true")));
            On("GetDiaryDataUrlKey", "DELETE", Auth.User, DeleteDiary);
            On("PatientsConsentsUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "Consents"))));
            On("PatientsConsentsUrlKey", "PATCH", Auth.User, PatchConsent);
            On("GetDynamicPageDataUrlKey", "GET", Auth.User, r => (200, new JsonObject { ["data"] = new JsonArray(AccountList(r, "MobilePageData").Where(p => p["MobilePage"] == r.QueryValue("MobilePage")).Take(1)
                .Select(p => (JsonNode)new JsonObject { ["id"] = p["id"], ["AttributeNames"] = p.Data["AttributeNames"].DeepClone(), ["AttributeValues"] = p.Data["AttributeValues"].DeepClone() }).ToArray()) }));
            On("PostDynamicPageDataUrlKey", "POST", Auth.User, SavePageData);
            On("PostDynamicPageDataUrlKey", "PATCH", Auth.User, SavePageData);
            On("GetFilesUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "Files")), FileOut));
            On("GetCareNetworkUrlKey", "GET", Auth.User, r => List(r, Changed(r, AccountList(r, "CareNetworks"))));
            On("DocumentsWithAttachmentsUrlKey", "GET", Auth.User, Document);
            On("RegisterDeviceForNotificationUrlKey", "POST", Auth.User, RegisterDevice);
            On("UnRegisterDeviceForNotificationUrlKey", "POST", Auth.User, r => (200, new JsonObject { ["data"] = new JsonObject { ["Removed"] = r.Account.Devices.RemoveAll(d => (string)d["DeviceID"] == r.DataValue("DeviceID")) } }));
        }

        void On(string key, string method, Auth auth, Func<Req, (int, JsonNode)> run) => _handlers[(key, method)] = (auth, run);

        #region Request handling

        /// <summary>Reads the request, routes it by the path settings, checks its credentials and writes the JSON answer.</summary>
        public async Task HandleAsync(HttpContext http)
        {
            var r = new Req { Method = http.Request.Method.ToUpperInvariant(), Headers = http.Request.Headers };
            r.Path = Normalize(http.Request.Path.Value);
            foreach (var pair in (http.Request.QueryString.Value ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                // The client sends its query unencoded, so '+' stays '+' here.
                var parts = pair.Split('=', 2);
                r.Query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            using (var reader = new StreamReader(http.Request.Body, Encoding.UTF8))
            {
                r.RawBody = await reader.ReadToEndAsync();
            }
            (int status, JsonNode body) reply;
            try
            {
                if ((http.Request.ContentType ?? string.Empty).Contains("x-www-form-urlencoded"))
                {
                    foreach (var parts in r.RawBody.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                    {
                        r.Form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(r.RawBody))
                {
                    r.Json = JsonNode.Parse(r.RawBody);
                }
                lock (_store.Lock)
                {
                    reply = Dispatch(r);
                }
            }
            catch (JsonException)
            {
                reply = Err(400, "The request body is not valid JSON");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                reply = Err(500, ex.Message);
            }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {r.Method} /{r.Path}{http.Request.QueryString} -> {reply.status}");
            http.Response.StatusCode = reply.status;
            var page = reply.body is JsonValue value && value.TryGetValue(out string html) ? html : null;
            http.Response.ContentType = page != null ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
            await http.Response.WriteAsync(page ?? reply.body?.ToJsonString(_json) ?? "{}");
        }

        (int, JsonNode) Dispatch(Req r)
        {
            if (r.Path.StartsWith("video/", StringComparison.Ordinal))
            {
                return r.Method == "POST" ? Video(r) : Err(405, "Method not allowed");
            }
            if (r.Method == "POST" && Uri.TryCreate(_store.Setting("NotificationServiceUrlKey"), UriKind.Absolute, out var service) && r.Path == Normalize(service.AbsolutePath))
            {
                return RegisterExternal(r);
            }
            // The care network viewer is a web page: its HTML goes out as a string value (see HandleAsync).
            if (r.Method == "GET" && Uri.TryCreate(_store.Setting("CareNetworkViewerUrlKey"), UriKind.Absolute, out var viewer) && r.Path == Normalize(viewer.AbsolutePath))
            {
                return (200, JsonValue.Create(_store.CareNetworkRecordPage));
            }
            // The longest path that the request path equals or starts with (followed by '/') decides.
            var routes = _handlers.Keys.Select(k => k.Key).Distinct()
                .Select(key => (Key: key, Path: key.Contains('/') ? key : Normalize(_store.Setting(key))))
                .Where(x => !string.IsNullOrEmpty(x.Path) && (r.Path == x.Path || r.Path.StartsWith(x.Path + "/", StringComparison.Ordinal)))
                .OrderByDescending(x => x.Path.Length).ToList();
            if (routes.Count == 0)
            {
                return Err(404, "Not found");
            }
            foreach (var route in routes.Where(x => x.Path == routes[0].Path))
            {
                if (_handlers.TryGetValue((route.Key, r.Method), out var handler))
                {
                    r.Rest = r.Path.Substring(route.Path.Length).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                    var denied = handler.Auth == Auth.Client ? CheckClient(r) : handler.Auth == Auth.User ? CheckBearer(r) : null;
                    return denied ?? handler.Run(r);
                }
            }
            return Err(405, "Method not allowed");
        }

        static string Normalize(string path) => Regex.Replace(path ?? string.Empty, "/{2,}", "/").Trim('/');

        #endregion

        #region Credentials and tokens

        static (string User, string Secret)? Basic(Req r)
        {
            var header = r.Headers["Authorization"].ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
                return parts.Length == 2 ? (parts[0], parts[1]) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>The app's client credentials: every AppClientIDKey{env}/AppClientSecretKey{env} pair of the settings.</summary>
        (int, JsonNode)? CheckClient(Req r)
        {
            var credentials = Basic(r);
            bool known = credentials != null && _store.Settings.Any(s => s["SettingKey"].StartsWith("AppClientIDKey", StringComparison.Ordinal) && s["Value"] == credentials.Value.User
                && _store.Setting("AppClientSecretKey" + s["SettingKey"].Substring("AppClientIDKey".Length)) == credentials.Value.Secret);
            return known ? null : (401, OAuth("invalid_client", "Unknown client credentials"));
        }

        (int, JsonNode)? CheckBearer(Req r)
        {
            var header = r.Headers["Authorization"].ToString();
            var value = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            if (value == null || !_store.Tokens.TryGetValue(value, out var token) || token.Kind != "access")
            {
                return Err(401, "Authentication failed: Unknown Bearer token");
            }
            if (token.Expires <= DateTime.UtcNow)
            {
                return Err(401, "Authentication failed: Bearer token has expired");
            }
            r.Account = token.Account;
            return null;
        }

        /// <summary>Basic credentials that carry a user name and a password, e-mail or reset code.</summary>
        Account UserBasic(Req r, out string user, out string secret)
        {
            var credentials = Basic(r);
            user = credentials?.User;
            secret = credentials?.Secret;
            string name = user;
            return _store.Accounts.FirstOrDefault(a => a.UserName == name);
        }

        (int, JsonNode) TokenGrant(Req r)
        {
            Token token;
            switch (r.FormValue("grant_type"))
            {
                case "password":
                    var account = _store.Accounts.FirstOrDefault(a => a.UserName == r.FormValue("username"));
                    if (account == null || account.Password != r.FormValue("password"))
                    {
                        return (400, OAuth("invalid_grant", "The user name or password is incorrect"));
                    }
                    if (account.PasswordExpired)
                    {
                        return (400, OAuth("password_expired", "The password has expired"));
                    }
                    if ((string)account.Def["TwoFactor"] == "SMS")
                    {
                        token = _store.Issue(account, "login", TimeSpan.FromMinutes(_store.ServerInt("SmsCodeMinutes")));
                        SendSmsCode(token);
                        var digits = new string(account.Profile["UserMobileNumber"].Where(char.IsDigit).ToArray());
                        return (200, new JsonObject { ["access_token"] = token.Value, ["token_type"] = "bearer", ["factor2type"] = "SMS", ["phonenumber_endswith"] = digits.Substring(Math.Max(0, digits.Length - 4)) });
                    }
                    return (200, IssueTokens(account));
                case "multifactor":
                    if ((token = PendingLogin(r)) == null)
                    {
                        return (400, OAuth("invalid_grant", "The log-in has expired, please log in again"));
                    }
                    if (r.FormValue("factor2type") != "SMS" || r.FormValue("factor2value") != token.SmsCode)
                    {
                        return (400, OAuth("invalid_grant", "The verification code is wrong"));
                    }
                    _store.Tokens.Remove(token.Value);
                    return (200, IssueTokens(token.Account));
                case "refresh_token":
                    if (!_store.Tokens.TryGetValue(r.FormValue("refresh_token") ?? string.Empty, out token) || token.Kind != "refresh" || token.Expires <= DateTime.UtcNow)
                    {
                        return (400, OAuth("invalid_grant", "Invalid refresh token"));
                    }
                    _store.Tokens.Remove(token.Value);
                    return (200, IssueTokens(token.Account));
                default:
                    return (400, OAuth("unsupported_grant_type", "Unknown grant_type"));
            }
        }

        /// <summary>Texts a new code for the log-in waiting for it (printed on the console); the code sent before no longer verifies.</summary>
        void SendSmsCode(Token login)
        {
            int length = int.TryParse(_store.Setting("SmsCodeLengthKey"), out int n) && n > 0 ? n : 6;
            login.SmsCode = string.Concat(Enumerable.Range(0, length).Select(_ => (char)('0' + RandomNumberGenerator.GetInt32(10))));
            login.Expires = DateTime.UtcNow.AddMinutes(_store.ServerInt("SmsCodeMinutes"));
            Console.WriteLine($"[SMS to {login.Account.Profile["UserMobileNumber"]}] Your log-in code is {login.SmsCode}");
        }

        /// <summary>The log-in waiting for its SMS code that the request's login_id names, or null when there is none or it has expired.</summary>
        Token PendingLogin(Req r) => _store.Tokens.TryGetValue(r.FormValue("login_id") ?? string.Empty, out var token) && token.Kind == "login" && token.Expires > DateTime.UtcNow ? token : null;

        (int, JsonNode) ResendSmsCode(Req r)
        {
            var token = PendingLogin(r);
            if (token == null)
            {
                return (400, OAuth("invalid_grant", "The log-in has expired, please log in again"));
            }
            SendSmsCode(token);
            return (200, new JsonObject());
        }

        JsonObject IssueTokens(Account account)
        {
            var access = _store.Issue(account, "access", TimeSpan.FromMinutes(_store.ServerInt("AccessTokenMinutes")));
            var refresh = _store.Issue(account, "refresh", TimeSpan.FromDays(_store.ServerInt("RefreshTokenDays")));
            return new JsonObject { ["access_token"] = access.Value, ["refresh_token"] = refresh.Value, ["token_type"] = "bearer",
                ["expires_in"] = (int)(access.Expires - DateTime.UtcNow).TotalSeconds, ["factor2type"] = "None" };
        }

        (int, JsonNode) ForgotPassword(Req r)
        {
            var account = _store.Accounts.FirstOrDefault(a => a.UserName == r.FormValue("username"));
            if (account == null || !string.Equals((string)account.Def["Email"], r.FormValue("password"), StringComparison.OrdinalIgnoreCase))
            {
                return (400, OAuth("invalid_grant", "Unknown user name or e-mail address"));
            }
            account.ResetToken = string.Concat(Enumerable.Range(0, 8).Select(_ => (char)('0' + RandomNumberGenerator.GetInt32(10))));
            account.ResetExpires = DateTime.UtcNow.AddMinutes(_store.ServerInt("ResetTokenMinutes"));
            Console.WriteLine($"[E-mail to {account.Def["Email"]}] Your password reset code is {account.ResetToken}");
            var question = (string)account.Def["SecurityQuestion"];
            return (200, string.IsNullOrWhiteSpace(question) ? new JsonObject() : new JsonObject { ["securityQuestion"] = question });
        }

        (int, JsonNode) SetNewPassword(Req r)
        {
            var account = UserBasic(r, out _, out var resetToken);
            if (account == null || account.ResetToken == null || account.ResetToken != resetToken || account.ResetExpires <= DateTime.UtcNow)
            {
                return (400, OAuth("invalid_grant", "The reset code is wrong or has expired"));
            }
            var answer = (string)account.Def["SecurityAnswer"];
            if (!string.IsNullOrWhiteSpace(answer) && !string.Equals(answer.Trim(), r.FormValue("securityQuestionAnswer")?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return (400, OAuth("invalid_grant", "The answer to the security question is wrong"));
            }
            return NewPassword(account, r.FormValue("newPassword"));
        }

        (int, JsonNode) ChangePassword(Req r)
        {
            var account = UserBasic(r, out _, out var oldPassword);
            return account == null || account.Password != oldPassword ? (400, OAuth("invalid_grant", "The user name or password is incorrect"))
                : NewPassword(account, r.FormValue("newPassword"));
        }

        (int, JsonNode) NewPassword(Account account, string password)
        {
            if (!Strong(password) || password == account.Password)
            {
                return (400, OAuth("invalid_request", "The new password must differ from the old one and have at least 8 characters with letters and digits"));
            }
            account.Password = password;
            account.PasswordExpired = false;
            account.ResetToken = null;
            return (200, new JsonObject());
        }

        static bool Strong(string password) => password != null && password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);

        #endregion

        #region Lists

        /// <summary>The requested LanguageCode, or the first language when none is chosen yet.</summary>
        string Culture(Req r) => string.IsNullOrEmpty(r.QueryValue("LanguageCode")) ? _store.Languages.FirstOrDefault()?["LanguageCode"] : r.QueryValue("LanguageCode");

        List<Row> AccountList(Req r, string name) => r.Account.Lists[name];

        /// <summary>Rows changed since ModifiedSince (a few seconds' margin; the client upserts). No or an old date gives every row.</summary>
        static IEnumerable<Row> Changed(Req r, IEnumerable<Row> rows)
        {
            var since = ParseDate(r.QueryValue("ModifiedSince"));
            return since == null || since.Value.Year < 2 ? rows : rows.Where(x => x.Modified >= since.Value.AddSeconds(-5));
        }

        /// <summary>Reads the client's dates leniently: "yyyy-MM-ddTHH:mm:ss" and anything after it is ignored, UTC.</summary>
        static DateTime? ParseDate(string text)
        {
            var m = Regex.Match(text ?? string.Empty, @"^(\d{4})-(\d{1,2})-(\d{1,2})(?:[T ](\d{1,2})\D(\d{1,2})(?:\D(\d{1,2}))?)?");
            if (!m.Success) return null;
            int Group(int i) => m.Groups[i].Success ? int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
            try
            {
                return new DateTime(Group(1), Group(2), Group(3), Group(4), Group(5), Group(6), DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        (int, JsonNode) List(Req r, IEnumerable<Row> rows, Func<Row, JsonObject> project = null) => List(r, rows.Select(project ?? (x => x.Data)));

        /// <summary>A JSON:API list page: page[number] of at most page[size] rows (capped by MaxPageSize), with meta.page.</summary>
        (int, JsonNode) List(Req r, IEnumerable<JsonObject> items)
        {
            var all = items.ToList();
            int max = _store.ServerInt("MaxPageSize");
            int size = int.TryParse(r.QueryValue("page[size]"), out int s) && s > 0 ? Math.Min(s, max) : max;
            int number = int.TryParse(r.QueryValue("page[number]"), out int n) && n > 0 ? n : 1;
            return (200, new JsonObject
            {
                ["data"] = new JsonArray(all.Skip((number - 1) * size).Take(size).Select(x => x.DeepClone()).ToArray()),
                ["meta"] = new JsonObject { ["page"] = new JsonObject { ["number"] = number, ["size"] = size, ["total-results"] = all.Count } }
            });
        }

        static Func<Row, JsonObject> Without(params string[] keys) => row =>
        {
            var copy = (JsonObject)row.Data.DeepClone();
            foreach (var key in keys) copy.Remove(key);
            return copy;
        };

        static JsonObject Linkage(params (string Id, JsonObject Meta)[] files) => files.Length == 0 ? new JsonObject()
            : new JsonObject { ["_files"] = new JsonObject { ["linkage"] = new JsonArray(files.Select(f => (JsonNode)new JsonObject { ["id"] = f.Id, ["meta"] = f.Meta }).ToArray()) } };

        static (int, JsonNode) Download(Row row) => row == null || row["Content"] == string.Empty ? Err(404, "File not found")
            : (200, new JsonObject { ["data"] = new JsonArray(new JsonObject { ["content-base64"] = row["Content"] }) });

        static void Touch(Row row) => row.Modified = DateTime.UtcNow;

        static (int, JsonNode) Err(int status, string title) => (status, new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["title"] = title }) });

        static JsonObject OAuth(string error, string description) => new JsonObject { ["error"] = error, ["error_description"] = description };

        static bool IsBase64(string text) => Convert.TryFromBase64String(text, new byte[text.Length], out _);

        #endregion

        #region Profile, tasks and questionnaires

        (int, JsonNode) PatchProfile(Req r)
        {
            var profile = r.Account.Profile;
            if (r.Rest.Length != 1 || r.Rest[0] != profile["ServerID"])
            {
                return Err(404, "Profile not found");
            }
            foreach (var key in _profileFields.Where(k => r.Json?["data"] is JsonObject data && data.ContainsKey(k)))
            {
                profile.Data[key] = r.DataValue(key) ?? string.Empty;
            }
            switch (r.DataValue("UserPhotoOperation"))
            {
                case "Upload":
                    if (string.IsNullOrWhiteSpace(r.DataValue("UserPhotoBase64String")) || !IsBase64(r.DataValue("UserPhotoBase64String")))
                    {
                        return Err(400, "The photo is missing or not base64");
                    }
                    profile.Data["UserPhotoBase64String"] = r.DataValue("UserPhotoBase64String");
                    profile.Data["UserPhotoFileName"] = r.DataValue("UserPhotoFileName") ?? string.Empty;
                    break;
                case "Delete":
                    profile.Data["UserPhotoBase64String"] = string.Empty;
                    profile.Data["UserPhotoFileName"] = string.Empty;
                    break;
            }
            Touch(profile);
            return (200, new JsonObject { ["data"] = profile.Data.DeepClone() });
        }

        (int, JsonNode) SetTaskStatus(Req r, string key, string value, string status)
        {
            var task = AccountList(r, "Tasks").FirstOrDefault(t => !string.IsNullOrEmpty(value) && t[key] == value);
            if (task == null || string.IsNullOrWhiteSpace(status))
            {
                return Err(404, "Task not found");
            }
            // A read logged for a finished activity (the app logs it after finishing) leaves it closed.
            if (status != "Read" || task["NotificationStatus"] != "Closed")
            {
                task.Data["NotificationStatus"] = status;
                Touch(task);
            }
            return (200, new JsonObject { ["data"] = new JsonObject { ["id"] = task["id"], ["NotificationStatus"] = task["NotificationStatus"] } });
        }

        /// <summary>Steps through the questionnaire of a workflow activity: StartQuestionnaire gives the start screen,
        /// Next and Previous store the current answer and move, Finish checks every answer and completes the task.</summary>
        (int, JsonNode) Questionnaire(Req r)
        {
            var wf = r.QueryValue("WFInstActIdentifier");
            var task = AccountList(r, "Tasks").FirstOrDefault(t => t["WFInstActIdentifier"] == wf && !string.IsNullOrEmpty(wf));
            if (task == null)
            {
                return Err(404, "Unknown workflow activity");
            }
            var definition = _store.Questionnaires.FirstOrDefault(q => (string)q["QuestionnaireIdentifier"] == task["QuestionnaireIdentifier"]);
            if (definition == null)
            {
                return Err(400, "This activity has no questionnaire");
            }
            var questions = definition["Questions"].AsArray().Select(q => q.AsObject()).ToList();
            if (!r.Account.Answers.TryGetValue(wf, out var answers))
            {
                r.Account.Answers[wf] = answers = new Dictionary<string, string>();
            }
            var current = r.QueryValue("CurrentQuestionID");
            int index = current == "FinishQuestionnaire" ? questions.Count : questions.FindIndex(q => (string)q["QuestionID"] == current);
            var action = r.QueryValue("Action");
            if ((action == "Next" || action == "Finish") && index >= 0 && index < questions.Count)
            {
                var problem = Check(questions[index], r.QueryValue("CurrentQuestionValue"));
                if (problem != null) return Err(400, problem);
            }
            if ((action == "Next" || action == "Previous" || action == "Finish") && index >= 0 && index < questions.Count && r.QueryValue("CurrentQuestionValue") != null)
            {
                answers[(string)questions[index]["QuestionID"]] = r.QueryValue("CurrentQuestionValue");
            }
            switch (action)
            {
                case "Next":
                    return Screen(definition, questions, answers, index + 1, false);
                case "Previous":
                    return Screen(definition, questions, answers, index - 1, false);
                case "Finish":
                    var missing = questions.FindIndex(q => Check(q, answers.TryGetValue((string)q["QuestionID"], out var a) ? a : null) != null);
                    if (missing >= 0)
                    {
                        return Err(400, $"Question {missing + 1}: {Check(questions[missing], answers.TryGetValue((string)questions[missing]["QuestionID"], out var a) ? a : null)}");
                    }
                    task.Data["NotificationStatus"] = "Closed";
                    Touch(task);
                    return Screen(definition, questions, answers, questions.Count, true);
                default:
                    return Screen(definition, questions, answers, -1, false);
            }
        }

        /// <summary>The problem with an answer, or null: required, number in range, known options.</summary>
        static string Check(JsonObject question, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return (string)question["IsMandatory"] == "1" ? "An answer is required" : null;
            }
            if ((string)question["DataType"] == "Numeric")
            {
                bool number = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
                double min = double.TryParse((string)question["MinValue"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lo) ? lo : double.MinValue;
                double max = double.TryParse((string)question["MaxValue"], NumberStyles.Float, CultureInfo.InvariantCulture, out double hi) ? hi : double.MaxValue;
                return number && d >= min && d <= max ? null : $"Enter a number from {question["MinValue"]} to {question["MaxValue"]}";
            }
            var options = ((string)question["OptionValues"])?.Split('|').Select(o => o.Trim()).ToList();
            return options == null || value.Split('|').All(v => options.Contains(v.Trim())) ? null : "Choose one of the options";
        }

        static (int, JsonNode) Screen(JsonNode definition, List<JsonObject> questions, Dictionary<string, string> answers, int index, bool finished)
        {
            string Flag(bool flag) => flag ? "1" : "0";
            JsonObject screen;
            if (index < 0 || index >= questions.Count)
            {
                var id = index < 0 ? "InstructionText" : "FinishQuestionnaire";
                screen = new JsonObject { ["QuestionID"] = id, ["DataType"] = "Label", ["QuestionLabel"] = index < 0 ? string.Empty : (string)definition["Outro"],
                    ["QuestionValue"] = index < 0 ? (string)definition["Intro"] : string.Empty, ["CurrentQuestionValue"] = string.Empty,
                    ["DoShowPreviousButton"] = Flag(index >= 0 && !finished), ["DoShowNextButton"] = Flag(index < 0), ["DoShowFinishButton"] = Flag(index >= 0 && !finished),
                    ["ProgressQuestionnaire"] = (index < 0 ? 0 : questions.Count).ToString(CultureInfo.InvariantCulture) };
            }
            else
            {
                screen = (JsonObject)questions[index].DeepClone();
                var id = (string)screen["QuestionID"];
                screen["QuestionNumber"] = (index + 1).ToString(CultureInfo.InvariantCulture);
                // The stored answer comes back as the question's value, which the app's answer controls show.
                var value = answers.TryGetValue(id, out var answer) ? answer : string.Empty;
                screen["CurrentQuestionValue"] = value;
                screen["QuestionValue"] = value;
                screen["DoShowPreviousButton"] = Flag(index > 0);
                screen["DoShowNextButton"] = Flag(index < questions.Count - 1);
                screen["DoShowFinishButton"] = Flag(index == questions.Count - 1);
                screen["ProgressQuestionnaire"] = index.ToString(CultureInfo.InvariantCulture);
            }
            screen["QuestionnaireIdentifier"] = (string)definition["QuestionnaireIdentifier"];
            screen["CurrentQuestionID"] = (string)screen["QuestionID"];
            screen["TotalNumberQuestions"] = questions.Count.ToString(CultureInfo.InvariantCulture);
            return (200, new JsonObject { ["data"] = new JsonArray(screen) });
        }

        #endregion

        #region Chat

        JsonObject MessageOut(Row m)
        {
            var copy = Without("FileName", "Content")(m);
            copy["links"] = m["FileName"] == string.Empty ? new JsonObject() : Linkage((m["id"] + "-1", new JsonObject { ["name"] = m["FileName"],
                ["downloadlink"] = $"{_store.BaseUrl}{Normalize(_store.Setting("GetMessageUrlKey"))}/{m["id"]}/_files/{m["FileName"]}" }));
            return copy;
        }

        /// <summary>Stores a message to a care provider; a message without ConversationsID starts a conversation.</summary>
        (int, JsonNode) PostMessage(Req r)
        {
            var receiver = r.DataValue("ProviderChatID");
            var provider = _store.Providers.FirstOrDefault(p => !string.IsNullOrEmpty(receiver) && p["ChatParticipantID"] == receiver && p["_deleted"] != "true");
            if (provider == null || (provider["ChatAllowed"] != string.Empty && provider["ChatAllowed"] != "Yes"))
            {
                return Err(400, "This care provider cannot receive messages");
            }
            string text = r.DataValue("Message") ?? string.Empty, file = r.DataValue("FileName") ?? string.Empty, content = r.DataValue("ContentBase64String") ?? string.Empty;
            if (string.IsNullOrWhiteSpace(text) && content == string.Empty)
            {
                return Err(400, "The message is empty");
            }
            if (content != string.Empty && (file == string.Empty || !IsBase64(content)))
            {
                return Err(400, "The attachment needs a file name and base64 content");
            }
            var conversations = AccountList(r, "Conversations");
            Row conversation;
            if (string.IsNullOrWhiteSpace(r.DataValue("ConversationsID")))
            {
                conversation = new Row(new JsonObject { ["id"] = Store.NextId(conversations), ["Subject"] = provider["Name"],
                    ["PatientsParticipantConversationSettingsID"] = Store.NextId(conversations, "PatientsParticipantConversationSettingsID").ToString(CultureInfo.InvariantCulture),
                    ["PatientsMessageLastReadDateTime"] = string.Empty, ["Provider"] = receiver }, DateTime.UtcNow);
                conversations.Add(conversation);
            }
            else if ((conversation = conversations.FirstOrDefault(c => c["id"] == r.DataValue("ConversationsID"))) == null)
            {
                return Err(404, "Conversation not found");
            }
            var messages = AccountList(r, "Messages");
            var id = Store.NextId(messages).ToString(CultureInfo.InvariantCulture);
            messages.Add(new Row(new JsonObject { ["id"] = id, ["ConversationsID"] = long.Parse(conversation["id"], CultureInfo.InvariantCulture), ["Message"] = text,
                ["SentDateTime"] = Store.Iso(DateTime.UtcNow), ["Sender"] = r.Account.ChatId, ["Receiver"] = receiver, ["FileName"] = content == string.Empty ? string.Empty : file, ["Content"] = content }, DateTime.UtcNow));
            Touch(conversation);
            return (200, new JsonObject { ["data"] = new JsonObject { ["MessageID"] = id, ["ConversationsID"] = long.Parse(conversation["id"], CultureInfo.InvariantCulture),
                ["PatientsParticipantConversationSettingsIID"] = conversation["PatientsParticipantConversationSettingsID"] } });
        }

        (int, JsonNode) PatchConversation(Req r)
        {
            var conversation = AccountList(r, "Conversations").FirstOrDefault(c => r.Rest.Length == 1 && c["PatientsParticipantConversationSettingsID"] == r.Rest[0]);
            var read = ParseDate(r.DataValue("LastReadDateTime"));
            if (conversation == null || read == null)
            {
                return conversation == null ? Err(404, "Conversation not found") : Err(400, "LastReadDateTime is missing");
            }
            conversation.Data["PatientsMessageLastReadDateTime"] = Store.Iso(read.Value);
            Touch(conversation);
            return (200, new JsonObject { ["data"] = Without("Provider")(conversation) });
        }

        #endregion

        #region Diary, consents, forms, files, devices

        static JsonObject DiaryOut(Row d) => d["_deleted"] == "true" ? new JsonObject { ["id"] = long.Parse(d["id"], CultureInfo.InvariantCulture), ["_deleted"] = true, ["links"] = new JsonObject() }
            : new JsonObject { ["id"] = long.Parse(d["id"], CultureInfo.InvariantCulture), ["_deleted"] = false, ["DiaryContents"] = d["DiaryContents"], ["HowDoYouFeel"] = d["HowDoYouFeel"],
                ["DateTimeContact"] = d["DateTimeContact"], ["links"] = d["FileName"] == string.Empty ? new JsonObject() : new JsonObject { ["Photo"] = new JsonObject { ["meta"] = new JsonObject { ["name"] = d["FileName"] } } } };

        /// <summary>POST (entry null) creates a diary entry, PATCH changes one; the photo is stored on Upload and removed on Delete.</summary>
        (int, JsonNode) SaveDiary(Req r, Row entry)
        {
            if (r.Method == "PATCH" && entry == null)
            {
                return Err(404, "Diary entry not found");
            }
            var when = ParseDate(r.DataValue("DateTimeContact"));
            if (when == null)
            {
                return Err(400, "DateTimeContact is missing");
            }
            var list = AccountList(r, "Diary");
            if (entry == null)
            {
                entry = new Row(new JsonObject { ["id"] = Store.NextId(list), ["_deleted"] = false, ["FileName"] = string.Empty, ["Content"] = string.Empty }, DateTime.UtcNow);
                list.Add(entry);
            }
            entry.Data["DiaryContents"] = r.DataValue("DiaryContents") ?? string.Empty;
            entry.Data["HowDoYouFeel"] = r.DataValue("HowDoYouFeel") ?? string.Empty;
            entry.Data["DateTimeContact"] = Store.Iso(when.Value);
            switch (r.DataValue("PatientDiaryPhotoOperation"))
            {
                case "Upload" when !string.IsNullOrEmpty(r.DataValue("ContentBase64String")) && !string.IsNullOrEmpty(r.DataValue("FileName")) && IsBase64(r.DataValue("ContentBase64String")):
                    entry.Data["FileName"] = r.DataValue("FileName");
                    entry.Data["Content"] = r.DataValue("ContentBase64String");
                    break;
                case "Delete":
                    entry.Data["FileName"] = string.Empty;
                    entry.Data["Content"] = string.Empty;
                    break;
            }
            Touch(entry);
            var data = new JsonObject { ["FileName"] = entry["FileName"] };
            if (r.Method == "POST") data["ServerID"] = entry["id"];
            return (200, new JsonObject { ["data"] = data });
        }

        (int, JsonNode) DeleteDiary(Req r)
        {
            var entry = AccountList(r, "Diary").FirstOrDefault(d => r.Rest.Length == 1 && d["id"] == r.Rest[0]);
            if (entry == null)
            {
                return Err(404, "Diary entry not found");
            }
            if (entry["_deleted"] != "true")
            {
                entry.Data["_deleted"] = true;
                entry.Data["Content"] = string.Empty;
                Touch(entry);
            }
            return (200, new JsonObject { ["data"] = new JsonObject { ["ServerID"] = entry["id"] } });
        }

        /// <summary>Grants or revokes a consent when its ActionsAllowed permit it, with the reason it requires.</summary>
        (int, JsonNode) PatchConsent(Req r)
        {
            var consent = AccountList(r, "Consents").FirstOrDefault(c => r.Rest.Length == 1 && c["ConsentLineID"] == r.Rest[0]);
            if (consent == null)
            {
                return Err(404, "Consent not found");
            }
            var status = r.DataValue("Status");
            var action = status == "Granted" ? "Granting" : status == "Revoked" ? "Revoking" : null;
            if (status != consent["Status"])
            {
                if (action == null || !consent["ActionsAllowed"].Contains(action, StringComparison.Ordinal))
                {
                    return Err(400, $"The consent cannot be changed to {status}");
                }
                if (consent["RequiredReasonForAction"].Contains(action, StringComparison.Ordinal) && string.IsNullOrWhiteSpace(r.DataValue(status == "Granted" ? "ReasonTextGranted" : "ReasonTextRevoked")))
                {
                    return Err(400, "A reason is required");
                }
            }
            consent.Data["Status"] = status;
            consent.Data["ReasonTextGranted"] = r.DataValue("ReasonTextGranted") ?? string.Empty;
            consent.Data["ReasonTextRevoked"] = r.DataValue("ReasonTextRevoked") ?? string.Empty;
            Touch(consent);
            return (200, new JsonObject { ["data"] = consent.Data.DeepClone() });
        }

        /// <summary>Keeps the answers of a dynamic page, one record per page: POST creates (or updates) it, PATCH updates it by id.</summary>
        (int, JsonNode) SavePageData(Req r)
        {
            var page = r.DataValue("MobilePage");
            var list = AccountList(r, "MobilePageData");
            if (!_store.MobilePages.Any(p => p["PageName"] == page))
            {
                return Err(400, "Unknown MobilePage");
            }
            var names = r.Json?["data"]?["AttributeNames"] as JsonArray;
            var values = r.Json?["data"]?["AttributeValues"] as JsonArray;
            if (names == null || values == null || names.Count != values.Count || values.Any(v => v == null))
            {
                return Err(400, "AttributeNames and AttributeValues must be arrays of the same length");
            }
            var record = r.Method == "PATCH" ? list.FirstOrDefault(p => r.Rest.Length == 1 && p["id"] == r.Rest[0] && p["MobilePage"] == page)
                : list.FirstOrDefault(p => p["MobilePage"] == page);
            if (r.Method == "PATCH" && record == null)
            {
                return Err(404, "Page data not found");
            }
            if (record == null)
            {
                record = new Row(new JsonObject { ["id"] = Store.NextId(list).ToString(CultureInfo.InvariantCulture), ["MobilePage"] = page }, DateTime.UtcNow);
                list.Add(record);
            }
            record.Data["AttributeNames"] = names.DeepClone();
            record.Data["AttributeValues"] = values.DeepClone();
            Touch(record);
            return (200, new JsonObject { ["data"] = new JsonObject { ["id"] = record["id"] } });
        }

        static JsonObject FileOut(Row f)
        {
            var copy = Without("Attachments")(f);
            if (f["_deleted"] != "true")
            {
                copy["links"] = Linkage(f.Data["Attachments"].AsArray().Select(a => ((string)a["AttachementID"], new JsonObject { ["name"] = (string)a["FileName"] })).ToArray());
            }
            return copy;
        }

        (int, JsonNode) Document(Req r)
        {
            var file = AccountList(r, "Files").FirstOrDefault(f => r.Rest.Length == 1 && f["id"] == r.Rest[0] && f["_deleted"] != "true");
            return file == null ? Err(404, "Document not found")
                : (200, new JsonObject { ["data"] = new JsonArray(new JsonObject { ["id"] = long.Parse(file["id"], CultureInfo.InvariantCulture), ["Attachments"] = file.Data["Attachments"].ToJsonString() }) });
        }

        (int, JsonNode) RegisterDevice(Req r)
        {
            var device = r.DataValue("DeviceID");
            if (string.IsNullOrWhiteSpace(device))
            {
                return Err(400, "DeviceID is missing");
            }
            r.Account.Devices.RemoveAll(d => (string)d["DeviceID"] == device);
            var record = (JsonObject)r.Json["data"].DeepClone();
            r.Account.Devices.Add(record);
            return (200, new JsonObject { ["data"] = record.DeepClone() });
        }

        /// <summary>The external registration service: X-ClientId and an HMAC-SHA256 X-Signature over
        /// client id, method, URL, and the base64 MD5 of the body, keyed by the client secret.</summary>
        (int, JsonNode) RegisterExternal(Req r)
        {
            var clientId = _store.Setting("NotificationClientIdKey");
            var body = Encoding.UTF8.GetBytes(r.RawBody ?? string.Empty);
            var raw = clientId + "POST" + _store.BaseUrl + r.Path + (r.Query.Count > 0 ? "?" + string.Join("&", r.Query.Select(q => q.Key + "=" + q.Value)) : string.Empty)
                + (body.Length > 0 ? Convert.ToBase64String(MD5.HashData(body)) : string.Empty);
            var expected = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(_store.Setting("NotificationClientSecretKey") ?? string.Empty), Encoding.UTF8.GetBytes(raw)));
            if (r.Headers["X-ClientId"].ToString() != clientId || r.Headers["X-Signature"].ToString() != expected)
            {
                return Err(401, "Invalid client signature");
            }
            if (r.Json is not JsonObject registration || string.IsNullOrWhiteSpace((string)registration["DeviceHandle"]))
            {
                return Err(400, "DeviceHandle is missing");
            }
            _store.ExternalDevices.RemoveAll(d => (string)d["DeviceHandle"] == (string)registration["DeviceHandle"]);
            _store.ExternalDevices.Add((JsonObject)registration.DeepClone());
            return (200, new JsonObject());
        }

        #endregion

        #region Video visits

        /// <summary>The video visit service an appointment's VideoServiceURL points at: the patient registers as present,
        /// the provider joins ProviderJoinsAfterSeconds later (state Active), the visit is Completed after its end time.
        /// The patient stays present while it polls; VisitorGoneAfterSeconds after its last call it must register again (Invited).</summary>
        (int, JsonNode) Video(Req r)
        {
            var parts = r.Path.Split('/');
            if (parts.Length == 6 && parts[1] == "api" && parts[3] == "visits")
            {
                var appointment = _store.Accounts.SelectMany(a => a.Lists["Appointments"]).FirstOrDefault(a => a["VideoTenantID"] == parts[2] && a["VideoVisitID"] == parts[4]);
                if (appointment == null)
                {
                    return Err(404, "Visit not found");
                }
                if (!_store.Visits.TryGetValue(parts[4], out var visit))
                {
                    _store.Visits[parts[4]] = visit = new JsonObject { ["State"] = "Invited" };
                }
                var state = VisitState(visit, appointment);
                visit["SeenAt"] = Store.Iso(DateTime.UtcNow);
                switch (parts[5])
                {
                    case "visitorpresentpoll":
                        return (200, new JsonObject { ["data"] = new JsonObject { ["visitState"] = state } });
                    case "registerPresent":
                        if (state == "Completed")
                        {
                            return Err(400, "Visit state must be Invited, Present or Active, but is Completed");
                        }
                        if (state == "Invited")
                        {
                            visit["State"] = "Present";
                            visit["PresentAt"] = Store.Iso(DateTime.UtcNow);
                            visit["Token"] = Store.NewSecret();
                        }
                        return (200, new JsonObject { ["data"] = new JsonObject { ["ucRoomId"] = "room-" + parts[4], ["ucVisitServiceToken"] = (string)visit["Token"], ["ucServiceUrl"] = _store.BaseUrl + "video/" } });
                }
            }
            else if (r.Path == "video/zentevik/rtc/manage/Session")
            {
                var header = r.Headers["Authorization"].ToString();
                var match = _store.Visits.FirstOrDefault(v => header == "Bearer " + (string)v.Value["Token"]);
                if (match.Value == null)
                {
                    return Err(401, "Authentication failed: Unknown Bearer token");
                }
                var appointment = _store.Accounts.SelectMany(a => a.Lists["Appointments"]).First(a => a["VideoVisitID"] == match.Key);
                if (VisitState(match.Value, appointment) != "Active")
                {
                    return Err(400, "The provider has not joined the visit yet");
                }
                return (200, new JsonObject { ["data"] = new JsonObject { ["resourceType"] = "WebRTCSession", ["context"] = new JsonArray(
                    new JsonObject { ["name"] = "room", ["value"] = new JsonObject { ["id"] = "room-" + match.Key } },
                    new JsonObject { ["name"] = "token", ["value"] = new JsonObject { ["access-token"] = Store.NewSecret() } }) } });
            }
            return Err(404, "Not found");
        }

        string VisitState(JsonObject visit, Row appointment)
        {
            if (ParseDate(appointment["EndDateTime"]) is DateTime end && end < DateTime.UtcNow)
            {
                visit["State"] = "Completed";
            }
            else if ((string)visit["State"] != "Invited" && ParseDate((string)visit["SeenAt"]).Value.AddSeconds(_store.ServerInt("VisitorGoneAfterSeconds")) <= DateTime.UtcNow)
            {
                visit["State"] = "Invited";
            }
            else if ((string)visit["State"] == "Present" && ParseDate((string)visit["PresentAt"]).Value.AddSeconds(_store.ServerInt("ProviderJoinsAfterSeconds")) <= DateTime.UtcNow)
            {
                visit["State"] = "Active";
            }
            return (string)visit["State"];
        }

        #endregion
    }
}
