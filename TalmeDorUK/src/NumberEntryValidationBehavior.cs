/*
 * Validates a numeric entry against its ordered list of rules (required, minimum, regex pattern,
 * numeric range) and publishes the result through the IsValid and ValidationError bindable
 * properties, alongside a settable ValidationErrorColor. Validation runs when a caller invokes the
 * public ValidateControl with the entry as sender. The first failing rule sets a message built
 * from the entry's ClassId, StyleId or range bounds, and that failure stops the check. The
 * required flag and the split range persist in fields between rules and between calls, so later
 * rules depend on what the IsRequired rule last saw.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using System.Globalization;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK
{
	public class NumberEntryValidationBehavior : Behavior<CYVIVANNumericEntry>
	{
		/// <summary>
		/// Set only by the IsRequired rule; later rules read it to let blank text pass and to
		/// choose how the error message is built.
		/// </summary>
		public bool _isRequiredfield;
		/// <summary>
		/// Bounds from Range split on '-', kept across calls for formatting range messages.
		/// </summary>
		string[] _rangeValidationText;
		readonly BindableProperty ValidationErrorColorPropertyKey = BindableProperty.Create("ValidationErrorColor",
																	typeof(Color),
																	typeof(EntryValidationBehavior),
																	Color.Transparent, BindingMode.OneWay);

		readonly BindableProperty IsValidPropertyKey = BindableProperty.Create("IsValid"
																		, typeof(bool)
																		, typeof(EntryValidationBehavior)
																		, true
																		, BindingMode.TwoWay);

		readonly BindableProperty ValidationErrorPropertyKey = BindableProperty.Create("ValidationError"
																				   , typeof(string)
																				   , typeof(EntryValidationBehavior)
																				   , string.Empty, BindingMode.OneWay);
		public bool IsValid
		{
			get
			{
				return (bool)GetValue(IsValidPropertyKey);
			}
			private set
			{
				SetValue(IsValidPropertyKey, value);
			}
		}
		public string ValidationError
		{
			get { return (string)GetValue(ValidationErrorPropertyKey); }
			set { SetValue(ValidationErrorPropertyKey, value); }
		}
		public Color ValidationErrorColor
		{
			get
			{
				return (Color)GetValue(ValidationErrorColorPropertyKey);

			}
			set
			{
				SetValue(ValidationErrorColorPropertyKey, value);
			}
		}
		bool _isPhoneNUmber;
		protected override void OnAttachedTo(CYVIVANNumericEntry entry)
		{
			base.OnAttachedTo(entry);
		}
		protected override void OnDetachingFrom(CYVIVANNumericEntry entry)
		{
			base.OnDetachingFrom(entry);
		}
		/// <summary>
		/// Commas are turned into dots and the text is parsed as en-US with only a decimal point
		/// allowed, so "1,5" is accepted as 1.5 while "1a" or "-2" make the entry revert to its
		/// previous text.
		/// </summary>
		void OnEntryTextChanged(object sender, TextChangedEventArgs args)
		{
			Entry entry = sender as Entry;
			double outvalue;
			if (entry.Keyboard == Keyboard.Numeric && !string.IsNullOrWhiteSpace(args.NewTextValue))
			{
				if (!double.TryParse(entry.Text.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.GetCultureInfo("en-US"), out outvalue))
				{
					entry.Text = args.OldTextValue;
					return;
				}
			}
		}
		public void ValidateControl(object sender)
		{
			IsValid = ValidateControl((CYVIVANNumericEntry)sender);
			if (IsValid)
			{
				ValidationError = string.Empty;
			}
		}
		/// <summary>
		/// Returns true when valid, the opposite sense of the checkbox behavior; each passing rule
		/// clears ValidationError, and the first failing one sets it and ends the loop.
		/// </summary>
		bool ValidateControl(CYVIVANNumericEntry entry)
		{
			var returnVal = false;
			if (!string.IsNullOrWhiteSpace(entry.Range))
			{
				_rangeValidationText = entry.Range?.Split('-');
			}
			var text = entry.Text;
			if (entry.Validations.Count > 0)
			{
				for (int i = 0; i < entry.Validations.Count; i++)
				{
					switch (entry.Validations[i].Key)
					{
						case Utilities.Enums.ValidationType.IsRequired:
							returnVal = !string.IsNullOrWhiteSpace(text);
							if (returnVal)
							{
								_isRequiredfield = false;
							}
							else
							{
								_isRequiredfield = true;
							}
							break;

						case Utilities.Enums.ValidationType.MinimumLength:

							// StyleId holds the minimum: with "LengthValidation" as Range it is a
							// character count for the trimmed unformatted text, otherwise a
							// numeric floor, so StyleId "10" rejects "9,5" because 9.5 < 10.
							if (!string.IsNullOrWhiteSpace(entry.Text))
							{
								var culture = CultureInfo.GetCultureInfo("en-US");
								_rangeValidationText = entry.Range?.Split('-');
								try
								{
									if (!entry.Text.Contains('-'))
									{
										if (entry.Range == "LengthValidation")
										{
											returnVal = entry.UnFormatedText?.Trim().Length >= Convert.ToDouble(entry.StyleId, culture);
											// This break leaves only the switch, so the digit
											// check below is skipped.
											break;
										}
										if (text.Any(char.IsDigit))
										{
											returnVal = !(Convert.ToDouble(entry.Text.Replace(',', '.'), culture) < Convert.ToDouble(entry.StyleId, culture));
										}
									}
									else
									{
										returnVal = false;
									}
								}
								catch (Exception)
								{
								}
							}
							else
							{
								// Blank text passes unless IsRequired has marked the field as
								// required.
								if (!_isRequiredfield)
								{
									returnVal = true;
								}
							}
							break;

						case Utilities.Enums.ValidationType.ValidationRegxString:
							try
							{
								if (!string.IsNullOrWhiteSpace(text))
								{
									returnVal = Regex.Match(text, entry.Pattern).Success;
								}
								else
								{
									if (!_isRequiredfield)
									{
										returnVal = true;
									}
								}
							}
							catch (RegexMatchTimeoutException)
							{
								// A pattern match that times out counts as a failure.
								returnVal = false;
							}
							break;

						case Utilities.Enums.ValidationType.ValidationRange:
							if(!string.IsNullOrWhiteSpace(entry.Text))
							{
								var culture1 = CultureInfo.GetCultureInfo("en-US");
								_rangeValidationText = entry.Range?.Split('-');
								try
								{
									// Any '-' in the text, such as a negative number, fails the
									// range; otherwise with Range "5-20" the text "12,5" passes as
									// 12.5 and "25" fails.
									if (!entry.Text.Contains('-'))
									{
										if (text.Any(char.IsDigit))
										{
											var number = Convert.ToDouble(text.Replace(',', '.'), culture1);
											returnVal = number >= Convert.ToDouble(_rangeValidationText[0], culture1) && (number <= Convert.ToDouble(_rangeValidationText[1], culture1));
										}
									}
									else
									{
										returnVal = false;
									}
								}
								catch (Exception)
								{
								}
							}
							else
							{
								if(!_isRequiredfield)
								{
									returnVal = true;
								}
							}
							break;
						default:
							returnVal = true;
							break;
					}
					// Fields not flagged as required fill placeholders by Replace; flagged ones
					// use string.Format for range messages.
					if (!returnVal)
					{
						if (!_isRequiredfield)
						{
							var phoneErrorMsg = string.Empty;
							if (entry.Validations[i].Key == Utilities.Enums.ValidationType.ValidationRange)
							{
								if (entry.Validations.Any(x => x.Key == Utilities.Enums.ValidationType.IfHasValue) && string.IsNullOrWhiteSpace(entry.Text))
								{
									returnVal = true;
								}
								else
								{
									// Here {0} and {1} become the range bounds. In the MinimumLength
									// branch below, {0} is ClassId and {1} is StyleId with a
									// leading space.
									ValidationError = entry.Validations[i].Value.Replace("{0}", _rangeValidationText?[0]).Replace("{1}", _rangeValidationText?[1]);
								}
							}
							else if (entry.Validations[i].Key == Utilities.Enums.ValidationType.MinimumLength)
							{
								phoneErrorMsg = " " + entry.StyleId;
								ValidationError = entry.Validations[i].Value.Replace("{0}", entry.ClassId).Replace("{1}", phoneErrorMsg);
							}
							else
							{
								ValidationError = entry.Validations[i].Value.Replace("{0}", entry.ClassId);
							}
						}
						else
						{
							if (entry.Validations[i].Key == Utilities.Enums.ValidationType.ValidationRange)
							{
								// With an IfHasValue rule present, blank text turns this failure
								// into success, and the return below then ends the check with the
								// remaining rules unevaluated.
								if (entry.Validations.Any(x => x.Key == Utilities.Enums.ValidationType.IfHasValue) && string.IsNullOrWhiteSpace(entry.Text))
								{
									returnVal = true;
								}
								else
								{
									// With message "Enter {0} to {1}" and Range "5-20" this gives
									// "Enter 5 to 20".
									ValidationError = string.Format(entry.Validations[i].Value, _rangeValidationText[0], _rangeValidationText[1]);
								}


							}
							else
							{
								ValidationError = entry.Validations[i].Value.Replace("{0}", entry.ClassId);
							}
						}
						return returnVal;
					}
					else
					{
						ValidationError = string.Empty;
					}
				}

			}
			else
			{
				// An entry with no rules is always valid.
				returnVal = true;
			}
			return returnVal;
		}
	}
}
