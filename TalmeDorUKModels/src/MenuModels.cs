using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// A menu item (page, action or group), as stored in the MenuModel table.
    /// </summary>
    public class MenuModel
    {
        /// <summary>
        /// Setting key that identifies the item.
        /// </summary>
        [PrimaryKey]
        public string SettingKey { get; set; }

        /// <summary>
        /// Resource key of the title; children name it as their GroupKey.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Title shown for the item.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Page or action the item opens.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Icon of the item.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Position of the item; 0 or less hides it.
        /// </summary>
        public int SequenceNumber { get; set; }

        /// <summary>
        /// Whether the item is shown.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Key of the parent group.
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// Where the item is shown.
        /// </summary>
        public MenuActionLocation ItemLocation { get; set; }

        /// <summary>
        /// Font size of the title.
        /// </summary>
        public double TitleFontSize { get; set; }

        /// <summary>
        /// Color of the title (hex).
        /// </summary>
        public string TitleColor { get; set; }

        /// <summary>
        /// Whether the item belongs to the master page.
        /// </summary>
        public bool IsMaster { get; set; }

        /// <summary>
        /// Whether only the icon is shown.
        /// </summary>
        public bool ShowOnlyIcon { get; set; }

        /// <summary>
        /// Photo of the patient for the profile item, filled by the read query.
        /// </summary>
        public byte[] PhotoOfUser { get; set; }

        /// <summary>
        /// Name of the patient for the profile item, filled by the read query.
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public DateTimeOffset? LastModifiedOn { get; set; }

        /// <summary>
        /// Child items.
        /// </summary>
        [Ignore]
        public List<MenuModel> MenuItems { get; set; }

        /// <summary>
        /// Image made from the user photo.
        /// </summary>
        [Ignore]
        public ImageSource Base64Icon { get; set; }

        /// <summary>
        /// Initials of the profile name.
        /// </summary>
        [Ignore]
        public string NameInitials { get; set; }

        /// <summary>
        /// Tint color of the icon (hex).
        /// </summary>
        [Ignore]
        public string TintColor { get; set; }

        /// <summary>
        /// Count shown in the item's badge.
        /// </summary>
        [Ignore]
        public int BadgeCount { get; set; }
    }

    /// <summary>
    /// A list of menu items, or the same items grouped for a list view.
    /// </summary>
    public class MenuDTO : BaseDTO
    {
        /// <summary>
        /// The menu items.
        /// </summary>
        public List<MenuModel> MenuItems { get; set; }

        /// <summary>
        /// The menu items grouped by parent.
        /// </summary>
        public List<MenuGroupModel> MenuGroups { get; set; }

        /// <summary>
        /// Title of the list.
        /// </summary>
        public string ListTitle { get; set; }
    }

    /// <summary>
    /// A group of menu items with its header.
    /// </summary>
    public class MenuGroupModel : List<MenuModel>
    {
        /// <summary>
        /// Creates a group.
        /// </summary>
        /// <param name="title">header title</param>
        /// <param name="titleFontSize">header font size</param>
        /// <param name="titleColor">header color (hex)</param>
        /// <param name="backgroundColor">header background color</param>
        public MenuGroupModel(string title, double titleFontSize, string titleColor, System.Drawing.Color backgroundColor)
        {
            Title = title;
            TitleFontSize = titleFontSize;
            TitleColor = titleColor;
            BackgroundColor = backgroundColor;
        }

        /// <summary>
        /// Header title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Header font size.
        /// </summary>
        public double TitleFontSize { get; set; }

        /// <summary>
        /// Header color (hex).
        /// </summary>
        public string TitleColor { get; set; }

        /// <summary>
        /// Header background color.
        /// </summary>
        public System.Drawing.Color BackgroundColor { get; set; }
    }

    /// <summary>
    /// The header of a page: its content item and the items left and right of it.
    /// </summary>
    public class MenuUIDTO : BaseDTO
    {
        /// <summary>
        /// The page's own menu item.
        /// </summary>
        public MenuModel ContentData { get; set; }

        /// <summary>
        /// Item left of the title.
        /// </summary>
        public MenuModel LeftHeaderData { get; set; }

        /// <summary>
        /// Item right of the title.
        /// </summary>
        public MenuModel RightHeaderData { get; set; }
    }

    /// <summary>
    /// Layout and menus of the master page.
    /// </summary>
    public class MasterPageUIDTO : BaseDTO
    {
        /// <summary>
        /// Footer height as part of the screen height.
        /// </summary>
        public double FooterHeightPercentage { get; set; }

        /// <summary>
        /// Header height as part of the screen height.
        /// </summary>
        public double HeaderHeightPercentage { get; set; }

        /// <summary>
        /// Widths of the header columns.
        /// </summary>
        public List<double> HeaderDivisionPercentage { get; set; }

        /// <summary>
        /// Background color of the footer.
        /// </summary>
        public Color FooterBackgroundColor { get; set; }

        /// <summary>
        /// Background color of the header.
        /// </summary>
        public Color HeaderBackgroundColor { get; set; }

        /// <summary>
        /// Index of the footer item opened at start.
        /// </summary>
        public int StartupPageIndex { get; set; }

        /// <summary>
        /// Size of the footer icons.
        /// </summary>
        public int IconSize { get; set; }

        /// <summary>
        /// Index of the more option in the footer.
        /// </summary>
        public int MoreOptionIndex { get; set; }

        /// <summary>
        /// Header item used when a page has none.
        /// </summary>
        public MenuModel DefaultHeaderData { get; set; }

        /// <summary>
        /// Footer items.
        /// </summary>
        public List<MenuModel> FooterData { get; set; }

        /// <summary>
        /// Header of the start page.
        /// </summary>
        public MenuUIDTO HeaderMenuData { get; set; }
    }

    /// <summary>
    /// One entry of the master page's navigation stack.
    /// </summary>
    public class NavigationModel
    {
        /// <summary>
        /// Menu key of the page.
        /// </summary>
        public string MenuKey { get; set; }

        /// <summary>
        /// Parameters the page was opened with.
        /// </summary>
        public string PageParams { get; set; }
    }

    /// <summary>
    /// A menu target that is hidden, as stored in the HiddenMenuModel table.
    /// </summary>
    public class HiddenMenuModel
    {
        /// <summary>
        /// Key of the entry.
        /// </summary>
        [PrimaryKey]
        public string Key { get; set; }

        /// <summary>
        /// Target that is hidden.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Whether the entry applies.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Date and time the row was created.
        /// </summary>
        public DateTimeOffset? CreatedOn { get; set; }

        /// <summary>
        /// Date and time the row was last changed.
        /// </summary>
        public DateTimeOffset? LastModifiedOn { get; set; }
    }

    /// <summary>
    /// A list of hidden menu entries.
    /// </summary>
    public class HiddenMenuUIDTO : BaseDTO
    {
        /// <summary>
        /// The hidden menu entries.
        /// </summary>
        public List<HiddenMenuModel> HiddenMenuItems { get; set; }
    }
}
