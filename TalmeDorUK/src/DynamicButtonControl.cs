/*
 * Builds a button from a control description and reports the button's text as the control's value.
 * RenderControl must run before GetControlNameAndValue, because that method reads the name and
 * button stored during rendering.
 */
using TalmeDor.UK.CustomControls;
using System.Collections.Generic;
using TalmeDor.UK.Models;
using Xamarin.Forms;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK
{
    public class DynamicButtonControl : IDynamicPageControl
    {
        CYVIVANButton _button;
        string _controlName;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            return new KeyValuePair<string, string>(_controlName, _button.Text);
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            // The placeholder becomes the button text, so the reported value is that placeholder
            // unless something later changes Text. The command type string is converted to the
            // enum through ToEnum, with true passed.
            _button = new CYVIVANButton
            {
                Text = control.Placeholder,
                CommandType = control.CommandType.ToEnum<Enums.DButtonCommandType>(true),
                CommandParameter = control.CommandParameter,
                VerticalOptions = LayoutOptions.Start
            };
            return _button;
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new System.NotImplementedException();
        }
    }
}
