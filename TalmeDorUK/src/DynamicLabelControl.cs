/*
 * Renders a read-only text label for a dynamic question and takes part in the same control
 * interface as the input controls, without contributing an answer. The label's text, font size,
 * alignment and color all come from the ControlModel, and each is applied only when given.
 */
using System;
using System.Collections.Generic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    internal class DynamicLabelControl : IDynamicPageControl
    {
        string _controlName;
        CYVIVANLabel _newLabel;

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            // Text takes precedence; a blank Text falls back to QuestionValue.
            _newLabel = new CYVIVANLabel
            {
                Style = (Style)App.Current.Resources["LightBackgroundSecondaryMediumLabelStyle"],
                Text = string.IsNullOrWhiteSpace(control.Text) ? control.QuestionValue : control.Text,
                VerticalOptions = LayoutOptions.Start
            };

            if (!string.IsNullOrWhiteSpace(control.FontSize))
            {
                // The font size name, such as "Large", is turned into a NamedSize and then into
                // the platform's point size for this label type.
                _newLabel.FontSize = Device.GetNamedSize(control.FontSize.ToString().ToEnum<NamedSize>(true), typeof(CYVIVANLabel));
            }

            if (!string.IsNullOrWhiteSpace(control.Align))
            {
                _newLabel.HorizontalTextAlignment = control.Align.ToEnum<TextAlignment>(true);
            }
            if (!string.IsNullOrWhiteSpace(control.TextColor))
            {
                // TextColor is read as a hex color string.
                _newLabel.TextColor = Color.FromHex(control.TextColor);
            }

            return _newLabel;
        }

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // A label holds no answer, so it reports an empty name and value.
            return new KeyValuePair<string, string>(string.Empty, string.Empty);
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
