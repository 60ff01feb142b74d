using System;
using System.Collections.Generic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// CYVIVAN Advance Numeric Entry control.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.CYVIVANBaseAdvanceContentView" />
    public class CYVIVANAdvanceNumericEntry : CYVIVANBaseAdvanceContentView
    {
        #region Public Event

        /// <summary>
        /// Occurs when On Text Changed.
        /// </summary>
        public event EventHandler<EventArgs> OnTextChanged;
        #endregion

        #region Fields

        /// <summary>
        /// The text property
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create
        ("Text",
            typeof(string),
            typeof(CYVIVANAdvanceNumericEntry),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The main layout
        /// </summary>
        private Grid _mainLayout;

        /// <summary>
        /// The CYVIVAN entry
        /// </summary>
        private CYVIVANNumericEntry _cyvivanEntry;

        /// <summary>
        /// The header label
        /// </summary>
        private CYVIVANLabel _headerLabel;

        /// <summary>
        /// The error label
        /// </summary>
        private CYVIVANLabel _errorLabel;

        /// <summary>
        /// The numeric validator
        /// </summary>
        private NumberEntryValidationBehavior _numericValidator;

        /// <summary>
        /// if set to <c>false</c> [this._is button click].
        /// </summary>
        private bool _isButtonClick;

        /// <summary>
        /// indicates the _has header.
        /// </summary>
        private bool _hasHeader = true;

        /// <summary>
        /// indicates the _is required validation.
        /// </summary>
        private bool _isRequiredValidation;

        /// <summary>
        /// indicates the _is masked format.
        /// </summary>
        private bool _isMaskedFormat;

        /// <summary>
        /// indicates the _is height infeet.
        /// </summary>
        private bool _isHeightInfeet;

        /// <summary>
        /// Flag for entry is editable or not
        /// </summary>
        private bool _isEditable = true;

        /// <summary>
        /// indecates the isValidRange
        /// </summary>
        private bool _isValidRange = false;

        /// <summary>
        /// indecates the IsPhoneNumber
        /// </summary>
        private bool _isPhoneNumber = false;
        #endregion

        #region Public Property

        /// <summary>
        /// Gets or sets a value indicating whether this instance is masked formate.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is masked formate; otherwise, <c>false</c>.
        /// </value>
        public bool IsMaskedFormate
        {
            get { return _isMaskedFormat; }
            set { _isMaskedFormat = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is phone number.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is phone number; otherwise, <c>false</c>.
        /// </value>
        public bool IsPhoneNumber
        {
            get { return _isPhoneNumber; }
            set { _isPhoneNumber = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is height infeet.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is height infeet; otherwise, <c>false</c>.
        /// </value>
        public bool IsHeightInfeet
        {
            get { return _isHeightInfeet; }
            set { _isHeightInfeet = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CYVIVANAdvanceNumericEntry"/> class.
        /// </summary>
        public CYVIVANAdvanceNumericEntry()
        {
            // The validator is created first so the error label can bind to its ValidationError
            // and ApplyResourceValue can attach it as a behavior.
            _numericValidator = new NumberEntryValidationBehavior();

            // RegexPattern and Text are still unset here, so the entry starts with their defaults;
            // a RegexPattern given later, with HasRegex, is applied in ApplyResourceValue.
            _cyvivanEntry = new CYVIVANNumericEntry
            { 
                Pattern = RegexPattern,
                Keyboard = Keyboard.Numeric,
                Style = (Style)Application.Current.Resources["secondaryNumericEntryStyle"],
                Text = Text
            };

            // Binds this control's Text to the entry's raw Text, while the Text property getter
            // may return the unformatted value instead.
            SetBinding(TextProperty, new Binding { Source = _cyvivanEntry, Path = "Text" });
            // The handler only forwards the event, so subscribers receive the inner entry as
            // sender.
            _cyvivanEntry.TextChanged += this.OnTextCanged;

            _errorLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };

            _errorLabel.SetBinding(Label.TextProperty, new Binding { Source = _numericValidator, Path = "ValidationError" });

            _mainLayout = new Grid
            {
                Margin = new Thickness(0, 0, 0, Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"])),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Rows: header (0), entry (1), error label (2).
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            _mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            _mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            // The entry joins the grid only on the "Renderer" property change.
            _mainLayout.Children.Add(_errorLabel, 0, 2);
            Content = _mainLayout;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                // Phone numbers are returned without their mask characters, so bound callers see
                // digits only.
                return _isPhoneNumber ? _cyvivanEntry?.UnFormatedText : _cyvivanEntry?.Text;
            }

            set
            {
                // Mask formatting is applied only when the value is a phone number, is not blank
                // and the resource data is loaded; otherwise the value is stored as given.
                if (_isPhoneNumber && !string.IsNullOrWhiteSpace(value) && _cyvivanEntry != null && _resourceData != null)
                {
                    if (_resourceData.RegularExpression != null)
                    {
                        _cyvivanEntry.Mask = _resourceData.RegularExpression;
                        // Inserts a '-' wherever the mask has one, shifting later digits right.
                        // For example, a mask "###-###" turns "123456" into "123-456". The mask's
                        // last character is never checked, and a dash is inserted only while the
                        // value is longer than its index.
                        for (int maskIndex = 0; maskIndex < _cyvivanEntry.Mask.Length - 1; maskIndex++)
                        {
                            if (_cyvivanEntry.Mask[maskIndex] == '-')
                            {
                                if (value.Length > maskIndex)
                                {
                                    value = value.Insert(maskIndex, "-");
                                }
                            }
                        }

                        _cyvivanEntry.Text = value;
                    }
                    else
                    {
                        _cyvivanEntry.Text = value;
                    }
                }
                else
                {
                    // Guards against assignments made before the entry exists; they are dropped
                    // silently.
                    if (_cyvivanEntry != null)
                    {
                        _cyvivanEntry.Text = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is required validation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is required validation]; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequiredValidation
        {
            // Only adds the " *" header marker; it does not by itself add a Required rule.
            get { return _isRequiredValidation; }
            set { _isRequiredValidation = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [has header].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [has header]; otherwise, <c>false</c>.
        /// </value>
        public bool HasHeader
        {
            get { return _hasHeader; }
            set { _hasHeader = value; }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Sets the password value.
        /// </summary>
        /// <value>
        /// The password value.
        /// </value>
        public bool IsPasswordValue
        {
            set
            {
                // No null check: this setter throws if used before the entry exists.
                _cyvivanEntry.IsPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the SVG path.
        /// </summary>
        /// <value>
        /// The SVG path.
        /// </value>
        public string SvgPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is valid range validation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is valid range validation]; otherwise, <c>false</c>.
        /// </value>
        public bool IsValidRangeValidation
        {
            get { return _isValidRange; }
            set
            {
                // Can only be switched on; assigning false leaves the flag as it is.
                if (value)
                {
                    _isValidRange = value;
                }
            }
        }

        /// <summary>
        /// Sets a value indicating whether [is enable numeric entry].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable numeric entry]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableNumericEntry
        {
            set
            {
                // Only disabling takes effect; true never re-enables the entry.
                if (_cyvivanEntry != null && !value)
                {
                    _cyvivanEntry.IsEnabled = value;
                    _cyvivanEntry.TextColor = Color.FromHex(Application.Current.Resources["lightBackgroundSeparatorColorString"].ToString());
                }
            }
        }
        #endregion

        #region Implementation of Regex

        /// <summary>
        /// Gets or sets a value indicating whether this instance has regex.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has regex; otherwise, <c>false</c>.
        /// </value>
        public bool HasRegex { get; set; }

        /// <summary>
        /// Gets or sets the regex pattern.
        /// </summary>
        /// <value>
        /// The regex pattern.
        /// </value>
        public string RegexPattern { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is decimal.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is decimal; otherwise, <c>false</c>.
        /// </value>
        public bool IsDecimal
        {
            // Forwarded to the entry, so this needs the constructor to have run.
            get { return _cyvivanEntry.IsDecimal; }
            set { _cyvivanEntry.IsDecimal = value; }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Validates the control.
        /// </summary>
        /// <param name="isButtonClick">if set to <c>true</c> [is button click].</param>
        public void ValidateControl(bool isButtonClick = false)
        {
            // Latches the button-click flag: after one submit attempt, errors stay visible on
            // every later validation.
            if (!_isButtonClick)
            {
                _isButtonClick = isButtonClick;
            }

            // If no rules were attached, IsValid is not bound to the validator and is forced to
            // true just below.
            _numericValidator.ValidateControl(_cyvivanEntry);
            if (_cyvivanEntry.Validations.Count == 0)
            {
                this.IsValid = true;
            }

            if (IsValid)
            {
                if (_errorLabel != null)
                {
                    _errorLabel.IsVisible = false;
                    _errorLabel.HeightRequest = 0;
                }
            }
            else if (!IsValid && _isButtonClick && _errorLabel != null)
            {
                // -1 clears the explicit height left at 0 by the valid branch so the label can
                // size to its text.
                _errorLabel.IsVisible = true;
                _errorLabel.HeightRequest = -1;
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "Text":
                    // Any text change, typed or bound, validates immediately; errors stay hidden
                    // until a submit has been attempted.
                    this.ValidateControl();
                    break;
                case "Renderer":
                    // SvgPath is not used here; the numeric entry is always placed alone in row 1.
                    _mainLayout.Children.Add(_cyvivanEntry, 0, 1);
                    break;
            }
        }
        #endregion 

        #region Protected Method

        /// <summary>
        /// Applies the resource value.
        /// </summary>
        protected override void ApplyResourceValue()
        {
            this._cyvivanEntry.ClassId = _resourceData.ResourceValue;
            if (_resourceData.IsRequired)
            {
                this._cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, GetResourceValueByKey("IsRequiredKey")));
            }

            if (_resourceData.IsDisabled)
            {
                this._cyvivanEntry.IsEnabled = false;
            }

            // Range validation needs both MinimumValue and MaximumValue, since .Value throws if
            // either is null, and IsValidRangeValidation must be set before this runs. Example:
            // min 40 and max 300 give Range "40-300".
            if (this._isValidRange)
            {
                this._cyvivanEntry.Range = $"{_resourceData.MinimumValue.Value.ToString()}-{_resourceData.MaximumValue.Value.ToString()}";
                this._cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRange, this.GetResourceValueByKey("MinimumValueKey")));
            }
            else if (_resourceData.MaximumValue != null)
            {
                // Without range validation the maximum becomes a numeric ceiling instead of a
                // validation rule.
                this._cyvivanEntry.StyleId = Convert.ToString(_resourceData.MinimumValue);
                this._cyvivanEntry.NumberMaxValue = _resourceData.MaximumValue.Value;
            }

            if (_resourceData.MinimumValue != null)
            {
                // When a minimum is present this overwrites the StyleId set in the branch above;
                // the Length rule reads it as the threshold.
                this._cyvivanEntry.StyleId = Convert.ToString(_resourceData.MinimumValue.Value);
                if (_isPhoneNumber)
                {
                    // For phone numbers Range holds a marker string instead of a min-max pair,
                    // which the validator can use to tell this case apart.
                    _cyvivanEntry.Range = "LengthValidation";
                }
                this._cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, GetResourceValueByKey("MinimumValueKey")));
            }

            // A resource regular expression takes precedence over the RegexPattern set on the
            // control, which applies when HasRegex is set.
            if (!string.IsNullOrWhiteSpace(_resourceData.RegularExpression) || (HasRegex && !string.IsNullOrWhiteSpace(RegexPattern)))
            {
                // In masked format the expression becomes the input mask only and no Regex rule is
                // added; the Text setter reads the same expression as a mask.
                if (this.IsMaskedFormate)
                {
                    this._cyvivanEntry.Mask = _resourceData.RegularExpression;
                }
                else
                {
                    this._cyvivanEntry.Pattern = string.IsNullOrWhiteSpace(_resourceData.RegularExpression) ? RegexPattern : _resourceData.RegularExpression;
                    this._cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, GetResourceValueByKey("RegxKey")));
                }
            }

            // The validator and the IsValid binding are attached only if at least one rule exists.
            if (this._cyvivanEntry.Validations.Count > 0)
            {
                SetBinding(IsValidProperty, new Binding { Source = _numericValidator, Path = "IsValid" });
                this._cyvivanEntry.Behaviors.Add(_numericValidator);
            }

            // The placeholder is set after the rules here, unlike the text entry; RenderHeader
            // needs the required flags already final.
            this._cyvivanEntry.Placeholder = _resourceData.ResourceValue;
            this.RenderHeader();
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Renders the header.
        /// </summary>
        private void RenderHeader()
        {
            if (HasHeader)
            {
                // The top margin depends on the platform, so the header is spaced only where
                // GetPlatformSpecificValue returns a non-zero value.
                _headerLabel = new CYVIVANLabel() { Style = (Style)Application.Current.Resources["fieldHeaderStyle"], Margin = new Thickness(0, GenericMethods.GetPlatformSpecificValue(5, 0, 0) , 0, 0) };
                _mainLayout?.Children.Add(_headerLabel, 0, 0);
                Grid.SetColumnSpan(_headerLabel, 2);

                FormattedString formattedString = new FormattedString();
                formattedString.Spans.Add(new Span { Text = _resourceData.ResourceValue });
                formattedString.Spans.Add(new Span
                {
                    TextColor = Color.FromHex(Application.Current.Resources["LightBackgroundErrorTextColorString"].ToString()),
                    Text = _resourceData.IsRequired || _isRequiredValidation ? " *" : ""
                });
                _headerLabel.FormattedText = formattedString;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void OnTextCanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged?.Invoke(sender, e);
        }
        #endregion
    }
}
