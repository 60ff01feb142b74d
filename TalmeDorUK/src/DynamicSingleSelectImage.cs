/*
 * Renders a single-choice question whose options are shown as images and reports the chosen
 * option's Value under the question name. The option list is kept from RenderControl so that the
 * selected position in the image list can be mapped back to an option.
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
    public class DynamicSingleSelectImage : IDynamicPageControl
    {
        CYVIVANRadioImageList _singleSelect;
        string _controlName;
        List<OptionSelectModel> _listValues;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // SelectedIndex is a position in ItemsSource, which was built from _listValues in the
            // same order, so the same index finds the option. A value of -1 means nothing was
            // chosen and yields an empty value with the name still set.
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

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            _listValues = control.OptionSelectList;

            // FindIndex gives the first option marked IsSelected, or -1 when none is, which leaves
            // the list with no selection.
            _singleSelect = new CYVIVANRadioImageList(Xamarin.Essentials.Preferences.Get("ScreenWidth", 0d))
            {
                RadioButtonStyle = (Style)App.Current.Resources["zenlaFenRadioImageStyle"],
                TitleLabelStyle = (Style)App.Current.Resources["LightBackgroundSecondaryMediumLeftLabelStyle"],
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                ItemsSource = _listValues.Select(x => x.ImageValue),
                SelectedIndex = _listValues.FindIndex(x => x.IsSelected),
                Validations = new DynamicValidations().AddValidations(control),
                IsEnabled = !control.IsReadOnly
            };

            // Only questions with validations get wrapped in the single-select behavior; the
            // returned view replaces the list on the page.
            if (_singleSelect.Validations.Count > 0)
            {
                View singleSelectView = _singleSelect;
                return new DynamicValidations().ApplyBehavior(ref singleSelectView, new SingleSelectValidationBehavior(), null);
            }

            return _singleSelect;
        }
    }
}
