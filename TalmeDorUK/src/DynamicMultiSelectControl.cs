/*
 * Renders a question with several options as a list of checkboxes and reports the chosen option
 * values under the question's name. RenderControl builds one checkbox per option and seeds the
 * selected list from options already marked selected. It wraps the list in a validation behavior
 * when the question has any validations. GetControlNameAndValues reads back the list's selected
 * values; the control name travels in StyleId rather than in a separate field.
 */
using System;
using System.Collections.Generic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicMultiSelectControl : IDynamicPageControl
    {
        CYVIVANCheckBoxList _multiSelect;

        public View RenderControl(ControlModel control)
        {
            List<OptionSelectModel> listValues = control.OptionSelectList;

            // Width comes from the stored ScreenWidth preference, 0 if it was never saved.
            _multiSelect = new CYVIVANCheckBoxList(Xamarin.Essentials.Preferences.Get("ScreenWidth", 0d))
            {
                StyleId = control.Name,
                Title = control.Text,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                SelectedIndexValues = new List<string>(),
                Validations = new DynamicValidations().AddValidations(control)
            };

            var listCheckBoxes = new List<CYVIVANCheckBox>();
            for (int i = 0; i < listValues.Count; i++)
            {
                // Each checkbox carries the option's Value as its id, so selections are recorded
                // as option values rather than display text.
                CYVIVANCheckBox checkBox = new CYVIVANCheckBox
                {
                    Style = (Style)App.Current.Resources["zenlaFenCheckBoxButtonStyle"],
                    DefaultText = listValues[i].DisplayText,
                    CheckBoxId = listValues[i].Value,
                    Checked = listValues[i].IsSelected,
                    IsEnabled = !control.IsReadOnly
                };

                listCheckBoxes.Add(checkBox);
                // Pre-selected options go straight into SelectedIndexValues, which holds option
                // values, not positions, so the answer is complete even if the user changes
                // nothing.
                if (checkBox.Checked)
                {
                    _multiSelect.SelectedIndexValues.Add(checkBox.CheckBoxId);
                }
            }
            _multiSelect.ItemsSource = listCheckBoxes;

            if (_multiSelect.Validations.Count > 0)
            {
                View multiSelectView = _multiSelect;
                // ApplyBehavior gets no parent view here; the view it returns replaces the list on
                // the page.
                return new DynamicValidations().ApplyBehavior(ref multiSelectView, new MultiSelectValidationBehavior(), null);
            }

            return _multiSelect;
        }

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            throw new NotImplementedException();
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            // Returns the control's own SelectedIndexValues list, not a copy; when nothing was
            // rendered or selected, the name is empty too, so a blank answer carries no key.
            if (_multiSelect != null && _multiSelect.SelectedIndexValues.Count > 0)
            {
                return new KeyValuePair<string, List<string>>(_multiSelect.StyleId, _multiSelect.SelectedIndexValues);
            }

            return new KeyValuePair<string, List<string>>(string.Empty, new List<string>());
        }
    }
}
