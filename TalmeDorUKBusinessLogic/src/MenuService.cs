/*
 * Pulls menu configuration from a remote service into the local menu database, and later reads it
 * back to build menu lists, page headers and the master page layout. SyncMenuDataFromServiceAsync
 * fetches rows changed since a given time, maps each JSON row to a MenuModel and saves the batch.
 * The read methods load page resources alongside the menu rows, filter hidden menus, fill each
 * item's Title from its Key through ApplyResourcesAsync and, for groups, fold items into
 * MenuGroups. GetMasterPageData combines GetPageAndActionListAsync and page settings, then calls
 * GetPageHeaderByMenuKeyAsync for the startup footer item. Each public method reports its result
 * by filling the DTO passed in and turns exceptions into ErrorCode and ErrorDescription.
 */
namespace TalmeDor.UK.BusinessLogic
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Globalization;
    using Newtonsoft.Json.Linq;

    using TalmeDor.UK.DataAccess;
    using TalmeDor.UK.Utilities;
    using TalmeDor.UK.Models;
    using static TalmeDor.UK.Utilities.Enums;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class MenuService : BaseService
    {
        /// <summary>
        /// Prefixes the method name in LogErrors calls, so a failure in GetMasterPageData is logged
        /// as "MenuService.GetMasterPageData()".
        /// </summary>
        private const string _FILE_NAME = "MenuService";

        /// <summary>
        /// Syncs the menu data from service asynchronous.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <param name="lastSyncedDate">The last synchronize date time.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        internal async Task SyncMenuDataFromServiceAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate, CancellationToken cancellationToken)
        {
            try
            {
                // Receives the error code and raw response body from HttpService.GetAsync, which
                // fills it in place.
                var response = new ServiceDTO();

                var httpService = new HttpService();

                // Only this one request is made: page[size] asks for 500 rows and no further pages
                // are fetched here. ModifiedSince is converted to UTC and formatted with the
                // invariant culture, so the timestamp always uses ASCII digits and a trailing Z
                // with milliseconds, whatever the device locale.
                await httpService.GetAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = cancellationToken,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetMenuUrlKey"),
                    QueryParameters = new Dictionary<string, string>
                    {
                        { "MobileApp", Preferences.Get("AppName", null) },
                        { "ModifiedSince", lastSyncedDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) },
                        { "page[size]", "500" }
                    }
                }, 0);

                // The service error code is copied first, so an OK response with no usable rows
                // still reports NoError with RecordCount left unchanged.
                returnResult.ErrorCode = response.ErrorCode;

                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    // A null or empty result leaves returnResult with the NoError just copied and
                    // nothing saved.
                    var data = CheckServiceResponseDataAsync(response.Response);
                    if (data != null && data.HasValues)
                    {
                        // Rows with a blank SettingKey are dropped. Title stays empty here and is
                        // filled from Key by ApplyResourcesAsync at read time. Blank SequenceNr
                        // becomes 0, blank FontSize becomes the Small label size, blank Location
                        // becomes Content and blank IsOnlyIcon becomes false. Fields cast straight
                        // to bool or int, such as IsMaster, throw when missing or unparsable.
                        // Because ToList runs inside the try, one such row fails the whole sync
                        // with Error, and nothing is saved.
                        var menuData = new MenuDTO
                        {
                            MenuItems = data.Where(dataItem => !string.IsNullOrWhiteSpace((string)dataItem["SettingKey"]))
                            .Select(dataItem => new MenuModel
                            {
                                SequenceNumber = string.IsNullOrWhiteSpace((string)dataItem["SequenceNr"]) ? 0 : (int)dataItem["SequenceNr"],
                                Title = string.Empty,
                                Target = (string)dataItem["Target"],
                                SettingKey = (string)dataItem["SettingKey"],
                                IsActive = (bool)dataItem["NodeHide"],
                                IsMaster = (bool)dataItem["IsMaster"],
                                TitleFontSize = string.IsNullOrWhiteSpace((string)dataItem["FontSize"]) ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                    : Device.GetNamedSize(((string)dataItem["FontSize"]).ToEnum<NamedSize>(true), typeof(Label)),
                                TitleColor = (string)dataItem["FontColor"],
                                ItemLocation = string.IsNullOrWhiteSpace((string)dataItem["Location"]) ? MenuActionLocation.Content : ((string)dataItem["Location"]).ToEnum<MenuActionLocation>(true),
                                GroupKey = (string)dataItem["GroupKey"],
                                Icon = (string)dataItem["NodeIcon"],
                                Key = (string)dataItem["NodeCaption"],
                                ShowOnlyIcon = !string.IsNullOrWhiteSpace((string)dataItem["IsOnlyIcon"]) && (bool)dataItem["IsOnlyIcon"],
                            }).ToList()
                        };

                        // Saves only when at least one row survived the SettingKey filter. The
                        // stored sync time is the lastSyncedDate that was sent in the request.
                        if (menuData.MenuItems?.Count > 0)
                        {
                            await new MenuDatabase().SaveMenuListAsync(menuData, lastSyncedDate);

                            // Replaces the service error code copied earlier with the code on
                            // menuData after the save.
                            returnResult.ErrorCode = menuData.ErrorCode;
                            returnResult.RecordCount = menuData.MenuItems.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the request, mapping or save lands here. RecordCount is left
                // untouched.
                returnResult.ErrorCode = ErrorCodes.Error;
                LogErrors($"{_FILE_NAME}.SyncMenuDataFromServiceAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the filtered menu list asynchronous.
        /// </summary>
        /// <param name="menuPageData">The menu page data.</param>
        /// <returns>Task.</returns>
        public async Task GetMenuGroupsAsync(int recordCount, string groupKey, HierarchyLevel hierarchyLevel
            , MenuActionLocation location, MenuDTO menuPageData)
        {
            try
            {
                // Started without await so the resource load runs concurrently with the database
                // query. The user name, however, is awaited before GetMenuDataAsync is called. If
                // either task fails, Task.WhenAll rethrows into the catch below.
                var pageResources = GetPageResources(true, "MenuGroup", "LogOutGroup");

                await Task.WhenAll(pageResources
                    , new MenuDatabase().GetMenuDataAsync(menuPageData
                    , groupKey, await new SecureStorageService().Retrieve("UserNameKey"),
                        location, recordCount, hierarchyLevel)).ConfigureAwait(false);

                // When there are no rows, only the description is set. ErrorCode keeps whatever
                // value the DTO or GetMenuDataAsync left in it.
                if (menuPageData.MenuItems?.Count > 0)
                {
                    await new HiddenMenuService().CheckForMoreOptinHiddenMenus(menuPageData);

                    // A recordCount of -1 produces no list title. Otherwise the first item's Key
                    // is resolved through the resources, which are loaded by this point because
                    // the WhenAll above completed.
                    menuPageData.ListTitle = recordCount != -1 ? GetResourceValueByKey(menuPageData.MenuItems[0].Key) : string.Empty;

                    menuPageData.MenuItems = await ApplyResourcesAsync(menuPageData.MenuItems);
                    // Must follow ApplyResourcesAsync, because group headings use the resolved
                    // Titles. It also nulls MenuItems, so callers read the result from MenuGroups.
                    ApplyGroupingAsync(menuPageData);

                    menuPageData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    menuPageData.ErrorDescription = GetErrorDescription("NoDataFound");
                }
            }
            catch (Exception ex)
            {
                // Failures while loading or shaping data are reported as NotFound with a
                // description looked up from that code's name.
                menuPageData.ErrorCode = ErrorCodes.NotFound;
                menuPageData.ErrorDescription = GetErrorDescription(menuPageData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetMenuGroupsAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the page and action list asynchronous.
        /// </summary>
        /// <param name="groupKey">The group key.</param>
        /// <param name="menuData">The menu data.</param>
        /// <returns>Task.</returns>
        public async Task GetPageAndActionListAsync(string groupKey, MenuDTO menuData)
        {
            try
            {
                // Follows the same pattern as GetMenuGroupsAsync without the LogOutGroup
                // resources. It uses CheckForHiddenMenus instead of the more-options variant and
                // leaves MenuItems as a flat list with no grouping.
                var pageResources = GetPageResources(true, "MenuGroup");

                await Task.WhenAll(pageResources
                    , new MenuDatabase().GetMenuDataAsync(menuData, groupKey
                        , await new SecureStorageService().Retrieve("UserNameKey")));

                if (menuData.MenuItems?.Count > 0)
                {
                    await new HiddenMenuService().CheckForHiddenMenus(menuData);

                    menuData.MenuItems = await ApplyResourcesAsync(menuData.MenuItems);

                    menuData.ErrorCode = ErrorCodes.NoError;
                }
                else
                {
                    menuData.ErrorDescription = GetErrorDescription("NoDataFound");
                }
            }
            catch (Exception ex)
            {
                menuData.ErrorCode = ErrorCodes.NotFound;
                menuData.ErrorDescription = GetErrorDescription(menuData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetPageAndActionListAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the page header by menu key asynchronous.
        /// </summary>
        /// <param name="menuUIData">The menu UI data.</param>
        /// <param name="menuKey">The menu key.</param>
        /// <returns>Task.</returns>
        public async Task GetPageHeaderByMenuKeyAsync(MenuUIDTO menuUIData, string menuKey, bool isResourceLoaded = false)
        {
            try
            {
                var menuList = new MenuDTO();
                // Passing true skips the resource load when the caller already loaded the
                // MenuGroup resources. Both branches query only TopRight items under menuKey as
                // the group key.
                if (isResourceLoaded)
                {
                    await new MenuDatabase().GetMenuDataAsync(menuList, menuKey, await new SecureStorageService().Retrieve("UserNameKey"), MenuActionLocation.TopRight);
                }
                else
                {
                    var pageResources = GetPageResources(true, "MenuGroup");

                    await Task.WhenAll(pageResources
                    , new MenuDatabase().GetMenuDataAsync(menuList, menuKey, await new SecureStorageService().Retrieve("UserNameKey"), MenuActionLocation.TopRight));
                }

                if (menuList.MenuItems?.Count > 0)
                {
                    await new HiddenMenuService().CheckForHiddenMenus(menuList);

                    menuList.MenuItems = await ApplyResourcesAsync(menuList.MenuItems);

                    // Looks for the item whose SettingKey equals the menuKey that was also used as
                    // the group key. No match leaves ContentData null.
                    menuUIData.ContentData = menuList.MenuItems.FirstOrDefault(m => m.SettingKey == menuKey);

                    // Success needs a matching item with a non-blank Target. Otherwise ErrorCode
                    // and ErrorDescription stay as they were. The left and right headers are the
                    // items grouped under the content item's Key with SequenceNumber 1 and 2.
                    // Either one stays null when absent.
                    if (!(menuUIData.ContentData is null) && !string.IsNullOrWhiteSpace(menuUIData.ContentData?.Target))
                    {
                        menuUIData.LeftHeaderData = menuList.MenuItems.FirstOrDefault(x => x.GroupKey == menuUIData.ContentData.Key && x.SequenceNumber == 1);

                        menuUIData.RightHeaderData = menuList.MenuItems?.FirstOrDefault(x => x.GroupKey == menuUIData.ContentData.Key && x.SequenceNumber == 2);

                        menuUIData.ErrorCode = ErrorCodes.NoError;
                    }
                }
                else
                {
                    // Unlike the other methods, the text here comes from the page resources rather
                    // than from GetErrorDescription.
                    menuUIData.ErrorDescription = GetResourceValueByKey("NoDataFound");
                }
            }
            catch (Exception ex)
            {
                menuUIData.ErrorCode = ErrorCodes.NotFound;
                menuUIData.ErrorDescription = GetResourceValueByKey(menuUIData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetPageHeaderByMenuKeyAsync()", ex);
            }
        }

        /// <summary>
        /// Gets the master page data.
        /// </summary>
        /// <param name="masterPageData">The master page data.</param>
        /// <returns>MasterPageData.</returns>
        public async Task GetMasterPageData(MasterPageUIDTO masterPageData)
        {
            try
            {
                var menuData = new MenuDTO();

                // GetPageAndActionListAsync catches its own exceptions into menuData, so its
                // failures show up as menuData.ErrorCode rather than reaching the catch below.
                // GetPageSettings fills _pageSettings, which the condition below checks.
                await Task.WhenAll(
                            GetPageAndActionListAsync("MasterMenuGroup", menuData),
                            GetPageSettings("MasterPageGroupKey")
                        ).ConfigureAwait(false);

                // Copied first, so a failed menu load is still reported when the branch below is
                // skipped.
                masterPageData.ErrorCode = menuData.ErrorCode;
                masterPageData.ErrorDescription = menuData.ErrorDescription;

                if (menuData.ErrorCode == ErrorCodes.NoError && menuData.MenuItems?.Count > 0 && _pageSettings?.Settings?.Count > 0)
                {
                    // Uses the invariant culture, so "12.5" reads as 12.5 even on locales with a
                    // decimal comma. The header height uses the Android key on Android and the iOS
                    // key on every other platform.
                    masterPageData.FooterHeightPercentage = Convert.ToDouble(GetSettingValueByKey("FooterHeightPercentageKey"), CultureInfo.InvariantCulture);
                    masterPageData.HeaderHeightPercentage = Convert.ToDouble(GetSettingValueByKey(Device.RuntimePlatform == Xamarin.Forms.Device.Android ? "HeaderHeightAndroidPercentageKey"
                        : "HeaderHeightiOSPercentageKey"), CultureInfo.InvariantCulture);
                    masterPageData.FooterBackgroundColor = Color.FromHex(GetSettingValueByKey("FooterBackgroundColorKey"));
                    masterPageData.StartupPageIndex = Convert.ToInt16(GetSettingValueByKey("StartUpIndexKey"));
                    masterPageData.IconSize = Convert.ToInt16(GetSettingValueByKey("IconSizeKey"));
                    // The setting holds several values separated by '|'.
                    masterPageData.HeaderDivisionPercentage = new GenericMethods().StringToDoubleList(GetSettingValueByKey("HeaderDivisionPercentageKey"), '|');
                    // Stays null when no item has the Header location.
                    masterPageData.DefaultHeaderData = menuData.MenuItems.FirstOrDefault(x => x.ItemLocation == MenuActionLocation.Header);

                    // With no more option, every footer item is kept. With one, only footer items
                    // whose SequenceNumber is at or below its own are kept, because x < n + 1 on
                    // ints means x <= n. For example, with the more option at sequence 4 and
                    // footer items 1 to 6 in order, FooterData holds items 1 to 4 and
                    // MoreOptionIndex is 3.
                    var moreMenuOption = menuData.MenuItems.FirstOrDefault(x => x.Key == "ShowMoreMenuGroup" && x.ItemLocation == MenuActionLocation.Footer);

                    if (moreMenuOption is null)
                    {
                        masterPageData.FooterData = menuData.MenuItems.Where(x => x.ItemLocation == MenuActionLocation.Footer)?.ToList();
                        masterPageData.MoreOptionIndex = 0;
                    }
                    else
                    {
                        masterPageData.FooterData = menuData.MenuItems.Where(x => x.ItemLocation == MenuActionLocation.Footer && x.SequenceNumber < (moreMenuOption.SequenceNumber + 1))?.ToList();
                        // The more option is itself in FooterData, since its sequence passes the
                        // filter. Its index depends on the order GetMenuDataAsync returned the
                        // items in.
                        masterPageData.MoreOptionIndex = masterPageData.FooterData.IndexOf(moreMenuOption);
                    }

                    masterPageData.ErrorCode = ErrorCodes.NoError;

                    // The header lookup runs only when at least one footer item exists. With none,
                    // the NoError set above stands.
                    if (masterPageData.FooterData?.Count > 0)
                    {
                        masterPageData.HeaderMenuData = new MenuUIDTO();

                        // StartupPageIndex comes straight from a setting and indexes FooterData
                        // with no range check, so a value at or beyond the footer count throws and
                        // the catch below reports NotFound. Resources were already loaded
                        // by GetPageAndActionListAsync, so true skips loading them again.
                        await GetPageHeaderByMenuKeyAsync(masterPageData.HeaderMenuData, masterPageData.FooterData[masterPageData.StartupPageIndex].SettingKey, true);
                        // The header lookup's result replaces the NoError set above, so the
                        // master page reports success only if the startup page header was also
                        // found.
                        masterPageData.ErrorCode = masterPageData.HeaderMenuData.ErrorCode;
                        masterPageData.ErrorDescription = masterPageData.HeaderMenuData.ErrorDescription;
                    }

                    // Counts all menu items returned, not only the footer items.
                    masterPageData.RecordCount = menuData.MenuItems.Count;
                }
                else
                {
                    // Only the description is set. ErrorCode keeps the value copied from menuData.
                    masterPageData.ErrorDescription = GetErrorDescription("NoDataFound");
                }

                Console.WriteLine($"SRCConsole GetMasterPageData   Master Page Data Object================>>>>>{masterPageData}");
                menuData = null;
            }
            catch (Exception ex)
            {
                masterPageData.ErrorCode = ErrorCodes.NotFound;
                masterPageData.ErrorDescription = GetErrorDescription(masterPageData.ErrorCode.ToString());
                LogErrors($"{_FILE_NAME}.GetMasterPageData()", ex);
            }
        }

        /// <summary>
        /// Applies the grouping asynchronous.
        /// </summary>
        /// <param name="menuList">The menu list.</param>
        private void ApplyGroupingAsync(MenuDTO menuList)
        {
            // The ResourceDictionary indexer throws if this key is missing, and the caller's catch
            // reports that as NotFound.
            var lightBackgroundColor = Application.Current.Resources["LightBackgroundHighlightColor"].ToString();

            menuList.MenuGroups = new List<MenuGroupModel>();

            // The catch-all group for items without children, titled with a single space and given
            // font size 0.
            var menuGroup = new MenuGroupModel(" ", 0.0, lightBackgroundColor, (System.Drawing.Color)Color.FromHex(lightBackgroundColor));

            // Each item with children becomes its own group, headed by its upper-cased Title, font
            // size and color. Childless items collect into the catch-all group, which is appended
            // last. For example, A (with children), B, C (with children), D produce the groups A,
            // C, then [B, D].
            foreach (var item in menuList.MenuItems)
            {
                if (item.MenuItems?.Count > 0)
                {
                    var subMenu = new MenuGroupModel(item.Title?.ToUpper(), item.TitleFontSize, item.TitleColor, (System.Drawing.Color)Color.FromHex(lightBackgroundColor));
                    subMenu.AddRange(item.MenuItems);

                    menuList.MenuGroups.Add(subMenu);
                }
                else
                {
                    menuGroup.Add(item);
                }
            }

            if (menuGroup.Count > 0)
            {
                menuList.MenuGroups.Add(menuGroup);
            }

            // Clears the flat list so the grouped form is the only one left on the DTO.
            menuList.MenuItems = null;
        }

        /// <summary>
        /// Applies the resources asynchronous.
        /// </summary>
        /// <param name="menuList">The menu list.</param>
        /// <returns>The menu list.</returns>
        private async Task<List<MenuModel>> ApplyResourcesAsync(List<MenuModel> menuList)
        {
            // Mutates each item in place and returns the same list instance. That is why the
            // recursive call below can ignore its return value.
            foreach (var menu in menuList)
            {
                menu.Title = GetResourceValueByKey(menu.Key);

                if (menu.PhotoOfUser?.Length > 0)
                {
                    // The lambda builds a new MemoryStream over PhotoOfUser each time the image
                    // source is opened, so the bytes can be read more than once.
                    menu.Base64Icon = ImageSource.FromStream(() => new MemoryStream(menu.PhotoOfUser));
                }

                if (!string.IsNullOrWhiteSpace(menu.ProfileName))
                {
                    menu.NameInitials = GetInitialsAsync(menu.ProfileName);
                }

                if (menu.MenuItems?.Count > 0)
                {
                    // Recurses through nested MenuItems, so children at any depth also get their
                    // Title, image and initials.
                    await ApplyResourcesAsync(menu.MenuItems);
                }
            }

            return menuList;
        }
    }
}
