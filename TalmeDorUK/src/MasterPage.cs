/*
 * Hosts the app's shell page: a three-row grid for header, body and footer, sized from a stored
 * screen height, with the current content page laid over the space between header and footer.
 * RefreshMasterPageAsync clears the grids and loads menu data into one shared DTO. It then builds
 * the footer menus and navigates to the remembered page, the startup page or a notification
 * target. If loading fails, it retries through a data sync and finally shows a static error page.
 * Internal child 0 is always the page that hosts the main grid, plain or with a gradient; PushPage
 * and the pop methods only replace internal child 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace TalmeDor.UK
{
    #region Page

    /// <summary>
    /// A single shared instance is reached through Instance, because the constructor is private.
    /// </summary>
    public class MasterPage : BaseContentPage
    {
        #region Variables

        /// <summary>
        /// Filled in place by MenuService.GetMasterPageData and read by every header and footer
        /// builder, so its percentages, footer items and MoreOptionIndex decide the whole layout.
        /// </summary>
        private readonly MasterPageUIDTO _masterPageData = new MasterPageUIDTO();
        /// <summary>
        /// Set by AddPageGradient and cleared by RemovePageGradient; PushPage reads it to restore
        /// the plain host before it swaps pages.
        /// </summary>
        private bool _isHeaderWithGradient;
        private bool _isBackgroundChanged;

        /// <summary>
        /// Last size passed to LayoutChildren; it stays zero until the first layout pass, and
        /// RefreshPageLayout uses it.
        /// </summary>
        private double _width, _height;

        public event EventHandler<EventArgs> OnActionButtonClicked;
        /// <summary>
        /// SetHeaderMenus adds children in the order left, right, content, so index 0 is the left
        /// view, 1 the right and 2 the title view; the header properties and SetPageTitle depend on
        /// this order.
        /// </summary>
        public Grid _headerGrid;
        private Grid _footerGrid;
        private Grid _mainBodyGrid;
        /// <summary>
        /// Wrapper returned by SetGradientBackground for the header; it sits in row 0 of the main
        /// grid and is removed before each rebuild so it is never added twice.
        /// </summary>
        private CYVIVANGradientBackgroundView _gradientHeader;
        /// <summary>
        /// The page held as internal child 1; RefreshPageLayout positions it and PopContentPage
        /// sets it to null.
        /// </summary>
        public Page CurrentPage;
        private BoxView _footerSeprator;

        /// <summary>
        /// The cast exposes InternalChildren, which the shell edits directly to place its host page
        /// and the current page.
        /// </summary>
        private IPageController PageController => this;

        #endregion

        #region Constructor

        /// <summary>
        /// Initial sizes are placeholders until RefreshMasterPageAsync applies the server
        /// percentages. With ScreenHeight 800, the header and footer rows are 80 each. If the
        /// preference is missing, the default 0 gives zero-height rows.
        /// </summary>
        private MasterPage() : base(true, null)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            _mainBodyGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                Padding = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(Preferences.Get("ScreenHeight", 0.0) * 0.10, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(Preferences.Get("ScreenHeight", 0.0) * 0.10, GridUnitType.Absolute) }
                }
            };

            _headerGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                HeightRequest = Preferences.Get("ScreenHeight", 0.0) * 0.10,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(100 + Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100 + Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), GridUnitType.Absolute)}
                }
            };

            _footerGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["masterPageGridStyle"],
                HeightRequest = Preferences.Get("ScreenHeight", 0.0) * 0.10,
                Padding = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            _footerSeprator = new BoxView { Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"] };

            // This becomes internal child 0; AddPageGradient and RemovePageGradient replace index
            // 0, and content pages always go in at index 1.
            PageController.InternalChildren.Add(new ContentPage { Content = _mainBodyGrid });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the page on first access and caches it in App.MasterPageInstance, so later calls
        /// return the same object.
        /// </summary>
        public static MasterPage Instance => App.MasterPageInstance ?? (App.MasterPageInstance = new MasterPage());
        /// <summary>
        /// On refresh the top entry is re-shown with Peek, so it is kept; when the stack is empty,
        /// the startup footer page is pushed first.
        /// </summary>
        public Stack<NavigationModel> NavigationStack { get; set; } = new Stack<NavigationModel>();
        public ObservationType CurrentObservationType { get; set; }
        public bool IsMasterPage { get; set; } = true;
        /// <summary>
        /// Write-only; hiding changes only the height request, which moves the current page up.
        /// With ScreenHeight 800 and HeaderHeightPercentage 0.1, the height is 80.
        /// </summary>
        public bool ShowHeader
        {
            set
            {
                _headerGrid.HeightRequest = value ? Preferences.Get("ScreenHeight", 0.0) * _masterPageData.HeaderHeightPercentage : 0;
                RefreshPageLayout();
            }
        }
        /// <summary>
        /// Unlike ShowHeader, this also toggles the visibility of the footer and its separator.
        /// </summary>
        public bool ShowFooter
        {
            set
            {
                _footerGrid.HeightRequest = value ? Preferences.Get("ScreenHeight", 0.0) * _masterPageData.FooterHeightPercentage : 0;
                _footerGrid.IsVisible = value;
                _footerSeprator.IsVisible = value;
                RefreshPageLayout();
            }
        }
        /// <summary>
        /// Index 0 is the left header view; the setter does nothing while the header has no
        /// children.
        /// </summary>
        public bool ShowLeftHeader
        {
            get
            {
                return _headerGrid?.Children[0]?.IsVisible ?? false;
            }
            set
            {
                if (_headerGrid?.Children?.Count > 0)
                {
                    _headerGrid.Children[0].IsVisible = value;
                }
            }
        }
        /// <summary>
        /// Index 1 is the right header view, even though it sits in grid column 2.
        /// </summary>
        public bool ShowRightHeader
        {
            get
            {
                return _headerGrid?.Children[1]?.IsVisible ?? false;
            }
            set
            {
                if (_headerGrid?.Children?.Count > 1)
                {
                    _headerGrid.Children[1].IsVisible = value;
                }
            }
        }
        public bool IsNavigating { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads menu data and rebuilds the shell. When the load fails, it syncs and calls itself
        /// with retryCount plus one while retryCount is 3 or less. Calls with 0 to 3 each retry, so
        /// there are five loads in all before the call with 4 shows the restart page. No-network
        /// and connect-failure results end the retries at once.
        /// </summary>
        public async Task RefreshMasterPageAsync(int retryCount = 0)
        {
            _headerGrid.Children?.Clear();
            _footerGrid.Children?.Clear();
            _mainBodyGrid.Children?.Clear();

            base.OnAppearing();
            App.ShowBusyIndicator = true;

            await new MenuService().GetMasterPageData(_masterPageData);

            // Success needs both no error code and at least one record; an error-free load with
            // zero records still goes down the retry path.
            if (_masterPageData.ErrorCode == ErrorCodes.NoError && _masterPageData.RecordCount > 0)
            {
                // MoreOptionIndex is the column span for the header and footer. When it is not
                // set, it falls back to the footer item count, so five footer items give a span of
                // 5.
                _masterPageData.MoreOptionIndex = _masterPageData.MoreOptionIndex > 0 ? _masterPageData.MoreOptionIndex : _masterPageData.FooterData?.Count ?? 0;
                // Replaces the constructor's fixed 10% rows with the percentages from the loaded
                // data.
                _mainBodyGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(Preferences.Get("ScreenHeight", 0.0) * _masterPageData.HeaderHeightPercentage, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                new RowDefinition { Height = new GridLength(Preferences.Get("ScreenHeight", 0.0) * _masterPageData.FooterHeightPercentage, GridUnitType.Absolute) }
            };
                // The side columns narrow from 100 to 80 plus padding once real data is present.
                _headerGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(80 + Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), GridUnitType.Absolute) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(80 + Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), GridUnitType.Absolute)}
            };

                // The footer is built before any navigation so that ResetFooterIconStyle, called
                // from PushPage, can find the footer menu views.
                SetFooterMenus();

                if (_masterPageData.FooterData?.Count > 0)
                {
                    // With no pending notification target, the last page shown is restored, or the
                    // startup page if there is none.
                    if (string.IsNullOrWhiteSpace(App.NotificationTarget))
                    {
                        if (NavigationStack.Count > 0)
                        {
                            var lastPage = NavigationStack.Peek();
                            
                            await PushPageAsync(lastPage.MenuKey, lastPage.PageParams);
                        }
                        else
                        {
                            // StartupPageIndex indexes FooterData; storing its key in
                            // LastPageBeforeSleep makes ResetFooterIconStyle highlight that footer
                            // item.
                            App.LastPageBeforeSleep = _masterPageData.FooterData[_masterPageData.StartupPageIndex].SettingKey;
                            NavigationStack.Push(new NavigationModel { MenuKey = _masterPageData.FooterData[_masterPageData.StartupPageIndex].SettingKey });
                            await PushPageAsync(_masterPageData.HeaderMenuData);
                        }
                    }
                    else
                    {
                        // A notification opens its target on an empty stack, dropping the earlier
                        // history.
                        NavigationStack.Clear();
                        await PushPageByMenuKeyAsync(App.NotificationTarget, App.NotificationIdentifier, true);
                    }
                }
            }
            else
            {
                // The sync runs before each retry so the next load has fresh local data.
                if (retryCount <= 3)
                {
                    var result = await SyncDataAsync(DataSyncFor.DataUpload, Pages.MasterPage, default, true);

                    // When the shared token source is cancelled, the method ends here without
                    // changing MainPage or retrying.
                    if (!BaseContentPage._cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        if (result.ErrorCode == ErrorCodes.NoInternetConnection)
                        {
                            App.ShowBusyIndicator = false;
                            // Replacing MainPage takes the app out of the shell and shows the
                            // no-network screen.
                            Application.Current.MainPage = new AppStaticPage("NoNetworkGroup", "No_Internet_Icon.svg");
                        }
                        else if (result.ErrorCode == ErrorCodes.ConnectFailure)
                        {
                            App.ShowBusyIndicator = false;
                            Application.Current.MainPage = new AppStaticPage(ErrorCodes.ConnectFailure.ToString(), "Restart_Icon.svg");
                        }
                        else
                        {
                            retryCount++;

                            await RefreshMasterPageAsync(retryCount);
                        }
                    }
                }
                else
                {
                    App.ShowBusyIndicator = false;
                    Application.Current.MainPage = new AppStaticPage("RestartAppGroup", "Restart_Icon.svg");
                }
            }
        }

        /// <summary>
        /// Puts the header grid straight into row 0 and wraps the whole main grid in a centred
        /// gradient as the new internal child 0. The header's own gradient wrapper is removed
        /// first. Any exception is swallowed, so a failure leaves the page partly changed.
        /// </summary>
        public void AddPageGradient()
        {
            try
            {
                _isHeaderWithGradient = true;

                _mainBodyGrid.Children.Remove(_gradientHeader);

                _headerGrid.BackgroundColor = Color.Transparent;
                _mainBodyGrid.Children.Add(_headerGrid, 0, 0);

                Grid.SetColumnSpan(_headerGrid, _masterPageData.MoreOptionIndex);

                // Only index 0 is replaced, so the content page at index 1 keeps its place.
                PageController.InternalChildren.RemoveAt(0);
                PageController.InternalChildren.Insert(0, new ContentPage
                {
                    Content = SetGradientBackground(_mainBodyGrid, GradientPosition.center, false)
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the header grid out and restores the plain host page; the header reappears only
        /// when SetHeaderMenus adds its gradient wrapper again.
        /// </summary>
        public void RemovePageGradient()
        {
            _isHeaderWithGradient = false;

            _mainBodyGrid.Children.Remove(_headerGrid);
            PageController.InternalChildren.RemoveAt(0);
            PageController.InternalChildren.Insert(0, new ContentPage
            {
                Content = _mainBodyGrid
            });
        }

        /// <summary>
        /// Rebuilds the header from headerData and overwrites its icon with a blank one. An empty
        /// default title color becomes "#FFF" and a missing font size becomes 10. When
        /// HeaderHeightPercentage is 0, the header is only cleared.
        /// </summary>
        public async Task SetHeaderMenus(MenuUIDTO headerData)
        {
            _headerGrid.Children?.Clear();

            if (_gradientHeader != null)
            {
                _mainBodyGrid.Children?.Remove(_gradientHeader);
            }

            if (_masterPageData.HeaderHeightPercentage > 0)
            {
                _headerGrid.Padding = 0;
                headerData.ContentData.Icon = "TalmeDor.UK.Images.Blank.svg";
                headerData.ContentData.TitleColor = string.IsNullOrWhiteSpace(_masterPageData.DefaultHeaderData?.TitleColor) ? "#FFF" : _masterPageData.DefaultHeaderData.TitleColor;
                headerData.ContentData.TitleFontSize = _masterPageData.DefaultHeaderData?.TitleFontSize ?? 10;

                _headerGrid.HeightRequest = Preferences.Get("ScreenHeight", 0.0) * _masterPageData.HeaderHeightPercentage;

                _headerGrid.Children.Add(new MenuView(headerData.LeftHeaderData, _masterPageData.HeaderBackgroundColor, Color.FromHex(headerData.ContentData.TitleColor)), 0, 0);
                _headerGrid.Children.Add(new MenuView(headerData.RightHeaderData, _masterPageData.HeaderBackgroundColor, Color.FromHex(headerData.ContentData.TitleColor)), 2, 0);

                // Add/edit pages get the light-header text color string and a black-tinted title
                // view, and they hide the footer; other pages show it.
                var isAddEditPage = await IsAddEditPage(headerData);
                if (isAddEditPage)
                {
                    headerData.ContentData.TitleColor = Application.Current.Resources["lightHeaderTextColorString"].ToString();
                    _headerGrid.Children.Add(new MenuView(headerData.ContentData, _masterPageData.HeaderBackgroundColor, Color.Black, true), 1, 0);
                    ShowFooter = false;
                }
                else
                {
                    ShowFooter = true;
                    _headerGrid.Children.Add(new MenuView(headerData.ContentData, _masterPageData.HeaderBackgroundColor, Color.FromHex(headerData.ContentData.TitleColor), true), 1, 0);
                }

                // Stored so that SetPageTitle can later rebuild the title from the same data.
                _masterPageData.HeaderMenuData = headerData;

                // The rebuilt header is wrapped in a start-positioned gradient and placed in row
                // 0, spanning MoreOptionIndex columns like the footer.
                _gradientHeader = SetGradientBackground(_headerGrid, GradientPosition.Start, isAddEditPage);
                _mainBodyGrid.Children.Add(_gradientHeader, 0, 0);
                Grid.SetColumnSpan(_gradientHeader, _masterPageData.MoreOptionIndex);
            }
        }

        /// <summary>
        /// Takes the target up to the first '#' and then up to the first '&gt;', and looks for that
        /// exact token in the '|'-separated setting value. For example, "Profile#3&gt;Edit" becomes
        /// "Profile", and a setting of "Profile|Notes" gives true. A missing target or an empty
        /// setting gives false.
        /// </summary>
        private async Task<bool> IsAddEditPage(MenuUIDTO menuData)
        {
            if (!string.IsNullOrWhiteSpace(menuData.ContentData?.Target))
            {
                var settingKeys = await new SettingsService().GetSettingsValueByKeyAsync("PagesWithDifferentHeaderStyleKey");

                var target = menuData.ContentData.Target.Split('#')[0].Split('>')[0];

                if (!string.IsNullOrWhiteSpace(settingKeys) && !string.IsNullOrWhiteSpace(target))
                {
                    return settingKeys.Split('|').Contains(target);
                }
            }

            return false;
        }

        /// <summary>
        /// Removes child 2, the title view, and adds a rebuilt one in column 1. The icon, image and
        /// initials change only when svgPath is given. Every exception is ignored, for example when
        /// the header has fewer than three children.
        /// </summary>
        public async Task SetPageTitle(string title, string svgPath = null, ImageSource imageSource = null, string nameInitials = null)
        {
            try
            {
                _headerGrid.Children.RemoveAt(2);

                _masterPageData.HeaderMenuData.ContentData.Title = title;
                if (!string.IsNullOrWhiteSpace(svgPath))
                {
                    _masterPageData.HeaderMenuData.ContentData.Base64Icon = imageSource;
                    _masterPageData.HeaderMenuData.ContentData.NameInitials = nameInitials;
                    _masterPageData.HeaderMenuData.ContentData.Icon = svgPath;
                }

                // Add/edit pages return early with the footer hidden, which matches
                // SetHeaderMenus.
                if (await IsAddEditPage(_masterPageData.HeaderMenuData))
                {
                    _masterPageData.HeaderMenuData.ContentData.TitleColor = Application.Current.Resources["lightHeaderTextColorString"].ToString();

                    _headerGrid.Children.Add(new MenuView(_masterPageData.HeaderMenuData.ContentData, _masterPageData.HeaderBackgroundColor, Color.Black, true), 1, 0);

                    Instance.ShowFooter = false;

                    return;
                }

                Instance.ShowFooter = true;

                // Other pages take their title color from DefaultHeaderData, not from the color
                // stored on ContentData.
                _headerGrid.Children.Add(new MenuView(_masterPageData.HeaderMenuData.ContentData, _masterPageData.HeaderBackgroundColor, Color.FromHex(_masterPageData.DefaultHeaderData.TitleColor), true), 1, 0);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The refresh is skipped while the app flag marks background mode; base.OnAppearing is
        /// called inside RefreshMasterPageAsync, not here.
        /// </summary>
        protected override async void OnAppearing()
        {
            // check if app is working on background mode
            if (!App.IsWorkingOnbackgroundMode)
            {
                await RefreshMasterPageAsync();
            }
        }

        /// <summary>
        /// The size is recorded before base layout, and the children are shifted down and shortened
        /// by the top safe-area inset. RefreshPageLayout then runs after base layout, so its
        /// rectangle for the current page wins.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _width = width;
            _height = height;
            base.LayoutChildren(x, y + Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>()).Top, width, height - Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>()).Top);

            RefreshPageLayout();
        }

        public void AdjustPageForKeyboard(double keyboardHeight)
        {
            // Each call adds to the existing bottom padding, so two calls with 300 leave 600;
            // nothing in this method takes the height away again.
            Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, Padding.Bottom + keyboardHeight);
        }

        /// <summary>
        /// The footer highlight is reset before the new page goes in at index 1, replacing any page
        /// already there.
        /// </summary>
        public void PushPage(Page page)
        {
            if (_isHeaderWithGradient)
            {
                RemovePageGradient();
            }

            CurrentPage = page;

            if (PageController.InternalChildren.Count > 1)
            {
                PageController.InternalChildren.RemoveAt(1);
            }

            ResetFooterIconStyle();

            PageController.InternalChildren.Insert(1, page);
        }

        public void PopContentPage()
        {
            CurrentPage = null;
            // The call is not awaited, so the title reset can finish after this method returns.
            SetPageTitle(string.Empty);

            if (PageController.InternalChildren.Count > 1)
            {
                PageController.InternalChildren.RemoveAt(1);
            }
        }

        /// <summary>
        /// Unlike PopContentPage, this leaves CurrentPage and the header title as they are.
        /// </summary>
        public void PopPageAfterLock()
        {
            if (PageController.InternalChildren.Count > 1)
            {
                PageController.InternalChildren.RemoveAt(1);
            }
        }

        public void InvokeActionClicked()
        {
            // Lets whoever subscribed to the header action button react without a direct reference
            // to it.
            OnActionButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the first footer item whose menu key matches is updated, and the badge change is
        /// posted to the main thread.
        /// </summary>
        public void UpdateBatchCount(string menuKey, int count)
        {
            foreach (var page in _footerGrid.Children)
            {
                // ReSharper disable once PossibleNullReferenceException
                if ((page as MenuView)._menuKey != menuKey)
                {
                    continue;
                }
                Device.BeginInvokeOnMainThread(() => (page as MenuView).AttachBatchCount(count));
                break;
            }
        }

        /// <summary>
        /// Adds one MenuView per footer item, in order, to columns 0, 1, 2 and so on. The footer
        /// and its separator share row 2 and span MoreOptionIndex columns. Nothing is added when
        /// FooterHeightPercentage is 0.
        /// </summary>
        private void SetFooterMenus()
        {
            if (_masterPageData.FooterHeightPercentage > 0)
            {
                ShowFooter = true;

                var index = 0;
                foreach (var menuData in _masterPageData.FooterData)
                {
                    _footerGrid.Children.Add(new MenuView(menuData, _masterPageData.FooterBackgroundColor, Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()), false, true), index, 0);
                    index++;
                }

                _mainBodyGrid.Children.Add(_footerGrid, 0, 2);
                _mainBodyGrid.Children.Add(_footerSeprator, 0, 2);

                Grid.SetColumnSpan(_footerGrid, _masterPageData.MoreOptionIndex);
                Grid.SetColumnSpan(_footerSeprator, _masterPageData.MoreOptionIndex);
            }
        }

        /// <summary>
        /// Highlights the footer item whose key equals App.LastPageBeforeSleep and dims the rest.
        /// It returns early if no item matches or if that item's icon already uses the Fill_
        /// variant.
        /// </summary>
        private void ResetFooterIconStyle()
        {
            var selectedNode = _footerGrid.Children
                .ToList()
                .FirstOrDefault(view => (view as MenuView)._menuKey == App.LastPageBeforeSleep);

            if (selectedNode == null)
            {
                return;
            }

            var selectedIconMenuData = (selectedNode as Grid)?.Children[((selectedNode as Grid)?.Children[0] is Frame ? 1 : 0)] as CYVIVANImageView;

            if (selectedIconMenuData?.SvgPath.Contains("TalmeDor.UK.Images.Fill_") == true)
            {
                return;
            }

            foreach (Grid child in _footerGrid.Children)
            {
                // The icon is child 0, or child 1 when child 0 is a Frame; the label always
                // follows the icon.
                var svgIndex = child.Children[0] is Frame ? 1 : 0;
                var iconMenuData = child.Children[svgIndex] as CYVIVANImageView;
                var label = child.Children[svgIndex + 1] as CYVIVANLabel;

                // The selected icon switches to the Fill_ path, so "TalmeDor.UK.Images.Home.svg"
                // becomes "TalmeDor.UK.Images.Fill_Home.svg", and a path without the prefix gets
                // "TalmeDor.UK.Images.Fill_" added in front. The other icons lose Fill_ again.
                if ((selectedNode as MenuView)._menuKey == (child as MenuView)._menuKey)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    iconMenuData.SvgPath = iconMenuData.SvgPath.Contains("TalmeDor.UK.Images.")
                        ? iconMenuData.SvgPath.Replace("TalmeDor.UK.Images.","TalmeDor.UK.Images.Fill_")
                        : "TalmeDor.UK.Images.Fill_" + iconMenuData.SvgPath;
                    
                    label.TextColor = iconMenuData.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString());
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    iconMenuData.SvgPath = iconMenuData.SvgPath.Contains("TalmeDor.UK.Images.")
                        ? iconMenuData.SvgPath.Replace("TalmeDor.UK.Images.Fill_","TalmeDor.UK.Images.")
                        : iconMenuData.SvgPath.Replace("Fill_","TalmeDor.UK.Images.");
                    
                    label.TextColor = iconMenuData.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString());
                }
            }
        }

        private void RefreshPageLayout()
        {
            // Uses requested heights, not measured ones. With a height of 800, a header of 80 and
            // a footer of 80, the page is placed at y 80 with height 640.
            CurrentPage?.Layout(new Rectangle(0, _headerGrid.HeightRequest, _width, _height - (_headerGrid.HeightRequest + _footerGrid.HeightRequest)));
        }

        #endregion
    }
    #endregion
}
