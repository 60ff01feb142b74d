/*
 * Turns a ControlModel's validation settings into a list of rule types paired with their error
 * messages. It also attaches a validation behavior to a view and binds an error label to that
 * behavior. The dynamic controls call AddValidations when they build an input and, when the list
 * is non-empty, call ApplyBehavior to build the layout they return.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicValidations
    {
        public List<KeyValuePair<ValidationType, string>> AddValidations(ControlModel control)
        {
            var validations = new List<KeyValuePair<ValidationType, string>>();

            // Rules are added in a fixed order (required, pattern, range), each only when its
            // setting is non-blank. IsRequired passes through Convert.ToBoolean, so it must read
            // "true" or "false" in any case; other text throws FormatException.
            if (!string.IsNullOrWhiteSpace(control.IsRequired) && System.Convert.ToBoolean(control.IsRequired))
                validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, control.RequiredErrorMessage));

            if (!string.IsNullOrWhiteSpace(control.ValidationRegxString))
                validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, control.RegxErrorMessage));

            if (!string.IsNullOrWhiteSpace(control.ValidationRange))
                validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRange, control.RangeErrorMessage));

            return validations;
        }

        public View ApplyBehavior(ref View control, Behavior behavior, View controlView = null)
        {
            if (controlView == null)
                controlView = control;

            // The behavior attaches to control, while controlView (which defaults to control) is
            // what the returned layout displays. This lets a caller validate an inner picker yet
            // show the frame around it.
            control.Behaviors.Add(behavior);
            var errorLabel = new CYVIVANLabel
            {
                IsVisible = false,
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Text = string.Empty,
                HorizontalOptions = control.HorizontalOptions
            };

            // The label's visibility, text and colour track the behavior's IsNotValid,
            // ValidationError and ValidationErrorColor, so it is visible only while IsNotValid is
            // true.
            errorLabel.SetBinding(CYVIVANLabel.IsVisibleProperty, new Binding { Source = behavior, Path = "IsNotValid" });
            errorLabel.SetBinding(CYVIVANLabel.TextProperty, new Binding { Source = behavior, Path = "ValidationError" });
            errorLabel.SetBinding(CYVIVANLabel.TextColorProperty, new Binding { Source = behavior, Path = "ValidationErrorColor" });


            var stackLayout = new CYVIVANStackLayout()
            {
                Children = { controlView, errorLabel }
            };
            // IsNotValid is also bound onto the stack, so the container carries the same validity
            // state as the label.
            stackLayout.SetBinding(CYVIVANStackLayout.IsNotValidProperty, new Binding { Source = behavior, Path = "IsNotValid" });

            return stackLayout;
        }
    }
}
