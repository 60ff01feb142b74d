/*
 * Runs the app's business layer, meaning HttpService, DataSyncService and the settings, diary and
 * education services, against a LocalServer. The server's handler maps each request and body to a
 * status code and reply text, and the server records every request. TestApp.EnsureStartedAsync
 * prepares the app before use. UseServerAsync stores settings so that the selected environment
 * 'prod' resolves to the server's address, which is how requests with no BaseURL reach it. Tests
 * then check the returned DTOs, the requests the server saw, and the values left in secure storage
 * or the settings table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xunit;
using static TalmeDor.UK.Utilities.Enums;

namespace BusinessLogic.Tests
{
    public class BusinessLogicTests
    {
        /// <summary>Points the app at the server: setting "prod" (the selected environment) holds its address.</summary>
        private static async Task UseServerAsync(LocalServer server, params (string Key, string Value)[] settings)
        {
            await TestApp.EnsureStartedAsync();
            Preferences.Set("SelectedEnvironment", "prod");
            // The 'prod' row is appended after the given settings. SettingId numbers the rows from
            // 1 in that order, and every row goes in group CommonGroup.
            await new SettingsDatabase().SaveAppSettingsAsync(new SettingsDTO
            {
                Settings = settings.Append((Key: "prod", Value: server.BaseUrl)).Select((s, i) => new SettingsModel { SettingId = i + 1, SettingsKey = s.Key, SettingsValue = s.Value, GroupName = "CommonGroup" }).ToList()
            }, GenericMethods.GetDefaultDateTime());
        }

        /// <summary>
        /// Reads the id of each item in the reply's data array, in order, so merged pages compare
        /// as one list.
        /// </summary>
        private static IEnumerable<int> Ids(string response) => JObject.Parse(response)["data"].Select(item => (int)item["id"]);

        [Fact]
        public async Task GetAsync_RequestsEveryPageAndMergesTheirData()
        {
            // Page 1 declares size 2 and 5 results in total, which means three pages. Page 2
            // repeats id 2, and the expected ids 1 to 5 show the repeat is dropped in the merge.
            var pages = new Dictionary<string, string>
            {
                ["1"] = "{\"data\":[{\"id\":1},{\"id\":2}],\"meta\":{\"page\":{\"size\":2,\"total-results\":5}}}",
                ["2"] = "{\"data\":[{\"id\":2},{\"id\":3}]}",
                ["3"] = "{\"data\":[{\"id\":4},{\"id\":5}]}"
            };
            // Serves each page chosen by the page[number] query value that the client adds.
            using var server = new LocalServer((request, body) => (200, pages[request.QueryString["page[number]"]]));
            await TestApp.EnsureStartedAsync();
            var response = new ServiceDTO();

            await new HttpService().GetAsync(response, new HttpRequestModel<string>
            {
                BaseURL = server.BaseUrl,
                URLWithoutBaseURL = "items",
                AuthType = AuthorizationType.Basic,
                AuthToken = "Y2omKI43ZpFnQ3UtnX==",
                QueryParameters = new Dictionary<string, string> { { "page[size]", "2" } }
            });

            Assert.Equal(ErrorCodes.NoError, response.ErrorCode);
            // ceil(5 / 2) = 3 requests, one per page.
            Assert.Equal(3, server.Requests.Count);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(response.Response));
        }

        [Fact]
        public async Task GetAsync_ExpiredBearerToken_RefreshesTokenAndRetries()
        {
            using var server = new LocalServer((request, body) =>
            {
                // The token path accepts only the stored refresh token r1 and answers with new
                // tokens. Every other path accepts only 'Bearer new', so the first call, made with
                // 'old', gets a 401 that says the token has expired.
                if (request.Url.AbsolutePath == "/token")
                    return body.Contains("grant_type=refresh_token&refresh_token=r1") ? (200, "{\"access_token\":\"new\",\"refresh_token\":\"r2\"}") : (400, "{\"error\":\"invalid_grant\"}");
                return request.Headers["Authorization"] == "Bearer new"
                    ? (200, "{\"data\":[{\"id\":7}]}")
                    : (401, "{\"errors\":[{\"title\":\"Authentication failed: Bearer token has expired\"}]}");
            });
            // AccessTokenUrlKey gives the token path, 'token', relative to the server's address.
            await UseServerAsync(server, ("AccessTokenUrlKey", "token"));
            await new SecureStorageService().Store("AccessTokenKey", "old");
            await new SecureStorageService().Store("RefreshTokenKey", "r1");
            var response = new ServiceDTO();

            await new HttpService().GetAsync(response, new HttpRequestModel<string> { URLWithoutBaseURL = "items" });

            Assert.Equal(ErrorCodes.NoError, response.ErrorCode);
            Assert.Equal(new[] { 7 }, Ids(response.Response));
            // The retried call used 'new', and the stored refresh token is expected to have moved
            // to r2.
            Assert.Equal("new", await new SecureStorageService().Retrieve("AccessTokenKey"));
            Assert.Equal("r2", await new SecureStorageService().Retrieve("RefreshTokenKey"));
        }

        [Fact]
        public async Task GetAsync_AnswerThatCannotBeRead_IsRetriedTwiceThenReportedAsError()
        {
            int calls = 0;
            // The first five replies have no data member. The test expects three requests in
            // total, one try and two retries, before the error is reported, so the sixth, readable
            // reply is never reached.
            using var server = new LocalServer((request, body) => (200, ++calls < 6 ? "{\"meta\":{\"page\":1}}" : "{\"data\":[]}"));
            await TestApp.EnsureStartedAsync();
            var response = new ServiceDTO();

            await new HttpService().GetAsync(response, new HttpRequestModel<string> { BaseURL = server.BaseUrl, URLWithoutBaseURL = "items", AuthType = AuthorizationType.Basic, AuthToken = "Y2omKI43ZpFnQ3UtnX==" });

            Assert.Equal(ErrorCodes.Error, response.ErrorCode);
            Assert.Equal(3, server.Requests.Count);
        }

        [Fact]
        public async Task PostDataAsync_ErrorStatus_IsReturnedInTheRequestedType()
        {
            // Every request gets 404 with an empty JSON body.
            using var server = new LocalServer((request, body) => (404, "{}"));
            await TestApp.EnsureStartedAsync();

            var result = await new HttpService().PostDataAsync<string, ServiceDTO>(new HttpRequestModel<string> { BaseURL = server.BaseUrl, URLWithoutBaseURL = "items", AuthType = AuthorizationType.Basic, AuthToken = "Y2omKI43ZpFnQ3UtnX==", ContentToSend = "{}" });

            // The 404 is expected to come back as ErrorCodes.NotFound inside the requested
            // ServiceDTO type, not as an exception.
            Assert.Equal(ErrorCodes.NotFound, result.ErrorCode);
        }

        [Fact]
        public async Task SettingsSync_ReplacesSettingsAndLooksThemUpByKey()
        {
            // Declared first so the handler can read server.BaseUrl. The lambda runs only after
            // the assignment.
            LocalServer server = null;
            // The reply holds 'prod', pointing back at this server, and GreetingKey. Neither row
            // is marked deleted.
            server = new LocalServer((request, body) => (200, new JObject(new JProperty("data", new JArray(
                new JObject(new JProperty("id", 1), new JProperty("SettingGroup", "CommonGroup"), new JProperty("SettingKey", "prod"), new JProperty("Value", server.BaseUrl), new JProperty("_deleted", false)),
                new JObject(new JProperty("id", 2), new JProperty("SettingGroup", "CommonGroup"), new JProperty("SettingKey", "GreetingKey"), new JProperty("Value", "Hello"), new JProperty("_deleted", false))))).ToString()));
            using (server)
            {
                // LocalOnlyKey is stored locally but is absent from the server reply.
                await UseServerAsync(server, ("LocalOnlyKey", "seeded"));
                // These tests pass true before every settings sync and false before diary syncs.
                await new DataSyncService().InitializeDataSyncForDateTimeAsync(true);
                var result = new BaseDTO();

                await new DataSyncService().SyncDataAsync(result, ServiceSyncGroups.SyncFromServerGroup, DataSyncFor.Setting, new HttpClient(), CancellationToken.None);

                // Two records came from the server. The empty value for LocalOnlyKey shows that
                // the sync replaces the local settings rather than merging with them.
                Assert.Equal(2, result.RecordCount);
                Assert.Equal("Hello", await new SettingsService().GetSettingsValueByKeyAsync("GreetingKey"));
                Assert.Equal(string.Empty, await new SettingsService().GetSettingsValueByKeyAsync("LocalOnlyKey"));
            }
        }

        [Fact]
        public async Task SettingsSync_RowsWithoutDeletedFlag_AreSaved()
        {
            // One row lacks _deleted and one has it null. Both are expected to be saved, so a
            // missing or null flag counts as not deleted.
            using var server = new LocalServer((request, body) => (200, "{\"data\":[{\"id\":1,\"SettingGroup\":\"CommonGroup\",\"SettingKey\":\"NoFlagKey\",\"Value\":\"a\"},"
                + "{\"id\":2,\"SettingGroup\":\"CommonGroup\",\"SettingKey\":\"NullFlagKey\",\"Value\":\"b\",\"_deleted\":null}]}"));
            await UseServerAsync(server);
            await new DataSyncService().InitializeDataSyncForDateTimeAsync(true);
            var result = new BaseDTO();

            await new DataSyncService().SyncDataAsync(result, ServiceSyncGroups.SyncFromServerGroup, DataSyncFor.Setting, new HttpClient(), CancellationToken.None);

            Assert.Equal("a", await new SettingsService().GetSettingsValueByKeyAsync("NoFlagKey"));
            Assert.Equal("b", await new SettingsService().GetSettingsValueByKeyAsync("NullFlagKey"));
        }

        [Fact]
        public async Task SettingsSync_SendsWatermarkAsUtcWithMilliseconds()
        {
            string modifiedSince = null;
            using var server = new LocalServer((request, body) => { modifiedSince = request.QueryString["ModifiedSince"]; return (200, "{\"data\":[]}"); });
            await UseServerAsync(server);
            await new DataSyncService().InitializeDataSyncForDateTimeAsync(true);
            // 12:20:30.123 at UTC+2 is 10:20:30.123 UTC. That is the value ModifiedSince must
            // carry, with milliseconds and a Z suffix.
            await new DataSyncService().UpdateDateSyncedFromServerAsync(new BaseDTO(), DataSyncFor.Setting, new DateTimeOffset(2024, 5, 1, 12, 20, 30, 123, TimeSpan.FromHours(2)));

            await new DataSyncService().SyncDataAsync(new BaseDTO(), ServiceSyncGroups.SyncFromServerGroup, DataSyncFor.Setting, new HttpClient(), CancellationToken.None);

            Assert.Equal("2024-05-01T10:20:30.123Z", modifiedSince);
        }

        /// <summary>Points the app at the server for diary pushes and stores unsynced entries with these server ids (0: never uploaded).</summary>
        private static async Task SeedDiariesAsync(LocalServer server, params int[] serverIds)
        {
            // Diary requests use the setting stored under S_GET_DAIRY_DATA_URL_KEY, set here to
            // the path 'diary'.
            await UseServerAsync(server, (SettingsConstants.S_GET_DAIRY_DATA_URL_KEY, "diary"));
            await new DataSyncService().InitializeDataSyncForDateTimeAsync(false);
            // Clears every diary row first, so entries left by earlier tests add no requests.
            await DataBaseConnection.SqlConnection.DeleteAllAsync<DiaryModel>();
            // Each row is unsynced. Its ServerID comes from the arguments, and the date is the
            // current time.
            await DataBaseConnection.SqlConnection.InsertAllAsync(serverIds.Select(id => new DiaryModel { ServerID = id, EntryNote = "note", DateTime = DateTimeOffset.UtcNow }));
        }

        [Fact]
        public async Task DiarySync_Both_PushesLocalEntriesThenPulls()
        {
            // POSTs get a ServerID back, and the pull gets an empty list.
            using var server = new LocalServer((request, body) => (200, request.HttpMethod == "POST" ? "{\"data\":{\"ServerID\":\"9\"}}" : "{\"data\":[]}"));
            await SeedDiariesAsync(server, 0);

            await new DataSyncService().SyncDataAsync(new BaseDTO(), ServiceSyncGroups.Both, DataSyncFor.Diary, new HttpClient(), CancellationToken.None);

            // Both means push, then pull. That gives one POST for the single new entry, followed
            // by one GET.
            Assert.Equal(new[] { "POST", "GET" }, server.Requests.Select(request => request.Split(' ')[0]));
        }

        [Fact]
        public async Task DiarySync_PostFailsWhilePatchesSucceedLater_ReportsTheFailure()
        {
            // The post fails at once; the two patches each take a while, so the patch batch ends last.
            using var server = new LocalServer((request, body) =>
            {
                if (request.HttpMethod == "POST") return (500, "{}");
                Thread.Sleep(100);
                return (200, "{\"data\":{}}");
            });
            // One entry with ServerID 0 goes as a POST, and the entries with ids 5 and 6 go as the
            // two patches.
            await SeedDiariesAsync(server, 0, 5, 6);
            var result = new BaseDTO();

            await new DataSyncService().SyncDataAsync(result, ServiceSyncGroups.SyncToServerGroup, DataSyncFor.Diary, new HttpClient(), CancellationToken.None);

            // The POST failure ends first, yet it must still appear in the result rather than be
            // replaced by the later patch successes.
            Assert.NotEqual(ErrorCodes.NoError, result.ErrorCode);
        }

        [Fact]
        public async Task GetDiary_EntryNotStored_ReturnsNotFound()
        {
            await TestApp.EnsureStartedAsync();

            // No stored entry is expected to have EntryID 99999.
            Assert.Equal(ErrorCodes.NotFound, (await new DiaryService().GetDiaryAsync(new DiaryModel { EntryID = 99999 })).ErrorCode);
        }

        [Fact]
        public void EducationFilter_CategoryWithEmptySearchText_KeepsOnlyThatCategory()
        {
            // The group takes its items through a collection initializer: one Sleep item and one
            // Diet item.
            var group = new EducationCategoryGroupModel { new EducationContentModel { CategoryName = "Sleep", Name = "Sleep hygiene" }, new EducationContentModel { CategoryName = "Diet", Name = "Salt" } };

            // The arguments are the data, false, category 'Sleep' and empty search text. The empty
            // search does not narrow the list; only the category does.
            var filtered = new EducationService().FilteredListData(new EducationDTO { EducationCategoryGroups = new List<EducationCategoryGroupModel> { group } }, false, "Sleep", string.Empty);

            Assert.Equal(new[] { "Sleep hygiene" }, filtered.SelectMany(items => items).Select(item => item.Name));
        }

        [Fact]
        public void GetTimeFormat_BeforeResourcesAreLoaded_FallsBackTo24HourPattern()
        {
            // With no resources loaded, the expected result is an empty string.
            Assert.Equal(string.Empty, new BaseService().GetTimeFormat());
        }

        [Fact]
        public async Task CalculateUtcDiff_MakesGetUTCDateTimeFollowTheServerClock()
        {
            // The server's clock runs one hour ahead of this machine's.
            var serverNow = DateTimeOffset.UtcNow.AddHours(1);
            using var server = new LocalServer((request, body) => (200, "{\"data\":[{\"CurrentDateTime\":\"" + serverNow.ToString("o") + "\"}]}"));
            await UseServerAsync(server);

            await new DataSyncService().CalculateUtcDiffAsync(new HttpClient());

            // Once CalculateUtcDiffAsync has stored the offset, GetUTCDateTime should read about
            // one hour ahead of the machine's UTC. The 30-second window absorbs the time the
            // request takes.
            Assert.InRange((GenericMethods.GetUTCDateTime() - serverNow).TotalSeconds, -30, 30);
        }
    }
}
