/*
 * Turns the synced style settings into one ResourceDictionary that holds raw setting strings, a
 * few typed numbers and colours, and named Style objects for labels, buttons, entries, pickers,
 * lists, grids and frames. LoadAppControlStyles fetches the four style groups into the
 * _stylesSettings field, and AddValues, ColorOf and Number read that field, so no Add step can run
 * before the fetch has filled it. The four Add steps then write entries one after another, each
 * looking up colours, font sizes and paddings by setting key. Any exception along the way is
 * logged, and the caller gets an empty dictionary rather than a partial one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Builds the application resources (colours, sizes and the named control styles pages look
    /// up) from the synced style settings:
    /// StylesGroup - colours as hex strings, each copied under its own key (also the SvgImageColor
    /// names that tint icons); SecondaryTextColorKey becomes the Color "SecondaryTextColor";
    /// LayoutStyleGroup - MAIN_LAYOUT_PADDING and the list row heights;
    /// FontSizeGroup - the Micro, Small, Medium and Large font sizes;
    /// SvgImageGroup - icon sizes such as "MediumHeight", copied under their keys.
    /// </summary>
    internal partial class AppStyles
    {
        /// <summary>
        /// Prefix for the logged source name, so a failed load is logged as
        /// "AppStyles.LoadAppControlStyles()".
        /// </summary>
        private const string _FILE_NAME = "AppStyles";
        /// <summary>
        /// Replaced on every LoadAppControlStyles call and read by AddValues, ColorOf and Number;
        /// it stays null until the first load, so the helpers are only valid after the fetch below.
        /// </summary>
        private SettingsDTO _stylesSettings;

        #region Public Methods
        /// <summary>
        /// Returns the dictionary, or an empty one when the style settings are missing or
        /// incomplete (a required key throws in GetSettingsValue).
        /// </summary>
        public async Task<ResourceDictionary> LoadAppControlStyles()
        {
            var dictionary = new ResourceDictionary();
            try
            {
                // A fresh DTO on each call, so a reload never mixes in values left over from an
                // earlier fetch.
                _stylesSettings = new SettingsDTO();
                // ConfigureAwait(false) means the rest of the method may run without returning to
                // the caller's synchronization context; the dictionary is still a local object
                // here, not yet attached to anything.
                await new SettingsService().GetSettingsByGroupsAsync(_stylesSettings, SettingsConstants.STYLES_GROUP, SettingsConstants.S_LAYOUT_STYLE_GROUP, SettingsConstants.S_FONT_SIZE_GROUP, SettingsConstants.S_SVG_IMAGE_GROUP).ConfigureAwait(false);
                // Null or empty settings skip all building, and the empty dictionary is returned
                // without anything being logged.
                if (_stylesSettings.Settings?.Count > 0)
                {
                    // The Add steps read only _stylesSettings, never each other's entries; a key
                    // written by a later step replaces an entry of the same name from an earlier
                    // one.
                    AddValues(dictionary);
                    AddLabelStyles(dictionary);
                    AddControlStyles(dictionary);
                    AddLayoutStyles(dictionary);
                }
            }
            catch (Exception ex)
            {
                new BaseService().LogErrors(_FILE_NAME + ".LoadAppControlStyles()", ex);
                // Drops the entries added before the failure, so callers get either every style or
                // none.
                dictionary.Clear();
            }
            return dictionary;
        }
        #endregion

        #region Private Methods
        private void AddValues(ResourceDictionary dictionary)
        {
            // Copies every StylesGroup and SvgImageGroup value as the setting's own string, with
            // no conversion to Color or double.
            foreach (var setting in _stylesSettings.Settings.Where(x => x.GroupName == SettingsConstants.STYLES_GROUP || x.GroupName == SettingsConstants.S_SVG_IMAGE_GROUP))
            {
                dictionary[setting.SettingsKey] = setting.SettingsValue;
            }
            // Written after the raw copy, so this Color replaces any raw string stored under the
            // same key.
            dictionary["SecondaryTextColor"] = Color.FromHex(GetSettingsValue(_stylesSettings, SettingsConstants.S_SECONDARY_TEXT_COLOR_KEY));
            // Stored as a double parsed by Number; for example a setting of "16" gives 16.0.
            dictionary["MAIN_LAYOUT_PADDING"] = Number("MAIN_LAYOUT_PADDING");
            foreach (var rowHeightKey in new[] { StyleConstants.ST_LISTVIEW_1_ROW_HEIGHT_STYLE, StyleConstants.ST_LISTVIEW_2_ROW_HEIGHT_STYLE, StyleConstants.ST_DARK_BACKGROUND_LISTVIEW_1_ROW_HEIGHT_STYLE })
            {
                // Stored as int because ListView.RowHeight is an int property. Convert.ToInt32
                // rounds to the nearest value with halves going to even, so "44.5" gives 44 and
                // "45.5" gives 46.
                dictionary[rowHeightKey] = Convert.ToInt32(Number(rowHeightKey));
            }
        }

        /// <summary>
        /// Label styles: LightBackground{Primary|Secondary|Tertiary|Error}{Micro|Small|Medium|Large}
        /// and DarkBackground{|Error}{Micro|Small|Medium|Large}, each centred or with "Left", then
        /// the list, field and tab labels.
        /// </summary>
        private void AddLabelStyles(ResourceDictionary dictionary)
        {
            // Pairs of (name part of the style key, colour setting key). Each colour key must be
            // present, because ColorOf looks every one of them up.
            var lightColors = new[] { ("Primary", "LightBackgroundPrimaryTextColor"), ("Secondary", "LightBackgroundSecondaryTextColor"), ("Tertiary", "LightBackgroundHighlightColor"), ("Error", "LightBackgroundErrorTextColorString") };
            // The empty name part gives keys such as "DarkBackgroundMediumLabelStyle", with no
            // colour word between the background and the size.
            var darkColors = new[] { ("", "DarkBackgroundTextColor"), ("Error", "DarkBackgroundErrorTextColor") };
            // The enum name of each size goes into the key. In all, 4 sizes × (4 light + 2 dark)
            // colours × 2 alignments make 48 styles.
            foreach (NamedSize size in new[] { NamedSize.Micro, NamedSize.Small, NamedSize.Medium, NamedSize.Large })
            {
                foreach (var (name, colorKey) in lightColors)
                {
                    // For ("Primary", ...) and NamedSize.Medium this writes
                    // "LightBackgroundPrimaryMediumLabelStyle" and
                    // "LightBackgroundPrimaryMediumLeftLabelStyle".
                    dictionary[$"LightBackground{name}{size}LabelStyle"] = LabelStyle(colorKey, size, false);
                    dictionary[$"LightBackground{name}{size}LeftLabelStyle"] = LabelStyle(colorKey, size, true);
                }
                foreach (var (name, colorKey) in darkColors)
                {
                    dictionary[$"DarkBackground{name}{size}LabelStyle"] = LabelStyle(colorKey, size, false);
                    dictionary[$"DarkBackground{name}{size}LeftLabelStyle"] = LabelStyle(colorKey, size, true);
                }
            }
            // The colour comes from the setting keyed by the StyleConstants dark list item colour
            // value, the same key as the dark one-row title below.
            dictionary["darkBackgroundSecondarySmallLabelStyle"] = LabelStyle(StyleConstants.ST_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_COLOR_STYLE, NamedSize.Small, false);
            dictionary[StyleConstants.ST_DARK_BACKGROUND_HEADER_LABEL_STYLE] = LabelStyle("DarkBackgroundTextColor", NamedSize.Large, false, FontAttributes.Bold);
            dictionary[StyleConstants.ST_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_STYLE] = LabelStyle(StyleConstants.ST_DARK_BACKGROUND_LISTITEM_TITLE_1_ROW_COLOR_STYLE, NamedSize.Medium, true);
            dictionary[StyleConstants.ST_LISTITEM_TITLE_1_ROW_STYLE] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Medium, true);
            dictionary[StyleConstants.ST_LISTITEM_SUBTITLE_1_ROW_STYLE] = LabelStyle("LightBackgroundSecondaryTextColor", NamedSize.Small, true);
            dictionary[StyleConstants.ST_LISTITEM_LEFT_TITLE_2_ROW_STYLE] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Medium, true);
            dictionary[StyleConstants.ST_LISTITEM_LEFT_SUBTITLE_2_ROW_STYLE] = LabelStyle("LightBackgroundSecondaryTextColor", NamedSize.Small, true);
            // isLeft true with End alignment: the label fills the row width through FillAndExpand,
            // while its text sits against the end edge.
            dictionary[StyleConstants.ST_LISTITEM_RIGHT_TITLE_2_ROW_STYLE] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Small, true, horizontalAlignment: TextAlignment.End);
            dictionary[StyleConstants.ST_LISTITEM_RIGHT_SUBTITLE_2_ROW_STYLE] = LabelStyle("LightBackgroundSecondaryTextColor", NamedSize.Micro, true, horizontalAlignment: TextAlignment.End);
            // List headers size their row from this label's HeightRequest: one list row high.
            var headerLabelStyle = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Medium, true, FontAttributes.Bold);
            // Kept as the double from Number, because HeightRequest is a double, unlike the int
            // that ListView rows get.
            headerLabelStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Number(StyleConstants.ST_LISTVIEW_1_ROW_HEIGHT_STYLE) });
            dictionary[StyleConstants.ST_LISTVIEW_HEADER_LABEL_STYLE] = headerLabelStyle;
            dictionary[StyleConstants.ST_FIELD_HEADER_STYLE] = LabelStyle("LightBackgroundSecondaryTextColor", NamedSize.Small, true);
            dictionary[StyleConstants.ST_FIELD_PRIMARY_LABEL_STYLE] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Medium, true);
            dictionary["noRecordsLabelStyle"] = LabelStyle("LightBackgroundSecondaryTextColor", NamedSize.Medium, false);
            dictionary["defaultMediumLabelStyle"] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Medium, false);
            dictionary["htmlLabelStyle"] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Small, true);
            dictionary["defaultHtmlLabelStyle"] = LabelStyle("LightBackgroundPrimaryTextColor", NamedSize.Small, true);
            dictionary["TabSmallLabelStyle"] = LabelStyle("TabDisabledColor", NamedSize.Micro, false);
            dictionary["selectedTabStyle"] = LabelStyle("TabEnabledColor", NamedSize.Micro, false);
            dictionary["badgeLabelStyle"] = LabelStyle("lightSecondaryBackgroundColor", NamedSize.Micro, false);
        }

        private void AddControlStyles(ResourceDictionary dictionary)
        {
            // The primary and secondary buttons swap the same two colours between background and
            // text.
            dictionary[StyleConstants.ST_PRIMARY_BUTTON_STYLE] = ButtonStyle("LightBackgroundHighlightColor", "lightSecondaryBackgroundColor");
            dictionary[StyleConstants.ST_SECONDARY_BUTTON_STYLE] = ButtonStyle("lightSecondaryBackgroundColor", "LightBackgroundHighlightColor");
            dictionary[StyleConstants.ST_TERTIARY_BUTTON_STYLE] = ButtonStyle(null, "LightBackgroundHighlightColor");
            dictionary[StyleConstants.ST_TERTIARY_BLUE_BUTTON_STYLE] = ButtonStyle(null, "LightBackgroundTertiaryHighlightColorString");
            dictionary[StyleConstants.ST_TRANSPARENT_BUTTON_KEY] = ButtonStyle(null, "LightBackgroundPrimaryTextColor");
            // The same transparent style as the other text buttons, but with the Large font size
            // and the dark-background text colour.
            dictionary[StyleConstants.ST_PINCODE_BUTTON_KEY] = ButtonStyle(null, "DarkBackgroundTextColor", NamedSize.Large);

            // Setters shared by the three entry styles below. Append yields a new sequence, so
            // entrySetters itself stays unchanged and each style gets its own border type as its
            // last setter.
            var entrySetters = new (BindableProperty, object)[] { (Entry.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (Entry.PlaceholderColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (Entry.FontSizeProperty, FontSize(NamedSize.Medium)), (CYVIVANEntry.PlaceholderTextColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANEntry.EntryDisableTextColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANEntry.EntryFocusColorProperty, ColorOf("LightBackgroundHighlightColor")), (CYVIVANEntry.EntryUnFocusColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (CYVIVANEntry.BorderColorProperty, ColorOf("lightBackgroundSeparatorColorString")) };
            dictionary[StyleConstants.ST_FIELD_PRIMARY_ENTRY_STYLE] = CreateStyle(typeof(CYVIVANEntry), entrySetters.Append((CYVIVANEntry.BorderTypeProperty, "Line")).ToArray());
            dictionary[StyleConstants.ST_FIELD_SECONDARY_ENTRY_STYLE] = CreateStyle(typeof(CYVIVANEntry), entrySetters.Append((CYVIVANEntry.BorderTypeProperty, "Rectangle")).ToArray());
            dictionary[StyleConstants.ST_FIELD_SECONDARY_NUMERIC_ENTRY_STYLE] = CreateStyle(typeof(CYVIVANNumericEntry), entrySetters.Append((CYVIVANEntry.BorderTypeProperty, "Rectangle")).ToArray());

            var editorSetters = new (BindableProperty, object)[] { (Editor.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (Editor.PlaceholderColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (Editor.FontSizeProperty, FontSize(NamedSize.Medium)), (Editor.AutoSizeProperty, EditorAutoSizeOption.TextChanges) };
            // Both editor styles come from one array; CreateStyle makes new Setter objects on each
            // call, so the two styles share no Setter instance.
            dictionary[StyleConstants.ST_FIELD_PRIMARY_EDITOR_STYLE] = CreateStyle(typeof(CYVIVANEditor), editorSetters);
            dictionary[StyleConstants.ST_CHAT_EDITOR_FIELD_STYLE] = CreateStyle(typeof(CYVIVANEditor), editorSetters);

            // The five date picker styles differ only in target type and underline flag; all other
            // setters are the same.
            foreach (var (key, type, hasUnderline) in new[] { (StyleConstants.ST_DATE_PICKER_STYLE, typeof(CYVIVANDatePicker), false), (StyleConstants.ST_FIELD_PRIMARY_DATE_PICKER_STYLE, typeof(CYVIVANDatePicker), false), (StyleConstants.ST_UNDERLNE_DATE_PICKER_STYLE, typeof(CYVIVANDatePicker), true), (StyleConstants.ST_FIELD_DATE_PICKER_STYLE, typeof(CYVIVANNullableDatePicker), false), (StyleConstants.ST_FIELD_UNDERLINE_DATE_PICKER_STYLE, typeof(CYVIVANNullableDatePicker), true) })
            {
                // The placeholder and disabled colours are the secondary text colour, and the
                // enabled font colour matches TextColor.
                dictionary[key] = CreateStyle(type, (DatePicker.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (DatePicker.FontSizeProperty, FontSize(NamedSize.Medium)), (CYVIVANDatePicker.FontEnabledColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (CYVIVANDatePicker.FontDisabledColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANDatePicker.PlaceholderColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANDatePicker.BorderColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (CYVIVANDatePicker.HasUnderlineProperty, hasUnderline));
            }
            foreach (var (key, hasUnderline) in new[] { (StyleConstants.ST_FIELD_PRIMARY_TIME_PICKER_STYLE, false), (StyleConstants.ST_FIELD_UNDERLINE_TIME_PICKER_STYLE, true) })
            {
                // Like the date pickers but without a placeholder colour, since only the underline
                // flag varies between the two time picker styles.
                dictionary[key] = CreateStyle(typeof(CYVIVANTimePicker), (TimePicker.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (TimePicker.FontSizeProperty, FontSize(NamedSize.Medium)), (CYVIVANTimePicker.FontEnabledColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (CYVIVANTimePicker.FontDisabledColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANTimePicker.BorderColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (CYVIVANTimePicker.HasUnderlineProperty, hasUnderline));
            }
            dictionary["bindablePickerStyle"] = CreateStyle(typeof(CYVIVANBindablePicker), (Picker.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (Picker.FontSizeProperty, FontSize(NamedSize.Medium)), (CYVIVANBindablePicker.FontEnabledColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (CYVIVANBindablePicker.FontDisabledColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANBindablePicker.PlaceholderColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (CYVIVANBindablePicker.BorderColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (CYVIVANBindablePicker.BorderTypeProperty, "Line"));
            dictionary["searchBarStyle"] = CreateStyle(typeof(CYVIVANSearchBar), (SearchBar.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (SearchBar.PlaceholderColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (SearchBar.FontSizeProperty, FontSize(NamedSize.Small)), (VisualElement.BackgroundColorProperty, ColorOf("lightSecondaryBackgroundColor")));
            dictionary["defaultToggleStyle"] = CreateStyle(typeof(Switch), (Switch.OnColorProperty, ColorOf("LightBackgroundHighlightColor")), (View.HorizontalOptionsProperty, LayoutOptions.End), (View.VerticalOptionsProperty, LayoutOptions.Center));
            dictionary["consentToggleStyle"] = CreateStyle(typeof(CYVIVANSwitch), (Switch.OnColorProperty, ColorOf("LightBackgroundHighlightColor")), (CYVIVANSwitch.TrueColorProperty, ColorOf("LightBackgroundHighlightColor")), (CYVIVANSwitch.FalseColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (View.HorizontalOptionsProperty, LayoutOptions.End), (View.VerticalOptionsProperty, LayoutOptions.Center));
            dictionary["zenlaFenCheckBoxButtonStyle"] = CreateStyle(typeof(CYVIVANCheckBox), (CYVIVANCheckBox.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (CYVIVANCheckBox.FontSizeProperty, FontSize(NamedSize.Medium)));
            dictionary["zenlaFenRadioButtonStyle"] = CreateStyle(typeof(CYVIVANRadioText), (CYVIVANRadioText.TextColorProperty, ColorOf("LightBackgroundPrimaryTextColor")), (CYVIVANRadioText.FontSizeProperty, FontSize(NamedSize.Medium)), (CYVIVANRadioText.SelectedBackgroundColorProperty, ColorOf("LightBackgroundSecondaryHighlightColor")), (VisualElement.BackgroundColorProperty, ColorOf("lightSecondaryBackgroundColor")));
            dictionary["zenlaFenRadioImageStyle"] = CreateStyle(typeof(CYVIVANRadioImage), (CYVIVANRadioImage.SelectedBackgroundColorProperty, ColorOf("LightBackgroundSecondaryHighlightColor")), (VisualElement.BackgroundColorProperty, ColorOf("lightSecondaryBackgroundColor")));
            // The literals carry the property's own type: 1d for the double HeightRequest, as the
            // frames below use 5f for Frame's float CornerRadius and ButtonStyle uses an int 5 for
            // Button's.
            dictionary[StyleConstants.ST_LIGHT_BACKGROUND_SEPARATOR_STYLE] = CreateStyle(typeof(BoxView), (BoxView.ColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (VisualElement.HeightRequestProperty, 1d), (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            dictionary[StyleConstants.ST_DARK_BACKGROUND_SEPARATOR_STYLE] = CreateStyle(typeof(BoxView), (BoxView.ColorProperty, ColorOf(StyleConstants.ST_DARK_BACKGROUND_SEPARATOR_COLOR)), (VisualElement.HeightRequestProperty, 1d), (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            foreach (var (key, rowHeightKey, separatorKey) in new[] { (StyleConstants.ST_LISTVIEW_1_ROW_STYLE, StyleConstants.ST_LISTVIEW_1_ROW_HEIGHT_STYLE, "lightBackgroundSeparatorColorString"), (StyleConstants.ST_LISTVIEW_2_ROW_STYLE, StyleConstants.ST_LISTVIEW_2_ROW_HEIGHT_STYLE, "lightBackgroundSeparatorColorString"), (StyleConstants.ST_DARK_BACKGROUND_LISTVIEW_1_ROW_STYLE, StyleConstants.ST_DARK_BACKGROUND_LISTVIEW_1_ROW_HEIGHT_STYLE, StyleConstants.ST_DARK_BACKGROUND_SEPARATOR_COLOR) })
            {
                // HasUnevenRows false makes every row use the fixed RowHeight, which comes from
                // the same setting AddValues stores as an int.
                dictionary[key] = CreateStyle(typeof(ListView), (ListView.RowHeightProperty, Convert.ToInt32(Number(rowHeightKey))), (ListView.SeparatorColorProperty, ColorOf(separatorKey)), (ListView.HasUnevenRowsProperty, false), (VisualElement.BackgroundColorProperty, Color.Transparent));
            }
        }

        private void AddLayoutStyles(ResourceDictionary dictionary)
        {
            // Read once and used for the spacing, paddings and margins of every layout style in
            // this method.
            double padding = Number("MAIN_LAYOUT_PADDING");
            dictionary["defaultLayoutStyle"] = CreateStyle(typeof(StackLayout), (StackLayout.SpacingProperty, padding), (Layout.PaddingProperty, new Thickness(padding)), (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand), (View.VerticalOptionsProperty, LayoutOptions.FillAndExpand));
            dictionary["defaultEndToEndLayoutStyle"] = CreateStyle(typeof(StackLayout), (StackLayout.SpacingProperty, 0d), (Layout.PaddingProperty, new Thickness(0)), (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
            foreach (var key in new[] { "defaultGridStyle", "masterPageGridStyle", StyleConstants.ST_LISTITEM_GRID_STYLE, StyleConstants.ST_LISTVIEW_HEADER_GRID_STYLE, "progressGridStyle", "CustomPopupGridStyle", "ConsentPopupGridStyle" })
            {
                // Only the list item grid and the two "...PopupGridStyle" keys get padding. The
                // header grid takes the list header background colour, the popups take
                // lightSecondaryBackgroundColor, and the rest get a null key, which is
                // transparent. For example, "CustomPopupGridStyle" gets MAIN_LAYOUT_PADDING, while
                // "defaultGridStyle" gets 0 and a transparent background.
                dictionary[key] = CreateStyle(typeof(Grid), (Grid.RowSpacingProperty, 0d), (Grid.ColumnSpacingProperty, 0d), (Layout.PaddingProperty, new Thickness(key == StyleConstants.ST_LISTITEM_GRID_STYLE || key.EndsWith("PopupGridStyle") ? padding : 0)), (VisualElement.BackgroundColorProperty, ColorOf(key == StyleConstants.ST_LISTVIEW_HEADER_GRID_STYLE ? StyleConstants.ST_LISTVIEW_HEADER_BACKGROUND_COLOR_STYLE : key.EndsWith("PopupGridStyle") ? "lightSecondaryBackgroundColor" : null)));
            }
            foreach (var (key, backgroundKey, radius) in new[] { ("dynamicFrameControlStyle", "lightSecondaryBackgroundColor", 5f), ("dynamicFrameStyle", "lightSecondaryBackgroundColor", 5f), ("roundedBorderFrameStyle", "lightSecondaryBackgroundColor", 20f), ("defaultFrameStyle", null, 5f), ("InitialFrameStyle", "LightBackgroundSecondaryHighlightColor", 0f), ("badgeCountStyle", "LightBackgroundErrorTextColorString", 10f), ("customPopupTimerStyle", "LightBackgroundSecondaryHighlightColor", 5f), ("receivedMessageViewStyle", "lightPrimaryBackgroundColor", 10f), ("sentMessageViewStyle", "LightBackgroundSecondaryHighlightColor", 10f) })
            {
                // The badge gets a fixed padding of 2; every other frame gets half the layout
                // padding, so a padding of 16 gives 8. The null background of defaultFrameStyle
                // makes it transparent.
                dictionary[key] = CreateStyle(typeof(Frame), (Frame.HasShadowProperty, false), (Frame.CornerRadiusProperty, radius), (Frame.BorderColorProperty, ColorOf("lightBackgroundSeparatorColorString")), (VisualElement.BackgroundColorProperty, ColorOf(backgroundKey)), (Layout.PaddingProperty, new Thickness(key == "badgeCountStyle" ? 2 : padding / 2)));
            }
            // Thickness(0, padding) means no horizontal margin and the layout padding above and
            // below.
            dictionary["appLogoStyle"] = CreateStyle(typeof(ContentView), (View.HorizontalOptionsProperty, LayoutOptions.Center), (View.MarginProperty, new Thickness(0, padding)));
            // MultiplyAlpha scales the colour's alpha, so an opaque setting ends up at 0.6 alpha
            // and the content behind shows through.
            dictionary["overlayContentViewStyle"] = CreateStyle(typeof(ContentView), (VisualElement.BackgroundColorProperty, ColorOf("darkPrimaryBackgroundColor").MultiplyAlpha(0.6)));
            dictionary[StyleConstants.ST_GRADIENT_BACKGROUND_STYLE] = CreateStyle(typeof(CYVIVANGradientBackgroundView), (CYVIVANGradientBackgroundView.StartColorProperty, ColorOf("GradientStartColor")), (CYVIVANGradientBackgroundView.EndColorProperty, ColorOf("GradientEndColor")));
            dictionary[StyleConstants.ST_LIGHT_GRADIENT_BACKGROUND_STYLE] = CreateStyle(typeof(CYVIVANGradientBackgroundView), (CYVIVANGradientBackgroundView.StartColorProperty, ColorOf("LightGradientStartColor")), (CYVIVANGradientBackgroundView.EndColorProperty, ColorOf("LightGradientEndColor")));
        }

        private Style LabelStyle(string colorKey, NamedSize size, bool isLeft, FontAttributes fontAttributes = FontAttributes.None, TextAlignment? horizontalAlignment = null)
        {
            // An explicit alignment wins over isLeft; otherwise left styles align text to the
            // start and all others centre it.
            var alignment = horizontalAlignment ?? (isLeft ? TextAlignment.Start : TextAlignment.Center);
            // Left styles stretch across the width with FillAndExpand, while centred ones take
            // only their text width at the centre.
            return CreateStyle(typeof(Label), (Label.TextColorProperty, ColorOf(colorKey)), (Label.FontSizeProperty, FontSize(size)), (Label.FontAttributesProperty, fontAttributes), (Label.HorizontalTextAlignmentProperty, alignment), (Label.VerticalTextAlignmentProperty, TextAlignment.Center), (Label.LineBreakModeProperty, LineBreakMode.WordWrap), (View.HorizontalOptionsProperty, isLeft ? LayoutOptions.FillAndExpand : LayoutOptions.Center));
        }

        /// <summary>
        /// A null background key gives a transparent button.
        /// </summary>
        private Style ButtonStyle(string backgroundKey, string textColorKey, NamedSize size = NamedSize.Medium)
        {
            return CreateStyle(typeof(CYVIVANButton), (VisualElement.BackgroundColorProperty, ColorOf(backgroundKey)), (Button.TextColorProperty, ColorOf(textColorKey)), (CYVIVANButton.DisabledTextColorProperty, ColorOf("LightBackgroundSecondaryTextColor")), (Button.FontSizeProperty, FontSize(size)), (Button.CornerRadiusProperty, 5), (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand), (CYVIVANButton.HorizontalContentAlignmentProperty, TextAlignment.Center), (CYVIVANButton.VerticalContentAlignmentProperty, TextAlignment.Center));
        }

        /// <summary>
        /// Adds one new Setter per pair, in the order given, and stores each value as passed, with
        /// no type conversion here.
        /// </summary>
        private static Style CreateStyle(Type targetType, params (BindableProperty Property, object Value)[] setters)
        {
            var style = new Style(targetType);
            foreach (var (property, value) in setters)
            {
                style.Setters.Add(new Setter { Property = property, Value = value });
            }
            return style;
        }

        /// <summary>
        /// The colour of a StylesGroup key; a null key is transparent.
        /// </summary>
        private Color ColorOf(string colorKey)
        {
            // A null key returns before any lookup, so optional backgrounds need no setting.
            return colorKey == null ? Color.Transparent : Color.FromHex(GetSettingsValue(_stylesSettings, colorKey));
        }

        private double FontSize(NamedSize size)
        {
            // The enum name is the setting key, so NamedSize.Medium reads the FontSizeGroup value
            // under "Medium".
            return Number(size.ToString());
        }

        private double Number(string settingKey)
        {
            // Only the first mapped value is used, and it is parsed with en-US rules, so "12.5"
            // means 12.5 whatever the device's own decimal separator.
            return Convert.ToDouble(MapSettingValues(_stylesSettings, settingKey)[0], CultureInfo.GetCultureInfo("en-US"));
        }
        #endregion
    }
}
