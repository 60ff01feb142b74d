/*
 * Builds, on each call, a new resource dictionary holding four named styles and one colour string.
 * One StackLayout style, one CYVIVANButton style and two CYVIVANLabel styles are made from
 * setters. The two label styles differ in text colour, font size and word wrapping. Several enum
 * values come from Enum.Parse of a literal name, and font sizes come from Device.GetNamedSize, so
 * the point sizes depend on the platform the app runs on. The caller decides where the returned
 * dictionary is merged; nothing is registered here.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using System;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    class AppCustomStyle
    {
        /// <summary>
        /// Each call creates new Style instances, so dictionaries from separate calls share no
        /// style objects. ResourceDictionary.Add throws ArgumentException on a duplicate key, so
        /// the five keys added below must stay distinct.
        /// </summary>
        public ResourceDictionary LoadCustomStyle()
        {
            // Thickness(10, 0, 10, 10) is left, top, right, bottom: 10 units on the sides and
            // bottom and none on top. Enum.Parse with a literal name yields
            // StackOrientation.Vertical; a misspelt name would throw ArgumentException at runtime
            // rather than fail to compile.
            var style_stackLayout = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
                    new Setter { Property = StackLayout.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand},
                    new Setter { Property = StackLayout.OrientationProperty, Value = (StackOrientation)Enum.Parse(typeof(StackOrientation), "Vertical") },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 10 },
                    new Setter { Property = StackLayout.PaddingProperty, Value = new Thickness(10, 0, 10, 10) },
                    new Setter { Property = StackLayout.FlowDirectionProperty, Value = (FlowDirection)Enum.Parse(typeof(FlowDirection), "LeftToRight") },
                }
            };

            // The button requests a height of 50, converted from text by Convert.ToInt32.
            // FillAndExpand on both axes lets it take any spare space its parent layout offers.
            // The medium font size is resolved per platform against the CYVIVANButton type.
            var style_button = new Style(typeof(CYVIVANButton))
            {
                Setters =
                {
                    new Setter { Property = CYVIVANButton.BackgroundColorProperty, Value = Color.FromHex("#0D274B") },
                    new Setter { Property = CYVIVANButton.TextColorProperty, Value =Color.FromHex("#FFFFFF") },
                    new Setter { Property = CYVIVANButton.DisabledTextColorProperty, Value = "#B0B0B0" },
                    new Setter { Property = CYVIVANButton.FontSizeProperty, Value = Device.GetNamedSize(((NamedSize)Enum.Parse(typeof(NamedSize), "Medium")),typeof(CYVIVANButton)) },
                    new Setter { Property = CYVIVANButton.HeightRequestProperty, Value = Convert.ToInt32("50") },
                    new Setter { Property = CYVIVANButton.HorizontalOptionsProperty, Value = (LayoutOptions.FillAndExpand) },
                    new Setter { Property = CYVIVANButton.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = CYVIVANButton.HorizontalContentAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = CYVIVANButton.VerticalContentAlignmentProperty, Value = TextAlignment.Center },
                }
            };

            // The large label is centred both as a view within its parent and as text within its
            // own bounds, and it lays out left to right.
            var style_label_01 = new Style(typeof(CYVIVANLabel))
            {
                Setters =
                {
                    new Setter{ Property = CYVIVANLabel.TextColorProperty, Value = ("#0D274B")},
                    new Setter { Property = CYVIVANLabel.FlowDirectionProperty, Value = (FlowDirection)Enum.Parse(typeof(FlowDirection), "LeftToRight") },
                    new Setter {Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter { Property = CYVIVANLabel.VerticalTextAlignmentProperty, Value = (TextAlignment)Enum.Parse(typeof(TextAlignment), "Center") },
                    new Setter { Property = CYVIVANLabel.FontSizeProperty, Value = Device.GetNamedSize(((NamedSize)Enum.Parse(typeof(NamedSize), "Large")), typeof(CYVIVANLabel)) },
                    new Setter {Property = CYVIVANLabel.HorizontalOptionsProperty,Value = LayoutOptions.Center},
                    new Setter { Property = CYVIVANLabel.HorizontalTextAlignmentProperty, Value = (TextAlignment)Enum.Parse(typeof(TextAlignment), "Center") },
                }
            };

            // Matches the first label style except for its text colour, its small font size and
            // WordWrap. WordWrap lets long text run onto further lines instead of being cut off.
            var style_label_02 = new Style(typeof(CYVIVANLabel))
            {
                Setters =
                {
                    new Setter{ Property = CYVIVANLabel.TextColorProperty, Value = ("#B0B0B0")},
                    new Setter { Property = CYVIVANLabel.FlowDirectionProperty, Value = (FlowDirection)Enum.Parse(typeof(FlowDirection), "LeftToRight") },
                    new Setter { Property =  CYVIVANLabel.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter { Property = CYVIVANLabel.VerticalTextAlignmentProperty, Value = (TextAlignment)Enum.Parse(typeof(TextAlignment), "Center") },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                    new Setter { Property = CYVIVANLabel.FontSizeProperty, Value = Device.GetNamedSize(((NamedSize)Enum.Parse(typeof(NamedSize), "Small")), typeof(CYVIVANLabel)) },
                    new Setter {Property = CYVIVANLabel.HorizontalOptionsProperty,Value = LayoutOptions.Center},
                    new Setter { Property = CYVIVANLabel.HorizontalTextAlignmentProperty, Value = (TextAlignment)Enum.Parse(typeof(TextAlignment), "Center") },
                }
            };

            // Anything that looks up these styles must use exactly these key strings; a renamed
            // key leaves the old name unresolved.
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Add("defaultLayoutStyle", style_stackLayout);

            resourceDictionary.Add("secondaryButtonStyle", style_button);

            resourceDictionary.Add("LightBackgroundTertiaryLargeLabelStyle", style_label_01);

            resourceDictionary.Add("LightBackgroundSecondarySmallLabelStyle", style_label_02);

            // White text colour of the pages shown before the style settings are synced.
            resourceDictionary.Add("lightSecondaryBackgroundColor", "#FFFFFF");

            return resourceDictionary;


        }
    }
}
