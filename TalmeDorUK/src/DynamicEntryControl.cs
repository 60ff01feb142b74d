/*
 * Builds a text entry for one dynamic form question from a ControlModel and later reads the typed
 * answer back as a name/value pair. RenderControl must run first. It stores the control name,
 * creates the entry and decides whether the field is numeric. It returns the view to place on the
 * page: the bare entry, a grid with a unit label, or whatever the validation helper wraps around
 * them. GetControlNameAndValue then reads that same entry, so one instance serves one question.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    internal class DynamicEntryControl : IDynamicPageControl
    {
        /// <summary>
        /// Created by RenderControl; GetControlNameAndValue reads its Text, so that method needs
        /// RenderControl to have run first.
        /// </summary>
        CYVIVANEntry _entry;
        string _controlName;
        /// <summary>
        /// True only for Numeric controls; makes both the initial text and the returned answer use
        /// a dot as the decimal separator.
        /// </summary>
        bool _isNumeric;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // For numeric fields every comma becomes a dot, so "3,5" is returned as "3.5"; other
            // fields return Text unchanged, and a null Text stays null.
            return new KeyValuePair<string, string>(_controlName, _isNumeric ? _entry.Text?.Replace(',', '.') : _entry.Text);
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;

            // Style, colors and border come from application resources; the keyboard, placeholder,
            // pattern, range and validation list come from the question itself.
            _entry = new CYVIVANEntry
            {
                Style = (Style)App.Current.Resources["secondaryEntryStyle"],
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromHex(App.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Keyboard = ConvertStringToKeyboardType(control.Keyboard, control.ControlType.ToEnum<DynamicControls>(true)),
                Placeholder = control.Placeholder,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                Validations = new DynamicValidations().AddValidations(control),
                BorderColor = Color.FromHex(App.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                BorderType = "Rectangle",
                HasBorder = true,
                BorderWidth = 3,
                BorderRadius = 5f
            };
            _entry.IsEnabled = !control.IsReadOnly;
            // Numeric controls are matched by enum name against ControlType; they get decimal
            // input, centered text and half the stored screen width, which is 0 when the
            // ScreenWidth preference was never set.
            if (control.ControlType == DynamicControls.Numeric.ToString())
            {
                _isNumeric = true;
                _entry.IsDecimal = true;
                _entry.WidthRequest = 0.5 * Xamarin.Essentials.Preferences.Get("ScreenWidth", 0d);
                _entry.HorizontalOptions = LayoutOptions.Center;
                _entry.XAlign = TextAlignment.Center;
            }

            View entryParentView;

            if (!string.IsNullOrWhiteSpace(control.UnitCode))
            {
                // A unit code puts the entry and a small label holding the unit side by side in a
                // one-row grid.
                entryParentView = new Grid()
                {
                    Style = (Style)App.Current.Resources["masterPageGridStyle"],
                    VerticalOptions = LayoutOptions.Start,
                    ColumnSpacing = 5,
                    RowDefinitions = {
                        new RowDefinition {Height = GridLength.Auto}
                    }
                };
                var gridLayout = (Grid)entryParentView;
                int column = 0;
                if (control.ControlType == DynamicControls.Numeric.ToString())
                {
                    // Equal star columns on both sides center the entry (column 1) and its unit
                    // (column 2) as a pair, matching the centered numeric entry.
                    gridLayout.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                };
                    column = 1;
                }
                else
                {
                    // The entry stretches to fill column 0 and the unit label takes only the width
                    // it needs in column 1.
                    gridLayout.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Auto}
                };
                }

                gridLayout.Children.Add(_entry, column, 0);

                // The unit label always sits in the column right after the entry, whichever column
                // layout was chosen.
                gridLayout.Children.Add(new CYVIVANLabel
                {
                    Style = (Style)App.Current.Resources["LightBackgroundSecondarySmallLeftLabelStyle"],
                    Text = control.UnitCode
                }, column + 1, 0);
            }
            else
            {
                entryParentView = _entry;
            }

            if (_entry.Validations.Count > 0)
            {
                if(_entry.Validations.Exists(x => x.Key == ValidationType.ValidationRange))
                {
                    // The range is expected as "low-high"; the length limit is the upper bound's
                    // character count plus three, e.g. "0-100" gives 3 + 3 = 6.
                    _entry.MaxLength = control.ValidationRange.Split('-')[1].Length + 3;
                }
                // ApplyBehavior takes the entry by ref together with the current parent (entry or
                // grid) and returns the view that replaces it on the page.
                View entryView = _entry;
                entryParentView = new DynamicValidations().ApplyBehavior(ref entryView, new EntryValidationBehavior
                {
                    ValidationErrorColor = Color.FromHex(App.Current.Resources["LightBackgroundErrorTextColorString"].ToString())
                }, entryParentView);
            }

            // The starting text is set last, once the entry, its container and any validation
            // behavior are in place.
            _entry.Text = GetEntryTextValue(control);


            return entryParentView;
        }

        private string GetEntryTextValue(ControlModel control)
        {
            // A non-blank Text wins; otherwise the stored QuestionValue is shown.
            var result = string.IsNullOrWhiteSpace(control.Text) ? control.QuestionValue : control.Text;

            if (_isNumeric && !string.IsNullOrWhiteSpace(result))
            {
                // Commas become dots and the value is parsed with en-US rules, then written back
                // with the default ToString, which uses the current culture: "2,50" becomes 2.5
                // and shows as "2.5" under a dot-decimal culture.
                return Convert.ToDouble(result.Replace(',', '.'), CultureInfo.GetCultureInfo("en-US")).ToString();
            }

            return result;
        }


        /// <summary>
        /// Numeric questions always get the numeric keyboard, whatever keyboard name is given;
        /// otherwise the name goes through Xamarin's keyboard converter.
        /// </summary>
        Keyboard ConvertStringToKeyboardType(string keyboard, DynamicControls type)
        {
            if (type == DynamicControls.Numeric)
            {
                return Keyboard.Numeric;
            }
            if (!string.IsNullOrWhiteSpace(keyboard))
            {
                return (Keyboard)new KeyboardTypeConverter().ConvertFromInvariantString(keyboard);
            }
            return Keyboard.Default;
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
