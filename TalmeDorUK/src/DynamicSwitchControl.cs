/*
 * Renders a yes/no question as a switch and reports its state as "True" or "False" under the
 * control's name. RenderControl seeds the stored value from QuestionValue and subscribes to
 * Toggled, so the getter reflects the latest toggle. Before RenderControl runs, the getter returns
 * a null name and "False".
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicSwitchControl : IDynamicPageControl
    {
        bool switchValue;
        string _controlName;


        /// <summary>
        /// switchValue is seeded from the prefilled state and updated on Toggled.
        /// </summary>
        public KeyValuePair<string, string> GetControlNameAndValue()
        {

            return new KeyValuePair<string, string>(_controlName, switchValue.ToString());

        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            // The multi-value form returns an empty name with an empty list.
            return new KeyValuePair<string, List<string>>(string.Empty, new List<string>());
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            Switch switchControl = new Switch
            {
                Style = (Style)Application.Current.Resources["defaultToggleStyle"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };

            // QuestionValue must be an integer string: "0" turns the switch off and any other
            // integer turns it on. Text such as "true" makes Convert.ToInt32 throw
            // FormatException.
            switchControl.IsToggled = string.IsNullOrWhiteSpace(control.QuestionValue) ? false : Convert.ToBoolean(Convert.ToInt32(control.QuestionValue));
            // Copied here because IsToggled is set before the Toggled handler is attached, so that
            // handler never sees the prefilled state.
            switchValue = switchControl.IsToggled;
            switchControl.Effects.Add(new SwitchColorEffect());
            switchControl.Toggled += OnOffSwitch_Toggled;

            return switchControl;
        }

        private void OnOffSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            switchValue = e.Value;
        }
    }
}
