/*
 * Renders the numeric entry on Android. When an element is attached, it picks an integer or
 * decimal keyboard and styles the background as transparent, as an outlined rectangle or as a
 * focus-coloured underline. It also hooks the element's TextChanged, Focused and Unfocused events
 * and unhooks them from any element it replaces. Each text change then passes through
 * Control_TextChanged, which undoes decimal input that fails to parse or has too many decimals,
 * caps values at NumberMaxValue, or else inserts mask separators. SetKeyBoardType runs before the
 * first text change because it builds the regex the decimal check reads.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PremiumApp.Droid.CustomRenderer;
using Android.Text.Method;
using Android.Text;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Resources;
using System.ComponentModel;
using Android.Runtime;
using Android.Graphics.Drawables;
using TalmeDor.UK.Helpers;

[assembly: ExportRenderer(typeof(CYVIVANNumericEntry), typeof(PremiumApp.Droid.CustomRenderer.CYVIVANNumericEnrtyRenderer))]
namespace PremiumApp.Droid.CustomRenderer
{
    /// <summary>
    /// Class CYVIVANNumericEnrtyRenderer
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Platform.Android.EntryRenderer" />
    public class CYVIVANNumericEnrtyRenderer : EntryRenderer
    {
        #region fields
        /// <summary>
        /// The regex
        /// </summary>
        private string _regex;

        /// <summary>
        /// The positions
        /// </summary>
        IDictionary<int, char> _positions;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CYVIVANNumericEnrtyRenderer"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CYVIVANNumericEnrtyRenderer(Android.Content.Context context) : base(context)
        {
        }

        #endregion

        #region methods
        /// <summary>
        /// Method gets called when [element changed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // The base call attaches the native EditText, so Control is read only after it.
            base.OnElementChanged(e);

            // On a detach, where NewElement is null, view can be null, which the view checks below
            // allow for.
            var view = (CYVIVANNumericEntry)Element;

            if (Control != null && e.NewElement != null && e.NewElement.IsPassword)
                Control.TransformationMethod = new PasswordTransformationMethod();

            // Runs before TextChanged is hooked, so a decimal entry has its _regex built by the
            // first keystroke.
            if (view != null)
                SetKeyBoardType(view);

            // Attaching to the new element and detaching from the old one keeps a reused renderer
            // from reacting to both.
            if (Control != null && e.NewElement != null)
                e.NewElement.TextChanged += Control_TextChanged;

            if (e.OldElement != null)
                e.OldElement.TextChanged -= Control_TextChanged;

            GradientDrawable gd = new GradientDrawable();
            // Any border type other than Line starts transparent; the same drawable later gets a
            // stroke when the type is Rectangle.
            if (Control != null && Element != null && view.BorderType != "Line")
            {
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.Background = gd;
            }

            // A Line border is drawn at once in the unfocused colour, and the focus events then
            // swap its colour.
            if (e.NewElement != null && view.BorderType == "Line")
            {

                ApplyUnfocusColor(view);
                e.NewElement.Focused += NewElement_Focused;
                e.NewElement.Unfocused += NewElement_Unfocused;
            }
            if (e.OldElement != null)
            {
                e.OldElement.Focused -= NewElement_Focused;
                e.OldElement.Unfocused -= NewElement_Unfocused;
            }


            if (view != null)
            {
                if (view.HasBorder && view.BorderType == "Rectangle")
                {
                    gd.SetShape(ShapeType.Rectangle);
                    gd.SetStroke(view.BorderWidth, view.BorderColor.ToAndroid());
                    Control.SetBackground(gd);
                    // 15 dp of side padding keeps text off the stroke, e.g. 30 px each side at
                    // density 2.0; top and bottom padding stay as they were.
                    Control.SetPadding((int)DpToPixels(Context, Convert.ToSingle(15)), Control.PaddingTop, (int)DpToPixels(Context, Convert.ToSingle(15)), Control.PaddingBottom);
                }

                ApplyDisableTextColor(view);
                SetTextAlignmentWithVerticalFill(view);
                SetPlaceholderTextColor(view);
            }
            Control.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
        }


        /// <summary>
        /// Handles the <see cref="E:ElementPropertyChanged" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            CYVIVANNumericEntry entry = sender as CYVIVANNumericEntry;
        }

        /// <summary>
        /// Sets the type of the key board.
        /// </summary>
        /// <param name="cyviVanNumericEntry">The v HSNumeric entry.</param>
        private void SetKeyBoardType(CYVIVANNumericEntry cyviVanNumericEntry)
        {
            // For NumberAfterPrecision 2 the pattern is ^\d+\.\d{1,2}$: one or more digits, a
            // point, then one or two digits.
            if (cyviVanNumericEntry.IsDecimal)
            {
                _regex = @"^\d+\.\d{1," + cyviVanNumericEntry.NumberAfterPrecision + "}$";
                Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
            }
            else
            {
                // Integer entries leave _regex unset; Control_TextChanged reads it only for
                // decimal entries.
                Control.InputType = Android.Text.InputTypes.ClassNumber;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the Control control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Xamarin.Forms.TextChangedEventArgs"/> instance containing the event data.</param>
        private void Control_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            CYVIVANNumericEntry numericEntry = sender as CYVIVANNumericEntry;

            // Decimal checks run only on non-blank text, so an emptied field skips them.
            if (numericEntry.IsDecimal && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                double value = 0.0;
                // Commas become points before parsing with en-US rules and only a decimal point
                // allowed, so "1,5" reads as 1.5, while "1.2.3" or a leading minus fails and the
                // edit is undone.
                if (!double.TryParse(numericEntry.Text.Replace(',', '.'), System.Globalization.NumberStyles.AllowDecimalPoint,
                                        System.Globalization.CultureInfo.GetCultureInfo("en-US"), out value))
                {
                    // Assigning Text raises TextChanged again, so this handler re-runs on the
                    // restored value.
                    numericEntry.Text = e.OldTextValue;
                    return;
                }

                // Once a digit follows the point, the new text must match _regex: with two
                // decimals "12.34" passes but "12.345" reverts, and "12." is left alone because
                // the point is last.
                if (numericEntry.Text.Contains(".") && numericEntry.Text.IndexOf('.') != numericEntry.Text.Length - 1 &&
                     !System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue.ToString(), _regex))
                {

                    numericEntry.Text = e.OldTextValue;
                    return;
                }

            }
            // A NumberMaxValue of 0 means no upper limit; when a limit is set and text is present,
            // the mask logic below is skipped.
            if (numericEntry.NumberMaxValue != 0 && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // With a limit of 100, typing "150" restores the previous text, while "99,5" is
                // read as 99.5 and kept.
                numericEntry.Text = Convert.ToDouble(e.NewTextValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > numericEntry.NumberMaxValue ? e.OldTextValue : e.NewTextValue;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(numericEntry.Mask))
                {
                    // Any exception while masking is caught and discarded, leaving the text as
                    // typed.
                    try
                    {
                        var formattetText = numericEntry.Text;

                        // When the text fills the mask, MaxLength is pinned to the mask length,
                        // which stops further typing.
                        if (!string.IsNullOrWhiteSpace(numericEntry.Mask) && formattetText.Length == numericEntry.Mask.Length)
                        {
                            numericEntry.MaxLength = numericEntry.Mask.Length;
                        }
                        // Masking runs only on the first change or when the text grows, so
                        // deleting characters never re-inserts separators.
                        if (e.OldTextValue == null || e.OldTextValue.Length <= e.NewTextValue.Length)
                        {
                            // Each pass looks at the mask character at the last typed position and
                            // inserts any non-X character before that character. With mask "XX-XX"
                            // and text "123", mask[2] is '-', giving "12-3"; the loop then ends
                            // once i drops below the new length.
                            for (int i = numericEntry.Mask.Length; i >= formattetText.Length; i--)
                            {
                                if (numericEntry.Mask[formattetText.Length - 1] != 'X')
                                {
                                    formattetText = formattetText.Insert(formattetText.Length - 1, numericEntry.Mask[formattetText.Length - 1].ToString());
                                }
                            }
                            // For a mask with an apostrophe, this fires when the text is three
                            // characters past the apostrophe, e.g. "5' 10", with the apostrophe at
                            // index 1 and length 5.
                            if (numericEntry.Mask.Contains("'") && formattetText.Length == formattetText.IndexOf("'") + 4)
                            {
                                if (numericEntry.Text.Contains("'"))
                                {
                                    // Splitting on the space gives "5'" and "10"; any double quote
                                    // is stripped from the second part before it is read as a
                                    // number.
                                    string[] height = numericEntry.Text.Split(' ');
                                    if (!string.IsNullOrWhiteSpace(height[1]))
                                    {
                                        height[1] = height[1].Replace("\"", "");
                                        // A second part above 11 selects the previous text, so "5'
                                        // 12" is rejected while "5' 10" keeps the new text.
                                        formattetText = (Convert.ToDouble(height[1]) > 11) ? e.OldTextValue : e.NewTextValue;
                                    }
                                }
                                // Accepted text without a closing double quote gets one appended
                                // at the end.
                                if (formattetText == e.NewTextValue && !formattetText.Contains('"'))
                                {
                                    numericEntry.Text = formattetText.Insert(formattetText.Length, "\"");
                                }
                                else if (!formattetText.Contains('"'))
                                {
                                    // Rejected text without a double quote is replaced by the
                                    // previous value.
                                    numericEntry.Text = e.OldTextValue;
                                }
                            }
                            else
                            {
                                // Text without an apostrophe section takes the separator-filled
                                // result.
                                numericEntry.Text = formattetText;
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Adds the picker styles.
        /// </summary>
        /// <param name="borderColor">Color of the border.</param>
        /// <returns></returns>
        public Android.Graphics.Drawables.LayerDrawable AddPickerStyles(Android.Graphics.Color borderColor)
        {
            //Create border
            var gd1 = new ColorDrawable(borderColor);

            //Create background
            var gd2 = new ColorDrawable(Xamarin.Forms.Color.White.ToAndroid());
            //adding Both gradiants

            var layers = new Android.Graphics.Drawables.Drawable[]
            {
                gd1, gd2
            };
            // Layer 0 fills the background with the border colour, and layer 1, white, is inset 3
            // px from the bottom only, so just a 3 px strip of border colour shows as an
            // underline.
            var layerDrawable = new LayerDrawable(layers);
            layerDrawable.SetLayerInset(1, 0, 0, 0, 3);

            return layerDrawable;
        }

        /// <summary>
        /// Method applies the EntryDisableTextColor in disable mode.
        /// </summary>
        /// <param name="view">The view.</param>
        private void ApplyDisableTextColor(CYVIVANNumericEntry view)
        {
            // Only disabled entries change text colour; enabled ones keep their current colour.
            if (!view.IsEnabled)
                Control.SetTextColor(view.EntryDisableTextColor.ToAndroid());
        }

        /// <summary>
        /// DPs to pixels.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="valueInDp">The value in dp.</param>
        /// <returns></returns>
        public static float DpToPixels(Android.Content.Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            // Scales dp by the display density, e.g. 15 dp at density 2.0 gives 30 px.
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }

        /// <summary>
        /// Handles the Unfocused event of the NewElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void NewElement_Unfocused(object sender, FocusEventArgs e)
        {
            var entryView = sender as CYVIVANNumericEntry;
            // Leaving a masked field whose text has an apostrophe but no double quote appends one,
            // so a value like "5' 9" is closed even though fewer digits were typed.
            if (!string.IsNullOrWhiteSpace(entryView.Mask) && !string.IsNullOrWhiteSpace(entryView.Text))
            {
                if (entryView.Text.Contains("'") && !entryView.Text.Contains("\""))
                {
                    entryView.Text = entryView.Text.Insert(entryView.Text.Length, "\"");
                }
            }
            if (Control != null && entryView.BorderType == "Line")
            {
                // The underline colour is reapplied only when an unfocus colour differs from the
                // default Color value.
                if (entryView.EntryUnFocusColor != default(Xamarin.Forms.Color))
                {
                    ApplyUnfocusColor(entryView);
                }

            }
        }

        /// <summary>
        /// Applies the color of the unfocus.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ApplyUnfocusColor(CYVIVANNumericEntry item)
        {
            // Side padding is zeroed so the text starts at the control's edges, above the
            // full-width underline.
            Control.SetPadding(0, Control.PaddingTop, 0, Control.PaddingBottom);
            Control.Background = AddPickerStyles(item.EntryUnFocusColor.ToAndroid());
        }

        /// <summary>
        /// Handles the Focused event of the NewElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void NewElement_Focused(object sender, FocusEventArgs e)
        {

            var entryView = sender as CYVIVANNumericEntry;
            if (Control != null && entryView.BorderType == "Line")
            {
                // Only the background changes on focus; the zero side padding set by
                // ApplyUnfocusColor stays.
                if (entryView.EntryFocusColor != default(Xamarin.Forms.Color))
                {
                    Control.Background = AddPickerStyles(entryView.EntryFocusColor.ToAndroid());
                }

            }
        }

        /// <summary>
        /// Sets the text alignment with vertical fill.
        /// </summary>
        /// <param name="entry">The entry.</param>
        private void SetTextAlignmentWithVerticalFill(CYVIVANNumericEntry entry)
        {
            // Center centres both axes, while Start and End are paired with vertical centring so
            // the text sits at mid-height.
            switch (entry.XAlign)
            {
                case TextAlignment.Center:
                    Control.Gravity = Android.Views.GravityFlags.Center;
                    break;
                case TextAlignment.End:
                    Control.Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
                    break;
                case TextAlignment.Start:
                    Control.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
                    break;
            }
        }

        /// <summary>
        /// Sets the color of the placeholder text.
        /// </summary>
        /// <param name="view">The view.</param>
        private void SetPlaceholderTextColor(CYVIVANNumericEntry view)
        {
            // Color.Default means no placeholder colour was chosen, so the platform hint colour is
            // kept.
            if (Control != null && view.PlaceholderTextColor != Xamarin.Forms.Color.Default)
            {
                Control.SetHintTextColor(view.PlaceholderTextColor.ToAndroid());
            }
        }
        #endregion
    }
}
