/*
 * Renders a free-text question as a 200-unit-high editor inside a styled frame, and reports the
 * editor's current text as the value. RenderControl stores the name and editor that
 * GetControlNameAndValue reads, so it must run first. When validations exist, DynamicValidations
 * wraps the editor and frame with an editor validation behavior.
 */
using TalmeDor.UK.CustomControls;
using System;
using System.Collections.Generic;
using TalmeDor.UK.Models;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicEditorControl : IDynamicPageControl
    {
        CYVIVANEditor _editor;
        string _controlName;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // Returns the live editor text, so the user's edits made after rendering are included.
            return new KeyValuePair<string, string>(_controlName, _editor.Text);
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            var frame = new Frame
            {
                Style = (Style)Application.Current.Resources["dynamicFrameStyle"],
                VerticalOptions = LayoutOptions.Start,
                Margin= new Thickness(0,0,0,0)
            };

            _editor = new CYVIVANEditor
            {
                Style = (Style)Application.Current.Resources["primaryEditorFieldStyle"],
                BackgroundColor = Color.Transparent,
                HeightRequest = 200,
                Pattern = control.ValidationRegxString,
                Range = control.ValidationRange,
                Margin = new Thickness(-1, -3, 5, 5),
                Validations = new DynamicValidations().AddValidations(control)
            };

            // The control's Text wins. QuestionValue is used only when Text is null, empty or
            // whitespace.
            _editor.Text = string.IsNullOrWhiteSpace(control.Text) ? control.QuestionValue : control.Text;

            frame.Content = _editor;

            // With validations, the editor gets the behavior and the frame is passed as the
            // container. Otherwise the frame is returned as is.
            if (_editor.Validations.Count > 0)
            {
                View result = _editor;
                return new DynamicValidations().ApplyBehavior(ref result, new EditorValidationBehavior(), frame);
            }
            else
            {
                return frame;
            }
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }
    }
}
