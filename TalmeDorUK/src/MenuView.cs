/*
 * Builds one tappable menu tile as a grid whose two middle rows hold an icon and a label, between
 * two star rows that centre them vertically. The constructor reads a MenuModel and picks one of
 * three layouts: a content title, a header item placed by SequenceNumber, or a plain item with an
 * optional badge. Taps go to OnMenuClickedAsync, which resolves the target key, disables the tile
 * while MasterPage pushes the page, and records the key in App.LastPageBeforeSleep.
 * AttachBatchCount can be called again later to show, update or remove the badge over the icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class MenuView : Grid
    {
        /// <summary>
        /// Copied from menu.SettingKey, or null when no menu is given; the tap handler uses its own
        /// captured values, not this field.
        /// </summary>
        public string _menuKey;
        /// <summary>
        /// Created lazily by AttachBatchCount on the first positive count and kept after removal,
        /// so later counts reuse the same frame and label.
        /// </summary>
        Frame _batchCountFrame;
        CYVIVANLabel _batchCountLabel;

        public MenuView(MenuModel menu, Color backgroundColor, Color tintColor, bool isContentTitle = false, bool isFooterMenu = false)
        {
            _menuKey = menu?.SettingKey;

            Style                = (Style)Application.Current.Resources["masterPageGridStyle"];
            // Width comes from the stored "ScreenWidth" preference; if it was never saved, the
            // request is 0.0.
            WidthRequest         = Preferences.Get("ScreenWidth", 0.0);
            HorizontalOptions    = LayoutOptions.Start;
            BackgroundColor      = backgroundColor;
            Padding              = new Thickness(0);

            // Star rows 0 and 3 split the leftover height, so the Auto rows 1 (icon) and 2 (label)
            // sit centred; the badge later spans rows 0 and 1, so it overlaps the top of the icon.
            RowDefinitions       = new RowDefinitionCollection
                                   {
                                       new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                                       new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto)},
                                       new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto)},
                                       new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)}
                                   };

            ColumnDefinitions    = new ColumnDefinitionCollection
                                   {
                                       new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
                                   };

            var menuIcon                    = new CYVIVANImageView(tintColor, Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()), Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()), SVGImageSize.Micro, null, null, "Blank.svg", false, false)
                                    {
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions   = LayoutOptions.End
                                    };

            // Title labels get the header style. Other labels start hidden, because IsVisible
            // takes isContentTitle, and only the branches below make them visible.
            var menuLabel                   = isContentTitle == false ? new CYVIVANLabel
                                                                        {
                                                                            Style             = (Style)Application.Current.Resources["LightBackgroundSecondaryMicroLabelStyle"],
                                                                            VerticalOptions   = LayoutOptions.End,
                                                                            LineBreakMode     = LineBreakMode.TailTruncation,
                                                                            IsVisible         = isContentTitle,
                                                                            Margin            = new Thickness(0)
                                                                        }
                                                                      : new CYVIVANLabel
                                                                        {
                                                                            Style             = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"],
                                                                            VerticalOptions   = LayoutOptions.End,
                                                                            IsVisible         = isContentTitle,
                                                                            Margin            = new Thickness(0)
                                                                        };

            // With a null menu the tile keeps its layout but gets no children, no badge and no tap
            // handler.
            if (menu != null)
            {
                menuIcon.SvgPath  = menu.Icon;
                menuIcon.Source   = menu.Base64Icon;
                menuIcon.TitleText = menu.NameInitials;

                // The constructor's tintColor stays unless the menu supplies a non-blank hex
                // value.
                if (!string.IsNullOrWhiteSpace(menu.TintColor))
                {
                    menuIcon.TintColor = Color.FromHex(menu.TintColor);
                }

                menuLabel.Text      = menu.Title;
                menuLabel.TextColor = Color.FromHex(menu.TitleColor);
                menuLabel.FontSize  = menu.TitleFontSize;

                if (isContentTitle)
                {

                    HorizontalOptions = menuLabel.VerticalOptions = LayoutOptions.Center;

                    // An icon is shown beside the title only when a real path is set rather than
                    // the blank placeholder image; otherwise the title is placed alone in row 1.
                    if (!string.IsNullOrWhiteSpace(menuIcon.SvgPath) && menuIcon.SvgPath != "TalmeDor.UK.Images.Blank.svg")
                    {
                        menuIcon.Size = SVGImageSize.Small;

                        var grid = new Grid
                                   {
                                       HorizontalOptions = LayoutOptions.Start,
                                       VerticalOptions   = LayoutOptions.Center,
                                       ColumnDefinitions = new ColumnDefinitionCollection
                                                           {
                                                               new ColumnDefinition
                                                               {
                                                                   // The icon column width is read from the resource
                                                                   // named after the size plus "Height", e.g.
                                                                   // "SmallHeight". Parsing with the en-US culture
                                                                   // means a value such as "24.5" is read with a dot as
                                                                   // the decimal point, whatever the device culture.
                                                                   Width = new GridLength(Convert.ToDouble(Application.Current.Resources[menuIcon.Size.ToString() + "Height"].ToString(),
                                                                                                           CultureInfo.GetCultureInfo("en-US")))
                                                               },
                                                               new ColumnDefinition
                                                               {
                                                                   Width = new GridLength(1, GridUnitType.Auto)
                                                               }
                                                           },
                                       RowSpacing        = 5
                                   };

                        grid.Children.Add(menuIcon, 0, 0);
                        grid.Children.Add(menuLabel, 1, 0);

                        Children.Add(grid, 0, 1);
                    }
                    else
                    {
                        menuIcon.IsVisible = false;
                        Children.Add(menuLabel, 0, 1);
                    }

                    // Content titles return here, so they never get a badge or a tap handler.
                    return;
                }


                // Header items show either the icon or the label, never both; WordWrap lets a long
                // header title take several lines instead of being truncated.
                if (menu.ItemLocation == MenuActionLocation.Header)
                {
                    if (menu.ShowOnlyIcon)
                    {
                        menuLabel.IsVisible = false;
                        menuIcon.IsVisible  = true;

                        menuIcon.Size       = SVGImageSize.Small;
                    }
                    else
                    {
                        menuIcon.IsVisible   = false;
                        menuLabel.IsVisible  = true;
                        menuLabel.LineBreakMode = LineBreakMode.WordWrap;
                    }

                    // SequenceNumber 1 pins the item to the start with left padding, 2 pins it to
                    // the end with right padding, and any other value centres it; the same option
                    // is given to the icon, the label and the tile.
                    if (menu.SequenceNumber == 1)
                    {
                        menuLabel.HorizontalTextAlignment = TextAlignment.Start;
                        menuIcon.HorizontalOptions  = menuLabel.HorizontalOptions = HorizontalOptions = LayoutOptions.StartAndExpand;
                        Padding                     = new Thickness(Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), 0, 0, 0);
                    }
                    else if (menu.SequenceNumber == 2)
                    {
                        menuLabel.HorizontalTextAlignment = TextAlignment.End;
                        menuIcon.HorizontalOptions  = menuLabel.HorizontalOptions = HorizontalOptions = LayoutOptions.EndAndExpand;
                        Padding                     = new Thickness(0, 0, Convert.ToInt32(Application.Current.Resources["MAIN_LAYOUT_PADDING"]), 0);
                    }
                    else
                    {
                        menuIcon.HorizontalOptions  = menuLabel.HorizontalOptions = HorizontalOptions = LayoutOptions.Center;
                    }

                    VerticalOptions = LayoutOptions.FillAndExpand;
                }
                else
                {
                    // Non-header items keep the icon visible. ShowOnlyIcon enlarges it and leaves
                    // the label hidden; otherwise the label is shown below the icon.
                    if (menu.ShowOnlyIcon)
                    {
                        menuIcon.Size = SVGImageSize.Small;
                    }
                    else
                    {
                        menuLabel.IsVisible = true;
                    }
                }

                Children.Add(menuIcon, 0, 1);
                Children.Add(menuLabel, 0, 2);

                // Only a positive count creates a badge at build time; zero or a negative count
                // leaves none.
                if (menu.BadgeCount > 0)
                {
                    AttachBatchCount(menu.BadgeCount);
                }

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The handler captures menu, this tile and isFooterMenu, so each tap uses the
                // values from construction.
                tapGestureRecognizer.Tapped += async (s, e) =>
                                        {
                                            await OnMenuClickedAsync(menu.SettingKey, menu.Target, this, isFooterMenu);
                                        };

                GestureRecognizers.Add(tapGestureRecognizer);
            }
        }

        /// <summary>
        /// Resolves the key, then navigates unless the tile is already busy or the key equals
        /// App.LastPageBeforeSleep, so tapping the page already shown does nothing.
        /// </summary>
        async Task OnMenuClickedAsync(string menuKey, string target, View grid, bool isFooterMenu)
        {


            // A target like "Key:M10" overrides the key with the text after the first colon, here
            // "M10"; the prefix test ignores case, but the key keeps its own casing.
            if (target != null && target.ToLower().StartsWith("key:"))
            {   
                menuKey = target.Split(':')[1];
            }

            if (grid.IsEnabled && App.LastPageBeforeSleep != menuKey) {

                App.ShowBusyIndicator = true;
                // Disabling the tile makes further taps fail the IsEnabled check until the push
                // completes, so one tap pushes one page.
                grid.IsEnabled        = false;

                // Targets "parent" and "action", in any casing, navigate without being recorded as
                // the last page.
                if (target?.ToLower() != "parent" && target?.ToLower() != "action") {
                    App.LastPageBeforeSleep = menuKey;
                }

                if (isFooterMenu) {
                    // Footer menus start a fresh stack instead of stacking on the current page.
                    MasterPage.Instance.NavigationStack.Clear();
                }

                await MasterPage.Instance.PushPageByMenuKeyAsync(menuKey);
                
                grid.IsEnabled  = true;
            }
        }

        /// <summary>
        /// Shows count in the badge when it is positive and removes the badge from the grid
        /// otherwise. For example, 3 shows "3", then 0 removes it, then 5 re-adds the same frame
        /// showing "5".
        /// </summary>
        public void AttachBatchCount(int count) {
            if (count > 0) {

                if (_batchCountFrame == null) {
                    _batchCountFrame = new Frame {
                                                    Style   = (Style)Application.Current.Resources["badgeCountStyle"],
                                                    Content = (_batchCountLabel = new CYVIVANLabel {
                                                                                                    Style   = (Style)Application.Current.Resources["badgeLabelStyle"]
                                                                                                })
                                                 };
                }

                // The Contains check keeps repeated positive calls from adding the frame twice; it
                // sits at row 0 spanning rows 0 and 1, over the icon.
                if (!Children.Contains(_batchCountFrame)) {
                    Children.Add(_batchCountFrame, 0, 0);
                    Grid.SetRowSpan(_batchCountFrame, 2);
                }

                _batchCountLabel.Text  = count.ToString();
            }
            else {
                if (_batchCountFrame   != null && Children.Contains(_batchCountFrame)) {
                    Children.Remove(_batchCountFrame); 
                }
            }
        }
    }
}
