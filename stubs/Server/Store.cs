// Backend replacement (stubs/Server): what the server stores. Master data comes from data.json beside
// the program; every account gets its own copy of the patient data there, and what clients send
// (tokens, profile edits, answers, messages, diary entries ...) is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace TalmeDor.UK.Server
{
    /// <summary>A stored record and the UTC time it last changed (for ModifiedSince).</summary>
    public sealed class Row
    {
        public JsonObject Data;
        public DateTime Modified;
        public Row(JsonObject data, DateTime modified) { Data = data; Modified = modified; }
        public string this[string key] => Data[key]?.ToString() ?? string.Empty;
    }

    /// <summary>A patient account: its password, profile and its own copy of the patient data.</summary>
    public sealed class Account
    {
        public JsonObject Def;
        public Row Profile;
        public Dictionary<string, List<Row>> Lists = new Dictionary<string, List<Row>>();
        public Dictionary<string, Dictionary<string, string>> Answers = new Dictionary<string, Dictionary<string, string>>();
        public List<JsonObject> Devices = new List<JsonObject>();
        public string ResetToken;
        public DateTime ResetExpires;
        public string UserName => (string)Def["UserName"];
        public string ChatId => Profile["UserChatParticipantID"];
        public string Password { get => (string)Def["Password"]; set => Def["Password"] = value; }
        public bool PasswordExpired { get => Def["PasswordExpired"]?.GetValue<bool>() == true; set => Def["PasswordExpired"] = value; }
    }

    /// <summary>An issued token: access, refresh, or the login id of a log-in waiting for its SMS code.</summary>
    public sealed class Token
    {
        public string Value, Kind, SmsCode;
        public Account Account;
        public DateTime Expires;
    }

    public sealed class Store
    {
        public readonly object Lock = new object();
        public readonly string BaseUrl;
        public readonly JsonObject Server;
        public readonly DateTime Loaded = DateTime.UtcNow;
        public readonly List<Row> Settings = new List<Row>(), Languages = new List<Row>(), Resources = new List<Row>(),
            Translations = new List<Row>(), Menus = new List<Row>(), MobilePages = new List<Row>(), Providers = new List<Row>(),
            Professionals = new List<Row>(), Education = new List<Row>();
        public readonly JsonObject PrivacyMessage;
        public readonly JsonArray Questionnaires;
        /// <summary>The HTML page of a care network's medical record (the viewer's address, CareNetworkViewerUrlKey).</summary>
        public readonly string CareNetworkRecordPage;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<string, Token> Tokens = new Dictionary<string, Token>();
        public readonly Dictionary<string, JsonObject> Visits = new Dictionary<string, JsonObject>();
        public readonly List<JsonObject> ExternalDevices = new List<JsonObject>();

        public Store(string dataFile, string baseUrl)
        {
            BaseUrl = baseUrl;
            var root = (JsonObject)Fill(JsonNode.Parse(File.ReadAllText(dataFile)));
            Server = root["server"].AsObject();
            long id = 1;
            foreach (var group in root["settings"].AsObject())
            {
                foreach (var setting in Entries(group.Value))
                {
                    Settings.Add(Master(new JsonObject { ["id"] = id++, ["SettingGroup"] = group.Key, ["SettingKey"] = setting.Key, ["Value"] = setting.Value?.ToString(), ["_deleted"] = false }));
                }
            }
            foreach (var culture in root["resources"].AsObject())
            {
                foreach (var group in culture.Value.AsObject())
                {
                    foreach (var resource in Entries(group.Value))
                    {
                        Resources.Add(Master(new JsonObject { ["id"] = id++, ["Culture"] = culture.Key, ["ResourceGroup"] = group.Key, ["ResourceKey"] = resource.Key, ["ResourceValue"] = resource.Value?.ToString(), ["_deleted"] = false }));
                    }
                }
            }
            foreach (var culture in root["textTranslations"].AsObject())
            {
                foreach (var text in culture.Value.AsObject())
                {
                    Translations.Add(Master(new JsonObject { ["id"] = id++, ["Culture"] = culture.Key, ["ContentTitle"] = text.Key, ["TranslatedContent"] = text.Value?.ToString() }));
                }
            }
            Load(root, "languages", Languages);
            Load(root, "mobilePages", MobilePages);
            Load(root, "providers", Providers, ("_deleted", false));
            Load(root, "professionals", Professionals, ("_deleted", false));
            Load(root, "education", Education);
            // NodeHide and IsMaster must be on every menu row; rows that leave them out are shown
            // and are no master page.
            Load(root, "menus", Menus, ("NodeHide", true), ("IsMaster", false), ("FontSize", ""), ("FontColor", ""), ("IsOnlyIcon", ""));
            PrivacyMessage = root["privacyMessage"].AsObject();
            Questionnaires = root["questionnaires"].AsArray();
            CareNetworkRecordPage = (string)root["careNetworkRecordPage"];
            foreach (var def in root["accounts"].AsArray())
            {
                var account = new Account { Def = def.AsObject() };
                var profile = (JsonObject)def["Profile"].DeepClone();
                profile["UserName"] = account.UserName;
                account.Profile = Master(profile);
                // An account may carry its own copy of a list (consentpatient: Consents) in place of the shared one.
                foreach (var list in root["patientData"].AsObject())
                {
                    account.Lists[list.Key] = (def[list.Key] ?? list.Value).AsArray()
                        .Select(item => Master((JsonObject)JsonNode.Parse(item.ToJsonString().Replace("{self}", account.ChatId)))).ToList();
                }
                Accounts.Add(account);
            }
        }

        Row Master(JsonObject data) => new Row(data, Loaded);

        /// <summary>The key/value pairs of a settings or resources group; a group given as a number n stands for n empty rows Spare1..Spare{n}.</summary>
        static IEnumerable<KeyValuePair<string, JsonNode>> Entries(JsonNode group) => group is JsonObject entries ? entries
            : Enumerable.Range(1, group.GetValue<int>()).Select(i => KeyValuePair.Create("Spare" + i, (JsonNode)JsonValue.Create(string.Empty)));

        void Load(JsonObject root, string name, List<Row> rows, params (string Key, JsonNode Value)[] defaults)
        {
            foreach (var item in root[name].AsArray())
            {
                var data = (JsonObject)item.DeepClone();
                foreach (var (key, value) in defaults.Where(d => !data.ContainsKey(d.Key)))
                {
                    data[key] = value?.DeepClone();
                }
                rows.Add(Master(data));
            }
        }

        /// <summary>Replaces {base} with the server address and {now}, {now+2d}, {now-3h}, {now+30m} with UTC times.</summary>
        JsonNode Fill(JsonNode node)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (var key in obj.Select(p => p.Key).ToList())
                    {
                        if (obj[key] is JsonValue) obj[key] = Fill(obj[key]); else Fill(obj[key]);
                    }
                    return obj;
                case JsonArray array:
                    for (int i = 0; i < array.Count; i++)
                    {
                        if (array[i] is JsonValue) array[i] = Fill(array[i]); else Fill(array[i]);
                    }
                    return array;
                case JsonValue value when value.TryGetValue(out string text):
                    text = Regex.Replace(text.Replace("{base}", BaseUrl), @"\{now(?:([+-]\d+)([dhm]))?\}", m =>
                    {
                        var at = Loaded;
                        if (m.Groups[1].Success)
                        {
                            int n = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                            at = m.Groups[2].Value == "d" ? at.AddDays(n) : m.Groups[2].Value == "h" ? at.AddHours(n) : at.AddMinutes(n);
                        }
                        return Iso(at);
                    });
                    return JsonValue.Create(text);
                default:
                    return node?.DeepClone();
            }
        }

        public static string Iso(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        public string Setting(string key) => Settings.FirstOrDefault(s => s["SettingKey"] == key)?["Value"];

        public int ServerInt(string key) => Server[key].GetValue<int>();

        public static string NewSecret(int bytes = 24) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).Replace('+', '-').Replace('/', '_').TrimEnd('=');

        /// <summary>Issues a token of the given kind for the account and keeps it until it expires.</summary>
        public Token Issue(Account account, string kind, TimeSpan life)
        {
            foreach (var old in Tokens.Values.Where(t => t.Expires < DateTime.UtcNow.AddDays(-1)).ToList()) Tokens.Remove(old.Value);
            var token = new Token { Value = NewSecret(), Kind = kind, Account = account, Expires = DateTime.UtcNow.Add(life) };
            Tokens[token.Value] = token;
            return token;
        }

        /// <summary>Next free numeric id of a list: one above the highest id in it.</summary>
        public static long NextId(IEnumerable<Row> rows, string key = "id") =>
            rows.Select(r => long.TryParse(r[key], out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
    }
}
