/*
 * Drives the local data-access classes against the database that TestDatabase.EnsureStartedAsync
 * prepares, which every test awaits first. Each test runs one class through saves and reads, then
 * checks what reads back: settings by key, sync times kept per kind, the upload claim, hidden-menu
 * filtering, repeated chat saves and user login rows. Apart from one hidden-menu entry that two
 * tests save identically, the tests write distinct keys, DataSyncFor kinds, message ids and user
 * names, so no test reads another's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xunit;
using static TalmeDor.UK.Utilities.Enums;

namespace DataAccess.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// Fixed UTC instant used as the sync time so assertions can compare exact values; for
        /// example, _time.AddMinutes(6) is 10:06 UTC.
        /// </summary>
        private static readonly DateTimeOffset _time = new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Builds a TestGroup settings row; passing isDeleted true is how a later sync marks the
        /// row as removed.
        /// </summary>
        private static SettingsModel Setting(long id, string key, string value, bool isDeleted = false) =>
            new SettingsModel { SettingId = id, GroupName = "TestGroup", SettingsKey = key, SettingsValue = value, IsDeleted = isDeleted };

        /// <summary>
        /// The second save repeats SettingIds 101 and 102 with the same keys. KeyA's value changes
        /// from 1 to 3, and KeyB, sent with IsDeleted true, then reads back as null instead of its
        /// old value 2.
        /// </summary>
        [Fact]
        public async Task Settings_AreReadBackByKey_AndALaterSyncUpdatesAndDeletes()
        {
            await TestDatabase.EnsureStartedAsync();
            var settingsDb = new SettingsDatabase();
            await settingsDb.SaveAppSettingsAsync(new SettingsDTO { Settings = new List<SettingsModel> { Setting(101, "KeyA", "1"), Setting(102, "KeyB", "2") } }, GenericMethods.GetDefaultDateTime());
            Assert.Equal("1", (await settingsDb.GetSettingAsync("KeyA")).SettingsValue);

            await settingsDb.SaveAppSettingsAsync(new SettingsDTO { Settings = new List<SettingsModel> { Setting(101, "KeyA", "3"), Setting(102, "KeyB", null, true) } }, _time);

            Assert.Equal("3", (await settingsDb.GetSettingAsync("KeyA")).SettingsValue);
            Assert.Null(await settingsDb.GetSettingAsync("KeyB"));
        }

        /// <summary>
        /// Languages is written at _time and again at +2 days, with LocalizationResource at +1 day
        /// in between. Each kind reads back its own latest time, so a write for one DataSyncFor
        /// leaves the other's time untouched.
        /// </summary>
        [Fact]
        public async Task SyncFromServerWatermark_IsKeptPerDataSyncFor()
        {
            await TestDatabase.EnsureStartedAsync();
            var syncDb = new DataSyncInfoDatabase();
            var result = new BaseDTO();

            await syncDb.UpdateDateSyncedFromServerAsync(result, DataSyncFor.Languages, _time);
            await syncDb.UpdateDateSyncedFromServerAsync(result, DataSyncFor.LocalizationResource, _time.AddDays(1));
            await syncDb.UpdateDateSyncedFromServerAsync(result, DataSyncFor.Languages, _time.AddDays(2));

            Assert.Equal(ErrorCodes.NoError, result.ErrorCode);
            Assert.Equal(_time.AddDays(2), (await syncDb.GetDataSyncFor(DataSyncFor.Languages)).SyncFromServerDateTime);
            Assert.Equal(_time.AddDays(1), (await syncDb.GetDataSyncFor(DataSyncFor.LocalizationResource)).SyncFromServerDateTime);
        }

        /// <summary>
        /// Each claim allows a 5-minute wait. The call at _time succeeds, the call at +3 minutes
        /// gets SyncInProgress because 3 &lt; 5, and the call at +6 minutes takes the claim over
        /// because 6 &gt; 5, moving SyncToStartedDateTime to +6 minutes. The one-argument overload
        /// only reads that time back.
        /// </summary>
        [Fact]
        public async Task SyncToServerClaim_BlocksWithinTheWaitTime_AndIsTakenOverAfterIt()
        {
            await TestDatabase.EnsureStartedAsync();
            var syncDb = new DataSyncInfoDatabase();

            var first = await syncDb.GetDataSyncFor(DataSyncFor.MenuItems, _time, 5);
            var blocked = await syncDb.GetDataSyncFor(DataSyncFor.MenuItems, _time.AddMinutes(3), 5);
            var takenOver = await syncDb.GetDataSyncFor(DataSyncFor.MenuItems, _time.AddMinutes(6), 5);

            Assert.Equal(ErrorCodes.NoError, first.ErrorCode);
            Assert.Equal(ErrorCodes.SyncInProgress, blocked.ErrorCode);
            Assert.Equal(ErrorCodes.NoError, takenOver.ErrorCode);
            Assert.Equal(_time.AddMinutes(6), (await syncDb.GetDataSyncFor(DataSyncFor.MenuItems)).SyncToStartedDateTime);
        }

        /// <summary>
        /// The read taken between the Failed and Done updates still shows _time, stored by the
        /// Pending update, with status Failed. So a failed upload records its status without moving
        /// SyncToServerDateTime, and only Done moves it to +2 hours.
        /// </summary>
        [Fact]
        public async Task SyncToServerWatermark_MovesOnlyWhenTheUploadIsDone()
        {
            await TestDatabase.EnsureStartedAsync();
            var syncDb = new DataSyncInfoDatabase();

            await syncDb.UpdateDateSyncedToServerAsync(new DataSyncModel { SyncFor = DataSyncFor.Patient, SyncToServerDateTime = _time, SyncToStatus = SyncStatus.Pending });
            await syncDb.UpdateDateSyncedToServerAsync(new DataSyncModel { SyncFor = DataSyncFor.Patient, SyncToServerDateTime = _time.AddHours(1), SyncToStatus = SyncStatus.Failed });
            var afterFailure = await syncDb.GetDataSyncFor(DataSyncFor.Patient);
            await syncDb.UpdateDateSyncedToServerAsync(new DataSyncModel { SyncFor = DataSyncFor.Patient, SyncToServerDateTime = _time.AddHours(2), SyncToStatus = SyncStatus.Done });

            Assert.Equal(_time, afterFailure.SyncToServerDateTime);
            Assert.Equal(SyncStatus.Failed, afterFailure.SyncToStatus);
            Assert.Equal(_time.AddHours(2), (await syncDb.GetDataSyncFor(DataSyncFor.Patient)).SyncToServerDateTime);
        }

        /// <summary>
        /// With ChatListPage hidden, two targets are removed: the bare target, and
        /// Menu&gt;12&gt;ChatListPage, whose last &gt;-separated part is that page.
        /// CheckForHiddenMenus edits menuData.MenuItems in place, since the assertion reads the
        /// same DTO.
        /// </summary>
        [Fact]
        public async Task HiddenMenus_RemoveTheMenuItemsWhoseTargetIsHidden()
        {
            await TestDatabase.EnsureStartedAsync();
            await new HiddenMenuDatabase().SaveHiddenMenuListAsync(new HiddenMenuUIDTO
            {
                HiddenMenuItems = new List<HiddenMenuModel> { new HiddenMenuModel { Key = "HideChat", Value = "ChatListPage", IsActive = true } }
            }, GenericMethods.GetDefaultDateTime());
            var menuData = new MenuDTO
            {
                MenuItems = new[] { "ChatListPage", "Menu>12>DashboardPage", "Menu>12>ChatListPage" }
                    .Select(target => new MenuModel { SettingKey = target, Target = target, IsActive = true }).ToList()
            };

            // A new instance still sees the list that another instance saved, so the hidden list
            // is not kept per instance.
            await new HiddenMenuDatabase().CheckForHiddenMenus(menuData);

            Assert.Equal(new[] { "Menu>12>DashboardPage" }, menuData.MenuItems.Select(item => item.Target));
        }

        /// <summary>
        /// DynamicPage&gt;HealthForm, which has a single &gt;, survives while
        /// Menu&gt;12&gt;ChatListPage is removed, so one pass handles both target shapes.
        /// </summary>
        [Fact]
        public async Task HiddenMenus_KeepATargetWithOneSeparator()
        {
            await TestDatabase.EnsureStartedAsync();
            await new HiddenMenuDatabase().SaveHiddenMenuListAsync(new HiddenMenuUIDTO
            {
                HiddenMenuItems = new List<HiddenMenuModel> { new HiddenMenuModel { Key = "HideChat", Value = "ChatListPage", IsActive = true } }
            }, GenericMethods.GetDefaultDateTime());
            var menuData = new MenuDTO
            {
                MenuItems = new[] { "DynamicPage>HealthForm", "Menu>12>ChatListPage" }
                    .Select(target => new MenuModel { SettingKey = target, Target = target, IsActive = true }).ToList()
            };

            await new HiddenMenuDatabase().CheckForHiddenMenus(menuData);

            Assert.Equal(new[] { "DynamicPage>HealthForm" }, menuData.MenuItems.Select(item => item.Target));
        }

        /// <summary>
        /// Saving the same MessageServerID twice must leave exactly one chat, and that chat must
        /// still have CreatedOn set. The models never set CreatedOn, so the data layer supplies it.
        /// </summary>
        [Fact]
        public async Task Chats_SyncedAgain_KeepTheirCreatedOn()
        {
            await TestDatabase.EnsureStartedAsync();
            var chatDb = new ChatConversationDatabase();
            // Returns a fresh model on each call, so each save gets its own object.
            ChatModel Chat() => new ChatModel { MessageServerID = "srv-created-1", SenderId = "created.sender", RecieverId = "me", MessageBody = "Hi", MessageDateTime = _time };
            await chatDb.SaveChatsAsync(new ChatDTO { Chats = new List<ChatModel> { Chat() } });
            await chatDb.SaveChatsAsync(new ChatDTO { Chats = new List<ChatModel> { Chat() } });

            var chats = new ChatDTO();
            await chatDb.GetChatsAsync("created.sender", chats, numberOfChatToDisplay: 10);

            Assert.NotNull(Assert.Single(chats.Chats).CreatedOn);
        }

        /// <summary>
        /// result starts at Error, so the NoError check proves that an update set it. A
        /// PasscodeSetDateTime update for an unknown name creates no row, while a LoginDateTime
        /// update creates the Patient row with LoginDateTime set.
        /// </summary>
        [Fact]
        public async Task LoginOfAnUnknownUser_CreatesThePatientRow_OtherTimesDoNot()
        {
            await TestDatabase.EnsureStartedAsync();
            var userDb = new UserDatabase();
            var result = new BaseDTO { ErrorCode = ErrorCodes.Error };

            await userDb.UpdateUserDataAsync("unknown.user", UpdateUserDataFor.PasscodeSetDateTime, result);
            Assert.Null(await userDb.GetUserDataAsync(userName: "unknown.user"));
            await userDb.UpdateUserDataAsync("unknown.user", UpdateUserDataFor.LoginDateTime, result);

            var user = await userDb.GetUserDataAsync(userName: "unknown.user", userType: UserType.Patient);
            Assert.Equal(ErrorCodes.NoError, result.ErrorCode);
            Assert.NotNull(user.LoginDateTime);
        }

        /// <summary>
        /// After first.user's login has left a Patient row under another name, second.user's login
        /// must still yield a Patient row that a lookup by the new name finds, with LoginDateTime
        /// set.
        /// </summary>
        [Fact]
        public async Task LoginOfANewUserName_WritesItsNameAndLoginTimeOnThePatientRow()
        {
            await TestDatabase.EnsureStartedAsync();
            var userDb = new UserDatabase();
            await userDb.UpdateUserDataAsync("first.user", UpdateUserDataFor.LoginDateTime, new BaseDTO());

            await userDb.UpdateUserDataAsync("second.user", UpdateUserDataFor.LoginDateTime, new BaseDTO());

            Assert.NotNull((await userDb.GetUserDataAsync(userName: "second.user", userType: UserType.Patient))?.LoginDateTime);
        }
    }
}
