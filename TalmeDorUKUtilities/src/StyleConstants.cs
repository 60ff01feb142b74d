/*
 * Declares string constants named as style, color, size and layout keys, so other code can refer
 * to each key by one compile-time name instead of repeating its text. The class has no methods or
 * state, and each member is a public const string. Regions only fold the file in an editor. C#
 * copies const values into each compiled caller, so a changed value reaches another assembly only
 * after that assembly is rebuilt. A constant's name and its text are independent: renaming a
 * constant affects only C# callers, while editing the text changes the key itself.
 */
namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Const members are implicitly static, so they are read as StyleConstants.NAME without an
    /// instance. They can also appear where C# requires constant expressions, such as attribute
    /// arguments, switch case labels and default parameter values.
    /// </summary>
    public  class StyleConstants
    {
        #region ListItemGrid
        /// <summary>
        /// Each entry pairs a C# name with the exact text it stands for. Callers see only the name,
        /// so the quoted string is the part that has to stay identical to whatever key it is
        /// matched against. The region label around it has no effect on the value.
        /// </summary>
        public const string ST_LISTITEM_GRID_STYLE = "ListItemGridStyle";
        #endregion
         #region listViewHeaderGrid
        /// <summary>
        /// This value starts lowercase while the one above starts uppercase. Casing is part of the
        /// text, so keep it as written when editing or copying keys.
        /// </summary>
        public const string ST_LISTVIEW_HEADER_GRID_STYLE = "listViewHeaderGridStyle";
        #endregion

        #region listViewHeader
        public const string ST_LISTVIEW_HEADER_LABEL_STYLE = "listViewHeaderLabelStyle";
        #endregion

        #region ListView1RowStyle
        /// <summary>
        /// The one-row list group has a row key, a separate row-height key, then title and subtitle
        /// keys. The dark-background group below repeats row, row-height and title, has no subtitle
        /// key, and adds a color key instead.
        /// </summary>
        public const string ST_LISTVIEW_1_ROW_STYLE = "ListView1RowStyle";
        #endregion

        #region ListView1RowHeightStyle
        public const string ST_LISTVIEW_1_ROW_HEIGHT_STYLE = "ListView1RowHeightStyle";
        #endregion

        #region listItemTitle1RowStyle
        public const string ST_LISTITEM_TITLE_1_ROW_STYLE = "listItemTitle1RowStyle";
        #endregion

        #region listItemSubTitle1RowStyle
        public const string ST_LISTITEM_SUBTITLE_1_ROW_STYLE = "listItemSubTitle1RowStyle";
        #endregion

        #region DarkBackgroundListView1RowStyle
        public const string ST_DARK_BACKGROUND_LISTVIEW_1_ROW_STYLE = "DarkBackgroundListView1RowStyle";
        #endregion

        #region DarkBackgroundListView1RowHeightStyle
        public const string ST_DARK_BACKGROUND_LISTVIEW_1_ROW_HEIGHT_STYLE = "DarkBackgroundListView1RowHeightStyle";
        #endregion

        #region DarkBackgroundListItemTitle1RowStyle
        public const string ST_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_STYLE = "DarkBackgroundListItemTitle1RowStyle";
        #endregion
        
        #region darkBackgroundListItemTitle1RowColor
        public const string ST_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_COLOR_STYLE = "darkBackgroundListItemTitle1RowColor";
        #endregion
        #region ListView2RowStyle
        public const string ST_LISTVIEW_2_ROW_STYLE = "ListView2RowStyle";
        #endregion

        #region ListView2RowHeightStyle
        public const string ST_LISTVIEW_2_ROW_HEIGHT_STYLE = "ListView2RowHeightStyle";
        #endregion

        #region listItemTitle2RowStyle
        /// <summary>
        /// The two-row group splits text into left and right columns, each with a title and a
        /// subtitle key: four text keys after the row and row-height pair. The region label reads
        /// listItemTitle2RowStyle, but only the value, listItemLeftTitle2RowStyle, is the key.
        /// </summary>
        public const string ST_LISTITEM_LEFT_TITLE_2_ROW_STYLE = "listItemLeftTitle2RowStyle";
        #endregion

        #region listItemLeftSubTitle2RowStyle
        public const string ST_LISTITEM_LEFT_SUBTITLE_2_ROW_STYLE = "listItemLeftSubTitle2RowStyle";
        #endregion

        #region listItemRightTitle2RowStyle
        public const string ST_LISTITEM_RIGHT_TITLE_2_ROW_STYLE = "listItemRightTitle2RowStyle";
        #endregion

        #region listItemRightSubTitle2RowStyle
        public const string ST_LISTITEM_RIGHT_SUBTITLE_2_ROW_STYLE = "listItemRightSubTitle2RowStyle";
        #endregion

        #region listViewHeaderBackgroundColor
        /// <summary>
        /// Every member is a plain string, so the compiler accepts a color key wherever a style key
        /// is expected. The name is the only thing that separates them.
        /// </summary>
        public const string ST_LISTVIEW_HEADER_BACKGROUND_COLOR_STYLE = "listViewHeaderBackgroundColor";
        #endregion

        #region fieldHeaderStyle
        public const string ST_FIELD_HEADER_STYLE = "fieldHeaderStyle";
        #endregion


        #region primaryEntryFieldStyle
        public const string ST_FIELD_PRIMARY_ENTRY_STYLE = "primaryEntryFieldStyle";
        #endregion

        #region nullableDatePickerStyle
        /// <summary>
        /// Four date picker keys sit together here: two whose value contains Nullable and two
        /// without, each in a plain and an underline form. The primary date picker key further down
        /// is a fifth, separate key. The underline values spell Datepicker with a lowercase p, and
        /// that casing is part of the key.
        /// </summary>
        public const string ST_FIELD_DATE_PICKER_STYLE = "nullableDatePickerStyle";
        #endregion

        #region underLineNullableDatepickerStyle
        public const string ST_FIELD_UNDERLINE_DATE_PICKER_STYLE = "underLineNullableDatepickerStyle";
        #endregion

        #region datePickerStyle
        public const string ST_DATE_PICKER_STYLE = "datePickerStyle";
        #endregion

        #region underLineDatepickerStyle
        public const string ST_UNDERLNE_DATE_PICKER_STYLE = "underLineDatepickerStyle";
        #endregion

        #region primaryLabelFieldStyle
        public const string ST_FIELD_PRIMARY_LABEL_STYLE = "primaryLabelFieldStyle ";
        #endregion

        #region disableFieldLabelStyle
        public const string ST_FIELD_DISABLE_LABEL_STYLE = "disableFieldLabelStyle";
        #endregion

        #region disableFieldLabelMicroStyle
        public const string ST_FIELD_DISABLE_LABEL_MICRO_STYLE = "disableFieldLabelMicroStyle";
        #endregion

        #region primaryEditorFieldStyle
        public const string ST_FIELD_PRIMARY_EDITOR_STYLE = "primaryEditorFieldStyle";
        #endregion

        #region primaryTimePickerStyle
        /// <summary>
        /// The time pickers come as a primary and underline pair, following the same
        /// plain-and-underline split as the date pickers above.
        /// </summary>
        public const string ST_FIELD_PRIMARY_TIME_PICKER_STYLE = "primaryTimePickerStyle";
        #endregion

        #region underLineTimePickerStyle
        public const string ST_FIELD_UNDERLINE_TIME_PICKER_STYLE = "underLineTimePickerStyle";
        #endregion

        #region primaryDatePickerStyle
        public const string ST_FIELD_PRIMARY_DATE_PICKER_STYLE = "primaryDatePickerStyle";
        #endregion
        #region secondaryEntryStyle
        /// <summary>
        /// The secondary entry key and the numeric one below are unrelated strings. Which one
        /// applies depends only on the constant the caller passes.
        /// </summary>
        public const string ST_FIELD_SECONDARY_ENTRY_STYLE = "secondaryEntryStyle";
        #endregion

        #region secondaryNumericEntryStyle
        public const string ST_FIELD_SECONDARY_NUMERIC_ENTRY_STYLE = "secondaryNumericEntryStyle";
        #endregion
        #region chatEditorFieldStyle
        public const string ST_CHAT_EDITOR_FIELD_STYLE = "chatEditorFieldStyle";
        #endregion

        #region primaryButtonStyle
        /// <summary>
        /// The buttons run primary, secondary, tertiary, then a blue tertiary variant. The next two
        /// constant names end in _KEY instead of _STYLE, but their values still end in Style; the
        /// suffix on a name means nothing to the compiler.
        /// </summary>
        public const string ST_PRIMARY_BUTTON_STYLE = "primaryButtonStyle";
        #endregion

        #region secondaryButtonStyle
        public const string ST_SECONDARY_BUTTON_STYLE = "secondaryButtonStyle";
        #endregion

        #region tertiaryButtonStyle
        public const string ST_TERTIARY_BUTTON_STYLE = "tertiaryButtonStyle";
        #endregion

        #region tertiaryBlueButtonStyle
        public const string ST_TERTIARY_BLUE_BUTTON_STYLE = "tertiaryBlueButtonStyle";
        #endregion

        #region pincodeButtonStyle
        public const string ST_PINCODE_BUTTON_KEY = "pincodeButtonStyle";
        #endregion

        #region TransparentButtonStyle
        public const string ST_TRANSPARENT_BUTTON_KEY = "TransparentButtonStyle";
        #endregion

        #region SvgMarginPercentage
        /// <summary>
        /// The size keys from here on have values with no Style or Color ending. Short generic
        /// values such as Width and Height are hard to find by text search, so search for the
        /// constant name instead.
        /// </summary>
        public const string ST_SVG_MARGIN_PERCENTAGE_KEY = "SvgMarginPercentage";
        #endregion

        #region MediumHeight
        /// <summary>
        /// The size keys come in twelve height and width pairs: Medium, Small, Default, Large,
        /// Logo, a bare Width and Height, then XXXLarge, XXLarge, XLarge, XSmall, Micro and Tiny.
        /// The order within a pair varies; Large, Logo and the bare pair list width first.
        /// </summary>
        public const string ST_SVG_MEDIUM_SVG_HEIGHT_KEY = "MediumHeight";
        #endregion

        #region MediumWidth
        public const string ST_SVG_MEDIUM_SVG_WIDTH_KEY = "MediumWidth";
        #endregion

        #region SmallHeight
        public const string ST_SVG_SMALL_SVG_HEIGHT_KEY = "SmallHeight";
        #endregion

        #region ST_SVG_SMALL_SVG_WIDTH_KEY
        /// <summary>
        /// This region label is the constant's own name rather than its value. Either way, the
        /// label does not change the value SmallWidth.
        /// </summary>
        public const string ST_SVG_SMALL_SVG_WIDTH_KEY = "SmallWidth";
        #endregion

        #region DefaultHeight
        public const string ST_SVG_DEFAULT_SVG_HEIGHT_KEY = "DefaultHeight";
        #endregion

        #region ST_SVG_DEFAULT_SVG_WIDTH_KEY
        public const string ST_SVG_DEFAULT_SVG_WIDTH_KEY = "DefaultWidth";
        #endregion

        #region LargeWidth
        public const string ST_SVG_LARGE_SVG_WIDTH_KEY = "LargeWidth";
        #endregion

        #region LargeHeight
        public const string ST_SVG_LARGE_SVG_HEIGHT_KEY = "LargeHeight";
        #endregion

        #region LogoWidth
        public const string ST_SVG_LOGO_WIDTH_KEY = "LogoWidth";
        #endregion

        #region LogoHeight
        public const string ST_SVG_LOGO_HEIGHT_KEY = "LogoHeight";
        #endregion

        #region Width
        public const string ST_SVG_WIDTH_KEY = "Width";
        #endregion

        #region Height
        public const string ST_SVG_HEIGHT_KEY = "Height";
        #endregion

        #region XXXLargeHeight
        public const string ST_SVG_XXXLARGE_HEIGHT_SIZE_KEY = "XXXLargeHeight";
        #endregion

        #region XXXLargeWidth
        public const string ST_SVG_XXXLARGE_WIDTH_SIZE_KEY = "XXXLargeWidth";
        #endregion

        #region XXLargeHeight
        public const string ST_SVG_XXLARGE_HEIGHT_SIZE_KEY = "XXLargeHeight";
        #endregion

        #region XXLargeWidth
        public const string ST_SVG_XXLARGE_WIDTH_SIZE_KEY = "XXLargeWidth";
        #endregion

        #region XLargeHeight
        public const string ST_SVG_XLARGE_HEIGHT_SIZE_KEY = "XLargeHeight";
        #endregion

        #region XLargeWidth
        public const string ST_SVG_XLARGE_WIDTH_SIZE_KEY = "XLargeWidth";
        #endregion

        #region XSmallHeight
        public const string ST_SVG_XSMALL_HEIGHT_SIZE_KEY = "XSmallHeight";
        #endregion

        #region XSmallWidth
        public const string ST_SVG_XSMALL_WIDTH_SIZE_KEY = "XSmallWidth";
        #endregion

        #region MicroHeight
        public const string ST_SVG_MICRO_HEIGHT_SIZE_KEY = "MicroHeight";
        #endregion

        #region MicroWidth
        public const string ST_SVG_MICRO_WIDTH_SIZE_KEY = "MicroWidth";
        #endregion

        #region TinyHeight
        public const string ST_SVG_TINY_HEIGHT_SIZE_KEY = "TinyHeight";
        #endregion

        #region TinyWidth
        public const string ST_SVG_TINY_WIDTH_SIZE_KEY = "TinyWidth";
        #endregion

        #region lightGradientBackgroundStyle

        /// <summary>
        /// lightGradientBackgroundStyle starts lowercase and GradientBackgroundStyle below starts
        /// uppercase. They are different strings and cannot stand in for one another.
        /// </summary>
        public const string ST_LIGHT_GRADIENT_BACKGROUND_STYLE = "lightGradientBackgroundStyle";

        #endregion

        #region GradientBackgroundStyle

        public const string ST_GRADIENT_BACKGROUND_STYLE = "GradientBackgroundStyle";

        #endregion

        #region DarkBackgorundHeaderLabelStyle

        /// <summary>
        /// The value keeps the letters Backgorund as written. Changing this text changes the key,
        /// so every place that defines or looks up the same key must change with it.
        /// </summary>
        public const string ST_DARK_BACKGROUND_HEADER_LABEL_STYLE = "DarkBackgorundHeaderLabelStyle";

        #endregion

        #region DarkBackgroundSeparatorColor

        /// <summary>
        /// The dark palette keys follow: a separator color, primary and secondary background
        /// colors, then a separator style. The separator color and the separator style are two
        /// distinct keys.
        /// </summary>
        public const string ST_DARK_BACKGROUND_SEPARATOR_COLOR = "DarkBackgroundSeparatorColor";

        #endregion

        #region darkPrimaryBackgroundColor

        public const string ST_DARK_PRIMARY_BACKGROUND_COLOR = "darkPrimaryBackgroundColor";

        #endregion

        #region darkSecondaryBackgroundColor

        public const string ST_DARK_SECONDARY_BACKGROUND_COLOR = "darkSecondaryBackgroundColor";

        #endregion

        #region DarkBackgroundSeparatorStyle

        public const string ST_DARK_BACKGROUND_SEPARATOR_STYLE = "DarkBackgroundSeparatorStyle";

        #endregion

        #region DarkBackgroundSmallLabelStyle

        /// <summary>
        /// The dark-background labels form a grid of three sizes, Small, Medium and Large, each in
        /// a plain and a Left form: six keys. The error set after it has only Small and Medium,
        /// giving four.
        /// </summary>
        public const string ST_DARK_BACKGROUND_SMALL_LABEL_STYLE = "DarkBackgroundSmallLabelStyle";

        #endregion

        #region DarkBackgroundMediumLabelStyle

        public const string ST_DARK_BACKGROUND_MEDIUM_LABEL_STYLE = "DarkBackgroundMediumLabelStyle";

        #endregion

        #region DarkBackgroundLargeLabelStyle

        public const string ST_DARK_BACKGROUND_LARGE_LABEL_STYLE = "DarkBackgroundLargeLabelStyle";

        #endregion

        #region DarkBackgroundSmallLeftLabelStyle

        public const string ST_DARK_BACKGROUND_SMALL_LEFT_LABEL_STYLE = "DarkBackgroundSmallLeftLabelStyle";

        #endregion

        #region DarkBackgroundMediumLeftLabelStyle

        public const string ST_DARK_BACKGROUND_MEDIUM_LEFT_LABEL_STYLE = "DarkBackgroundMediumLeftLabelStyle";

        #endregion

        #region DarkBackgroundLargeLeftLabelStyle

        public const string ST_DARK_BACKGROUND_LARGE_LEFT_LABEL_STYLE = "DarkBackgroundLargeLeftLabelStyle";

        #endregion

        #region DarkBackgroundErrorSmallLabelStyle

        public const string ST_DARK_BACKGROUND_ERROR_SMALL_LABEL_STYLE = "DarkBackgroundErrorSmallLabelStyle";

        #endregion

        #region DarkBackgroundErrorMediumLabelStyle

        public const string ST_DARK_BACKGROUND_ERROR_MEDIUM_LABEL_STYLE = "DarkBackgroundErrorMediumLabelStyle";

        #endregion

        #region DarkBackgroundErrorSmallLeftLabelStyle

        public const string ST_DARK_BACKGROUND_ERROR_SMALL_LEFT_LABEL_STYLE = "DarkBackgroundErrorSmallLeftLabelStyle";

        #endregion

        #region DarkBackgroundErrorMediumLeftLabelStyle

        public const string ST_DARK_BACKGROUND_ERROR_MEDIUM_LEFT_LABEL_STYLE = "DarkBackgroundErrorMediumLeftLabelStyle";

        #endregion

        #region progressBarFilledColor

        /// <summary>
        /// The filled and default progress bar colors are independent keys, so code coloring a bar
        /// has to name each one.
        /// </summary>
        public const string ST_PROGRESS_BAR_FILLED_COLOR = "progressBarFilledColor";

        #endregion

        #region progressBarDefaultColor

        public const string ST_PROGRESS_BAR_DEFAULT_COLOR = "progressBarDefaultColor";

        #endregion

        #region LightBackgorundHeaderLabelStyle

        /// <summary>
        /// This key mirrors the dark header label key above, including the Backgorund letters. The
        /// two values differ only in their Light and Dark prefixes.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_HEADER_LABEL_STYLE = "LightBackgorundHeaderLabelStyle";

        #endregion

        #region lightPrimaryBackgroundColor

        public const string ST_LIGHT_PRIMARY_BACKGROUND_COLOR = "lightPrimaryBackgroundColor";

        #endregion

        #region lightSecondaryBackgroundColor

        public const string ST_LIGHT_SECONDARY_BACKGROUND_COLOR = "lightSecondaryBackgroundColor";

        #endregion

        #region LightBackgroundSeparatorStyle

        public const string ST_LIGHT_BACKGROUND_SEPARATOR_STYLE = "LightBackgroundSeparatorStyle";

        #endregion

        #region roundedBorderFrameStyle

        public const string ST_ROUNDED_BORDER_FRAME_STYLE = "roundedBorderFrameStyle";

        #endregion

        #region LightBackgroundSeparatorColor

        /// <summary>
        /// The value ends in String, which neither the region label nor the constant name shows.
        /// Text built from the label would not match, so use the constant.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_SEPARATOR_COLOR = "lightBackgroundSeparatorColorString";

        #endregion

        #region LightBackgroundSecondaryTextColor

        /// <summary>
        /// This key and SecondaryTextColor below are separate. The second drops the Light prefix
        /// and does not stand in for the first.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_SECONDARY_TEXT_COLOR = "LightBackgroundSecondaryTextColor";

        #endregion

        #region SecondaryTextColor

        public const string ST_SECONDARY_TEXT_COLOR = "SecondaryTextColor";

        #endregion

        #region LightBackgroundHighlightColor

        public const string ST_LIGHT_BACKGROUND_HIGHLIGHT_COLOR = "LightBackgroundHighlightColor";

        #endregion

        #region LightBackgroundSecondaryHighlightColor

        public const string ST_LIGHT_BACKGROUND_SECONDARY_HIGHLIGHT_COLOR = "LightBackgroundSecondaryHighlightColor";

        #endregion

        #region LightBackgroundTertiaryHighlightColor

        /// <summary>
        /// This value also ends in String, as does the error text color after it. The trailing text
        /// on the #endregion line is allowed by C# and ignored.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_TERTIARY_HIGHLIGHT_COLOR = "LightBackgroundTertiaryHighlightColorString";

        #endregion ST_LIGHT_BACKGROUND_TERTIARY_HIGHLIGHT_COLOR

        #region LightBackgroundErrorTextColor

        public const string ST_LIGHT_BACKGROUND_ERROR_TEXT_COLOR = "LightBackgroundErrorTextColorString";

        #endregion

        #region lightPrimartyTextColorString

        /// <summary>
        /// The value spells Primarty and the constant name copies that spelling. Renaming the
        /// constant touches only C# callers; editing the text changes the key.
        /// </summary>
        public const string ST_LIGHT_PRIMARTY_TEXT_COLOR_STYLE = "lightPrimartyTextColorString";

        #endregion

        #region lightHeaderTextColorString

        public const string ST_LIGHT_HEADER_TEXT_COLOR_STYLE = "lightHeaderTextColorString";

        #endregion

        #region ST_DEFAULT_HTML_LABEL_STYLE

        /// <summary>
        /// The default HTML label key and the plain one are separate strings, and no code here
        /// links them.
        /// </summary>
        public const string ST_DEFAULT_HTML_LABEL_STYLE = "defaultHtmlLabelStyle";

        #endregion

        #region ST_HTML_LABEL_STYLE

        public const string ST_HTML_LABEL_STYLE = "htmlLabelStyle";

        #endregion

        #region LightBackgroundPrimarySmallLabelStyle

        /// <summary>
        /// The light primary labels use the same six-key grid as the dark labels: Small, Medium and
        /// Large, each plain and Left.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_PRIMARY_SMALL_LABEL_STYLE = "LightBackgroundPrimarySmallLabelStyle";

        #endregion

        #region LightBackgroundPrimaryMediumLabelStyle

        public const string ST_LIGHT_BACKGROUND_PRIMARY_MEDIUM_LABEL_STYLE = "LightBackgroundPrimaryMediumLabelStyle";

        #endregion

        #region LightBackgroundPrimaryLargeLabelStyle

        public const string ST_LIGHT_BACKGROUND_PRIMARY_LARGE_LABEL_STYLE = "LightBackgroundPrimaryLargeLabelStyle";

        #endregion

        #region LightBackgroundPrimarySmallLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_PRIMARY_SMALL_LEFT_LABEL_STYLE = "LightBackgroundPrimarySmallLeftLabelStyle";

        #endregion

        #region LightBackgroundPrimaryMediumLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_PRIMARY_MEDIUM_LEFT_LABEL_STYLE = "LightBackgroundPrimaryMediumLeftLabelStyle";

        #endregion

        #region LightBackgroundPrimaryLargeLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_PRIMARY_LARGE_LEFT_LABEL_STYLE = "LightBackgroundPrimaryLargeLeftLabelStyle";

        #endregion

        #region LightBackgroundSecondaryMicroLabelStyle

        /// <summary>
        /// The light secondary set has Micro, Small, Medium and Large, each plain and Left: eight
        /// keys. Every other light or dark label set here stops at three sizes or fewer.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_SECONDARY_MICRO_LABEL_STYLE = "LightBackgroundSecondaryMicroLabelStyle";

        #endregion

        #region LightBackgroundSecondarySmallLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_SMALL_LABEL_STYLE = "LightBackgroundSecondarySmallLabelStyle";

        /// <summary>
        /// This dark key sits inside a light secondary region. Its value starts with a lowercase
        /// dark, unlike the Dark... values of the other dark label keys, and it must be matched as
        /// written.
        /// </summary>
        public const string ST_DARK_BACKGROUND_SECONDARY_SMALL_LABEL_STYLE = "darkBackgroundSecondarySmallLabelStyle";

        #endregion

        #region LightBackgroundSecondaryMediumLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_MEDIUM_LABEL_STYLE = "LightBackgroundSecondaryMediumLabelStyle";

        #endregion

        #region LightBackgroundSecondaryLargeLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_LARGE_LABEL_STYLE = "LightBackgroundSecondaryLargeLabelStyle";

        #endregion

        #region LightBackgroundSecondaryMicroLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_MICRO_LEFT_LABEL_STYLE = "LightBackgroundSecondaryMicroLeftLabelStyle";

        #endregion

        #region LightBackgroundSecondarySmallLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_SMALL_LEFT_LABEL_STYLE = "LightBackgroundSecondarySmallLeftLabelStyle";

        #endregion

        #region LightBackgroundSecondaryMediumLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_MEDIUM_LEFT_LABEL_STYLE = "LightBackgroundSecondaryMediumLeftLabelStyle";

        #endregion

        #region LightBackgroundSecondaryLargeLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_SECONDARY_LARGE_LEFT_LABEL_STYLE = "LightBackgroundSecondaryLargeLeftLabelStyle";

        #endregion

        #region LightBackgroundTertiarySmallLabelStyle

        /// <summary>
        /// The tertiary light labels repeat the six-key pattern. No tertiary set exists for the
        /// dark background in this class.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_TERTIARY_SMALL_LABEL_STYLE = "LightBackgroundTertiarySmallLabelStyle";

        #endregion

        #region LightBackgroundTertiaryMediumLabelStyle

        public const string ST_LIGHT_BACKGROUND_TERTIARY_MEDIUM_LABEL_STYLE = "LightBackgroundTertiaryMediumLabelStyle";

        #endregion

        #region LightBackgroundTertiaryLargeLabelStyle

        public const string ST_LIGHT_BACKGROUND_TERTIARY_LARGE_LABEL_STYLE = "LightBackgroundTertiaryLargeLabelStyle";

        #endregion

        #region LightBackgroundTertiarySmallLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_TERTIARY_SMALL_LEFT_LABEL_STYLE = "LightBackgroundTertiarySmallLeftLabelStyle";

        #endregion

        #region LightBackgroundTertiaryMediumLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_TERTIARY_MEDIUM_LEFT_LABEL_STYLE = "LightBackgroundTertiaryMediumLeftLabelStyle";

        #endregion

        #region LightBackgroundTertiaryLargeLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_TERTIARY_LARGE_LEFT_LABEL_STYLE = "LightBackgroundTertiaryLargeLeftLabelStyle";

        #endregion

        #region LightBackgroundErrorSmallLabelStyle

        /// <summary>
        /// Like the dark error labels, the light error labels come in Small and Medium only, plain
        /// and Left: four keys, with no large error key.
        /// </summary>
        public const string ST_LIGHT_BACKGROUND_ERROR_SMALL_LABEL_STYLE = "LightBackgroundErrorSmallLabelStyle";

        #endregion

        #region LightBackgroundErrorMediumLabelStyle

        public const string ST_LIGHT_BACKGROUND_ERROR_MEDIUM_LABEL_STYLE = "LightBackgroundErrorMediumLabelStyle";

        #endregion

        #region LightBackgroundErrorSmallLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_ERROR_SMALL_LEFT_LABEL_STYLE = "LightBackgroundErrorSmallLeftLabelStyle";

        #endregion

        #region LightBackgroundErrorMediumLeftLabelStyle

        public const string ST_LIGHT_BACKGROUND_ERROR_MEDIUM_LEFT_LABEL_STYLE = "LightBackgroundErrorMediumLeftLabelStyle";

        #endregion

        #region PincodeSecondaryBackgroundColor

        public const string ST_PINCODE_SECONDARY_BACKGROUND_COLOR = "PincodeSecondaryBackgroundColor";

        #endregion

        #region TabSmallLabelStyle

        /// <summary>
        /// The tab keys are one small label style plus an enabled color and a disabled color, one
        /// color for each tab state.
        /// </summary>
        public const string ST_TAB_SMALL_LABEL_STYLE = "TabSmallLabelStyle";

        #endregion

        #region TabEnabledColor

        public const string ST_TAB_ENABLED_COLOR = "TabEnabledColor";

        #endregion

        #region TabDisabledColor

        public const string ST_TAB_DISABLED_COLOR = "TabDisabledColor";

        #endregion

        #region MAIN_LAYOUT_PADDING

        /// <summary>
        /// Unlike the rest, this value is upper case with underscores. It is still an ordinary key
        /// and must be matched with that exact casing.
        /// </summary>
        public const string ST_MAIN_LAYOUT_PADDING_KEY = "MAIN_LAYOUT_PADDING";

        #endregion

        #region defaultLayoutStyle

        /// <summary>
        /// The constant name says STACKLAYOUT while the value is defaultLayoutStyle. The two can
        /// differ without any compile error, and lookups follow the value.
        /// </summary>
        public const string ST_DEFAULT_STACKLAYOUT_KEY = "defaultLayoutStyle";

        #endregion

        #region defaultEndToEndLayoutStyle

        public const string ST_DEFAULT_END_TO_END_LAYOUT_KEY = "defaultEndToEndLayoutStyle";

        #endregion

        #region defaultGridStyle

        public const string ST_DEFAULT_GRID_KEY = "defaultGridStyle";

        #endregion

        #region MasterPageGridStyle

        /// <summary>
        /// The region labels here start uppercase, but the master page and progress grid values
        /// start lowercase. The popup grid values below keep an uppercase start.
        /// </summary>
        public const string ST_MASTER_PAGE_GRID_KEY = "masterPageGridStyle";

        #endregion

        #region ProgressGridStyle

        public const string ST_PROGRESS_GRID_KEY = "progressGridStyle";

        #endregion

        #region CustomPopupGridStyle

        public const string ST_CUSTOM_POPUP_GRID_KEY = "CustomPopupGridStyle";

        #endregion

        #region ConsentPopupGridStyle

        public const string ST_CONSENT_POPUP_GRID_KEY = "ConsentPopupGridStyle";

        #endregion

        #region zenlaFenRadioButtonStyle 

        /// <summary>
        /// The constant names say DEFAULT while the values carry a different prefix, which the
        /// checkbox key further down shares. Renaming these constants leaves the looked-up text
        /// unchanged.
        /// </summary>
        public const string ST_DEFAULT_RADIO_BUTTON_KEY = "zenlaFenRadioButtonStyle";

        #endregion

        #region zenlaFenRadioImageStyle

        public const string ST_DEFAULT_RADIO_IMAGE_KEY = "zenlaFenRadioImageStyle";

        #endregion

        #region receivedMessageViewStyle 

        public const string ST_RECEIVED_MESSAGE_VIEW_STYLE_KEY = "receivedMessageViewStyle";

        #endregion

        #region sentMessageViewStyle 

        public const string ST_SENT_MESSAGE_VIEW_STYLE_KEY = "sentMessageViewStyle";

        #endregion

        #region badgeLabelStyle

        public const string ST_BADGE_LABEL_STYLE = "badgeLabelStyle";

        #endregion

        #region InitialFrameStyle 

        public const string ST_INITIAL_FRAME_KEY = "InitialFrameStyle";

        #endregion

        #region searchBarStyle

        public const string ST_SEARCHBAR_KEY = "searchBarStyle";

        #endregion

        #region dashboardcarouselviewstyle

        /// <summary>
        /// This value is all lower case. The carousel indicator value below capitalizes Style,
        /// although its region label does not; the value's casing is what counts.
        /// </summary>
        public const string ST_DASHBOARD_CAROUSEL_VIEW_KEY = "dashboardcarouselviewstyle";

        #endregion

        #region carouselIndicatorViewstyle 

        public const string ST_CAROUSEL_INDICATOR_VIEW_KEY = "carouselIndicatorViewStyle";

        #endregion

        #region primaryEntryFieldTextColor

        /// <summary>
        /// The constant name has a LIGHT prefix that its value lacks, so searching the values for
        /// light will not find this key.
        /// </summary>
        public const string ST_LIGHT_PRIMARY_ENTRY_FIELD_TEXT_COLOR = "primaryEntryFieldTextColor";

        #endregion

        #region noRecordsLabelStyle

        public const string ST_LIST_NO_RECORDS_LABEL_KEY = "noRecordsLabelStyle";

        #endregion

        #region zenlaFenCheckBoxButtonStyle

        public const string ST_DEFAULT_CHECKBOX_BUTTON_KEY = "zenlaFenCheckBoxButtonStyle";

        #endregion

        #region appLogoStyle

        public const string ST_APP_LOGO_KEY = "appLogoStyle";

        #endregion

        #region selectedTabStyle
        public const string ST_SELECTED_TAB_KEY = "selectedTabStyle";

        #endregion
        #region dynamicFrameStyle

        /// <summary>
        /// The dynamic frame has two keys, and the second value adds Control. They are separate
        /// strings with no tie in this class.
        /// </summary>
        public const string ST_DYNAMIC_FRAME_KEY = "dynamicFrameStyle";

        #endregion

        #region dynamicFrameControlStyle

        public const string ST_DYNAMIC_FRAME_CONTROL_KEY = "dynamicFrameControlStyle";

        #endregion
        #region defaultToggleStyle

        /// <summary>
        /// The default and consent toggles have one key each. The consent toggle shares a word with
        /// the consent popup grid key above, but nothing here links them.
        /// </summary>
        public const string ST_DEFAULT_TOGGLE_KEY = "defaultToggleStyle";

        #endregion
        #region consentToggleStyle

        public const string ST_CONSENT_TOGGLE_KEY = "consentToggleStyle";

        #endregion

        #region badgeCountStyle

        /// <summary>
        /// badgeCountStyle and badgeLabelStyle are different keys with similar names, so check
        /// which one a caller actually needs.
        /// </summary>
        public const string ST_BADGE_COUNT_STYLE = "badgeCountStyle";

        #endregion

        #region customPopupTimerStyle

        public const string ST_CUSTOM_POPUP_TIMER_KEY = "customPopupTimerStyle";

        #endregion

        #region overlayContentViewStyle

        public const string ST_OVERLAY_CONTENT_VIEW_KEY = "overlayContentViewStyle";

        #endregion

        #region bindablePickerStyle

        public const string ST_BINDABLE_PICKER_STYLE = "bindablePickerStyle";

        #endregion

        #region goodProgressGraphLineColorKey

        /// <summary>
        /// Good and bad graph line colors come as a pair. Unlike the other color values here, their
        /// values end in ColorKey.
        /// </summary>
        public const string ST_GOOD_PROGRESS_GRAPH_LINE_COLOR_KEY = "goodProgressGraphLineColorKey";

        #endregion

        #region badProgressGraphLineColorKey

        public const string ST_BAD_PROGRESS_GRAPH_LINE_COLOR_KEY = "badProgressGraphLineColorKey";

        #endregion

        #region defaultMediumLabelStyle

        /// <summary>
        /// This label key carries no Light or Dark prefix in its name or value, so it stands
        /// outside the label grids above.
        /// </summary>
        public const string ST_DEFAULT_MEDIUM_LABEL_STYLE = "defaultMediumLabelStyle";
        #endregion

        #region defaultFrameStyle

        /// <summary>
        /// This is the last key in the class. A new key can be added after it, since the order of
        /// constants has no effect on their values or on their callers.
        /// </summary>
        public const string ST_DEFAULT_FRAME_STYLE = "defaultFrameStyle";

        #endregion
    }
}
