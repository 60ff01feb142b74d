/*
 * Renders a single-choice question as a titled list of radio buttons labeled with each option's
 * DisplayText and reports the chosen option's Value under the question name. RenderControl keeps
 * the option list so that GetControlNameAndValue can turn the selected position back into a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicSingleSelectText : IDynamicPageControl
    {
        CYVIVANRadioTextList _singleSelect;
        string _controlName;
        List<OptionSelectModel> _listValues;

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            _listValues = control.OptionSelectList;
            // Items come from DisplayText in option order; the preset selection is the first
            // option with IsSelected, or -1 for none. Width uses the stored ScreenWidth
            // preference, 0 if absent.
            _singleSelect = new CYVIVANRadioTextList(Xamarin.Essentials.Preferences.Get("ScreenWidth", 0d))
            {
                RadioButtonStyle = (Style)App.Current.Resources["zenlaFenRadioButtonStyle"],
                TitleLabelStyle = (Style)App.Current.Resources["LightBackgroundSecondaryMediumLeftLabelStyle"],
                Title = control.Text,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                ItemsSource = _listValues.Select(x => x.DisplayText),
                SelectedIndex = _listValues.FindIndex(x => x.IsSelected),
                Validations = new DynamicValidations().AddValidations(control),
                IsEnabled = !control.IsReadOnly
            };

            // With any validations, the list is wrapped in the single-select behavior, and that
            // returned view goes on the page instead.
            if (_singleSelect.Validations.Count > 0)
            {
                View singleSelectView = _singleSelect;
                return new DynamicValidations().ApplyBehavior(ref singleSelectView, new SingleSelectValidationBehavior(), null);
            }

            return _singleSelect;
        }

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // Index i in the radio list is option i in _listValues, e.g. choosing the second
            // button returns _listValues[1].Value. With no choice, the name is still returned with
            // an empty value.
            if (_singleSelect != null && _singleSelect.SelectedIndex != -1)
            {
                return new KeyValuePair<string, string>(_controlName, _listValues.ElementAt(_singleSelect.SelectedIndex).Value);
            }
            return new KeyValuePair<string, string>(_controlName, string.Empty);
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
