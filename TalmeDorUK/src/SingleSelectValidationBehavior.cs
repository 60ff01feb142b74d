/*
 * Validates a single-choice radio list whenever it raises its custom focus event or its selection
 * changes. The result is exposed as the read-only bindable properties IsNotValid and
 * ValidationError, so UI bindings can show the error. Their keys are private, so only this
 * behavior can write them. Of the rule types, only IsRequired can fail here.
 */
using System;
using System.Linq;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class SingleSelectValidationBehavior : Behavior<CYVIVANRadioTextList>
    {
        private static readonly BindablePropertyKey IsNotValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsNotValid), typeof(bool), typeof(SingleSelectValidationBehavior), true);

        public static readonly BindableProperty IsNotValidProperty = IsNotValidPropertyKey.BindableProperty;

        public bool IsNotValid
        {
            get => (bool)GetValue(IsNotValidProperty);
            private set => SetValue(IsNotValidPropertyKey, value);
        }

        private static readonly BindablePropertyKey ValidationErrorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ValidationError), typeof(string), typeof(SingleSelectValidationBehavior), string.Empty);

        public static readonly BindableProperty ValidationErrorProperty = ValidationErrorPropertyKey.BindableProperty;

        public string ValidationError
        {
            get => (string)GetValue(ValidationErrorProperty);
            private set => SetValue(ValidationErrorPropertyKey, value);
        }

        protected override void OnAttachedTo(CYVIVANRadioTextList singleSelect)
        {
            // Subscribing to both events means the list is checked when entered and whenever the
            // choice changes. OnDetachingFrom removes the same handlers.
            singleSelect.CustomFocused += OnSingleSelectFocused;
            singleSelect.OnSelectionChanged += OnSingleSelectSelectionChanged;

            base.OnAttachedTo(singleSelect);
        }

        protected override void OnDetachingFrom(CYVIVANRadioTextList singleSelect)
        {
            singleSelect.CustomFocused -= OnSingleSelectFocused;
            singleSelect.OnSelectionChanged -= OnSingleSelectSelectionChanged;

            base.OnDetachingFrom(singleSelect);
        }

        void OnSingleSelectFocused(object sender, FocusEventArgs e)
        {
            ValidateControl(sender);
        }

        void OnSingleSelectSelectionChanged(object sender, EventArgs e)
        {
            ValidateControl(sender);
        }

        void ValidateControl(object sender)
        {
            // On failure, the inner method has already stored the failing rule's message. The
            // error text is cleared only on success.
            IsNotValid = ValidateControl((CYVIVANRadioTextList)sender);

            if (!IsNotValid)
            {
                ValidationError = string.Empty;
            }
        }

        private bool ValidateControl(CYVIVANRadioTextList radioList)
        {
            // Rules are checked in the order the Validations collection enumerates them, and the
            // first failing rule sets its message and stops the loop. For example, a validation
            // list {IsRequired: "Pick one"} with SelectedIndex -1 yields true and ValidationError
            // "Pick one". An empty collection yields false, meaning valid.
            bool validationResult = false;
            for (int i = 0; i < radioList.Validations.Count; i++)
            {
                if (radioList.Validations.ToList()[i].Key == Enums.ValidationType.IsRequired)
                {
                    // A SelectedIndex of -1 means nothing is chosen, which fails the required
                    // rule.
                    validationResult = radioList.SelectedIndex == -1;
                }
                else
                {
                    validationResult = false;
                }

                if (validationResult)
                {
                    ValidationError = radioList.Validations.ToList()[i].Value;
                    return validationResult;
                }
            }
            return validationResult;
        }
    }
}
