/*
 * Revalidates a checkbox list each time it raises its custom focus or checked-changed event, and
 * exposes the outcome through two read-only bindable properties. IsNotValid is true when a rule
 * fails, and ValidationError then holds that rule's message; the message is cleared once every
 * rule passes.
 */
using System;
using TalmeDor.UK.CustomControls;
using Xamarin.Forms;

namespace TalmeDor.UK
{
	public class MultiSelectValidationBehavior : Behavior<CYVIVANCheckBoxList>
	{
		/// <summary>
		/// Defaults to true, so the list counts as invalid until its first focus or check change
		/// triggers validation.
		/// </summary>
		static readonly BindablePropertyKey IsNotValidPropertyKey = BindableProperty.CreateReadOnly("IsNotValid", typeof(bool), typeof(MultiSelectValidationBehavior), true);
		public static readonly BindableProperty IsNotValidProperty = IsNotValidPropertyKey.BindableProperty;

		static readonly BindablePropertyKey ValidationErrorPropertyKey = BindableProperty.CreateReadOnly("ValidationError", typeof(string), typeof(MultiSelectValidationBehavior), string.Empty);
		public static readonly BindableProperty ValidationErrorProperty = ValidationErrorPropertyKey.BindableProperty;

		public bool IsNotValid
		{
			get { return (bool)GetValue(IsNotValidProperty); }
			private set { SetValue(IsNotValidPropertyKey, value); }
		}

		public string ValidationError
		{
			get { return (string)GetValue(ValidationErrorProperty); }
			private set { SetValue(ValidationErrorPropertyKey, value); }
		}

		protected override void OnAttachedTo(CYVIVANCheckBoxList multiSelect)
		{
			multiSelect.CustomFocused += OnMultiSelectFocused;
			multiSelect.OnCheckedChangedCustom += OnMultiSelectCheckedChangedCustom;
			base.OnAttachedTo(multiSelect);
		}

		protected override void OnDetachingFrom(CYVIVANCheckBoxList multiSelect)
		{
			multiSelect.CustomFocused -= OnMultiSelectFocused;
			multiSelect.OnCheckedChangedCustom -= OnMultiSelectCheckedChangedCustom;
			base.OnDetachingFrom(multiSelect);
		}
		void OnMultiSelectFocused(object sender, FocusEventArgs e)
		{
			ValidateControl(sender);
		}
		void OnMultiSelectCheckedChangedCustom(object sender, System.EventArgs e)
		{
			ValidateControl(sender);
		}
		void ValidateControl(object sender)
		{
			// The helper returns true on failure and writes ValidationError itself, so only the
			// success path needs clearing here.
			IsNotValid = ValidateControl((CYVIVANCheckBoxList)sender);
			if (!IsNotValid)
			{
				ValidationError = string.Empty;
			}
		}

		/// <summary>
		/// Checks the rules in list order and stops at the first failure; an empty rule list yields
		/// false, meaning valid.
		/// </summary>
		bool ValidateControl(CYVIVANCheckBoxList checkBoxList)
		{
			var returnVal = false;

			for (int i = 0; i < checkBoxList.Validations.Count; i++)
			{
				switch (checkBoxList.Validations[i].Key)
				{
					case Utilities.Enums.ValidationType.IsRequired:
						returnVal = checkBoxList.SelectedIndexValues.Count < 1;
						break;

					case Utilities.Enums.ValidationType.ValidationRange:
						// Range is read as "min-max": with "1-3", zero selections fail because 0 <
						// 1 and four fail because 4 > 3.
						var range = checkBoxList.Range.Split('-');
						returnVal = checkBoxList.SelectedIndexValues.Count < Convert.ToInt32(range[0]) || checkBoxList.SelectedIndexValues.Count > Convert.ToInt32(range[1]);
						break;

					default:
						// Rule kinds other than these two never fail.
						returnVal = false;
						break;
				}

				if (returnVal)
				{
					ValidationError = checkBoxList.Validations[i].Value;
					return returnVal;
				}
			}

			return returnVal;
		}
	}
}
