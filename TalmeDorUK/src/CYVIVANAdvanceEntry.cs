using System;
using System.Collections.Generic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// CYVIVAN Advance Entry control.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.CYVIVANBaseAdvanceContentView" />
    public class CYVIVANAdvanceEntry : CYVIVANBaseAdvanceContentView
    {
        #region Public Event

        /// <summary>
        /// Occurs when On CYVIVAN Text Changed.
        /// </summary>
        public event EventHandler<EventArgs> OnCYVIVANTextChanged;
        #endregion

        #region Fields

        /// <summary>
        /// The text property
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create
        ("Text",
            typeof(string),
            typeof(CYVIVANAdvanceEntry),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The main layout
        /// </summary>
        private Grid _mainLayout;

        /// <summary>
        /// The CYVIVAN entry
        /// </summary>
        private CYVIVANEntry _cyvivanEntry;

        /// <summary>
        /// The header label
        /// </summary>
        private CYVIVANLabel _headerLabel;

        /// <summary>
        /// The error label
        /// </summary>
        private CYVIVANLabel _errorLabel;

        /// <summary>
        /// The validation error
        /// </summary>
        private EntryValidationBehavior _validationError;

        /// <summary>
        /// if set to <c>false</c> [this._is button click].
        /// </summary>
        private bool _isButtonClick;

        /// <summary>
        /// indicates the _has header.
        /// </summary>
        private bool _hasHeader = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CYVIVANAdvanceEntry"/> class.
        /// </summary>
        public CYVIVANAdvanceEntry()
        {
            // The validator is created before the entry and labels because the error label binds
            // to it and ApplyResourceValue attaches it to the entry as a behavior.
            _validationError = new EntryValidationBehavior();

            // RegexPattern and Text are read here while still unset, so both start at their
            // property defaults; a RegexPattern given later, with HasRegex, reaches the entry
            // through ApplyResourceValue.
            _cyvivanEntry = new CYVIVANEntry
			{
				Pattern = RegexPattern,
                Style = (Style)Application.Current.Resources["primaryEntryFieldStyle"],
				Text = Text
            };

            // Binds this control's Text to the inner entry's Text, so every keystroke raises a
            // "Text" property change here and triggers validation in OnPropertyChanged.
            SetBinding(TextProperty, new Binding { Source = _cyvivanEntry, Path = "Text" });
            _cyvivanEntry.TextChanged += CyvivanEntry_TextChanged;

            _errorLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };

            // The error text comes from the validator's ValidationError; this control only decides
            // whether the label is shown.
            _errorLabel.SetBinding(Label.TextProperty, new Binding { Source = _validationError, Path = "ValidationError" });

            _mainLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"]))
            };

            // Three auto-height rows: header in row 0, entry in row 1, error label in row 2.
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Column 0 takes the remaining width; column 1 sizes to content. The header spans both
            // columns.
            _mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            _mainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            // Only the error label is placed now; the entry is added on the "Renderer" property
            // change and the header in RenderHeader.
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
            // Reads straight from the inner entry rather than the bindable property, so it returns
            // null before the entry exists.
            get { return _cyvivanEntry?.Text; }
            set
            {
                _cyvivanEntry.Text = value;
            }
        }

        /// <summary>
        /// Sets the control style.
        /// </summary>
        /// <value>
        /// The control style.
        /// </value>
        public object ControlStyle
        {
            set
            {
                // Applying a style also forces the light secondary background, overriding any
                // background the style sets.
                if (_cyvivanEntry != null)
                {
                    _cyvivanEntry.Style = (Style)value;
                    _cyvivanEntry.BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString());
                }
            }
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
        /// Gets or sets the SVG path.
        /// </summary>
        /// <value>
        /// The SVG path.
        /// </value>
        public string SvgPath { get; set; }

        /// <summary>
        /// Sets a value indicating whether [is enable entry].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable entry]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableEntry
        {
            set
            {
                // Only disabling takes effect; setting true does not re-enable an entry that was
                // disabled earlier.
                if (_cyvivanEntry != null && !value)
                {
                    _cyvivanEntry.PlaceholderTextColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString());
                    _cyvivanEntry.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Sets a value indicating whether [is password value].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is password value]; otherwise, <c>false</c>.
        /// </value>
        public bool IsPasswordValue
        {
            set
            {
                // No null check: this setter throws if used before the constructor has created the
                // entry.
                _cyvivanEntry.IsPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is box entry with icon.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is box entry with icon; otherwise, <c>false</c>.
        /// </value>
        public bool IsBoxEntryWithIcon { get; set; }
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
        #endregion

        #region Protected Method

        /// <summary>
        /// Applies the resource value.
        /// </summary>
        protected override void ApplyResourceValue()
        {
            // The resource value acts as both the ClassId and the placeholder, and RenderHeader
            // reuses it as the header text.
            _cyvivanEntry.ClassId = _resourceData.ResourceValue;
            _cyvivanEntry.Placeholder = _resourceData.ResourceValue;

            if (_resourceData.IsRequired)
            {
                _cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, GetResourceValueByKey("IsRequiredKey")));
            }

            if (_resourceData.IsDisabled)
            {
                _cyvivanEntry.IsEnabled = false;
            }

            if (_resourceData.MinimumValue != null)
            {
                // The minimum length travels to the validator through StyleId; the Length rule
                // only has a threshold to check if this is set.
                _cyvivanEntry.StyleId = Convert.ToString(_resourceData.MinimumValue.Value);
                _cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, GetResourceValueByKey("MinimumValueKey")));
            }

            if (_resourceData.MaximumValue != null)
            {
                // MaximumValue is cast to int and used as a hard character limit, not as a
                // validation message.
                _cyvivanEntry.MaxLength = (int)_resourceData.MaximumValue.Value;
            }

            // A resource regular expression takes precedence over the RegexPattern set on the
            // control, which applies when HasRegex is set.
            if (!string.IsNullOrWhiteSpace(_resourceData.RegularExpression) || (HasRegex && !string.IsNullOrWhiteSpace(RegexPattern)))
            {
                _cyvivanEntry.Pattern = string.IsNullOrWhiteSpace(_resourceData.RegularExpression) ? RegexPattern : _resourceData.RegularExpression;
                _cyvivanEntry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, GetResourceValueByKey("RegxKey")));
            }

            // The validator and the IsValid binding are attached only when at least one rule
            // exists; with none, ValidateControl forces IsValid to true.
            if (_cyvivanEntry.Validations.Count > 0)
            {
                SetBinding(IsValidProperty, new Binding { Source = _validationError, Path = "IsValid" });
                _cyvivanEntry.Behaviors.Add(_validationError);
            }

            // Must run after the rules are set up because the required marker depends on
            // IsRequired.
            this.RenderHeader();
        }
        #endregion 
        
        #region Public Method

        /// <summary>
        /// Validates the control.
        /// </summary>
        /// <param name="isButtonClick">if set to <c>true</c> [is button click].</param>
        public void ValidateControl(bool isButtonClick = false)
        {
            // Validation runs first so IsValid reflects the current text before the label
            // visibility is decided.
            _validationError.ValidateControl(_cyvivanEntry);
            if (_cyvivanEntry.Validations.Count == 0)
            {
                IsValid = true;
            }

            // Latches the button-click flag: once a submit has been attempted, errors stay visible
            // on later keystroke validations.
            if (!_isButtonClick)
            {
                _isButtonClick = isButtonClick;
            }

            // Errors are hidden on any valid state but shown only after a submit, so untouched
            // fields don't show errors while typing.
            if (IsValid && _errorLabel != null)
            {
                _errorLabel.IsVisible = false;
                _errorLabel.HeightRequest = 0;
            }
            else if (!IsValid && _isButtonClick && _errorLabel != null)
            {
                _errorLabel.IsVisible = true;
                // -1 clears the explicit height so the label sizes to its text again after being
                // collapsed to 0.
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
                    // Writes the entry's own value back to it, then validates on every text
                    // change.
                    _cyvivanEntry.Text = Text;
                    this.ValidateControl();
                    break;
                // The entry is placed only when this property changes, so SvgPath and
                // IsBoxEntryWithIcon must be set before then.
                case "Renderer":

                    if (IsBoxEntryWithIcon)
                    {
                        _cyvivanEntry.Style = (Style)Application.Current.Resources["secondaryEntryStyle"];
                        _mainLayout.Children.Add(CreateEntryWithIconPlaceholder(_cyvivanEntry, SvgPath), 0, 1);
                        // The icon box layout replaces the resource-based bottom margin with a
                        // fixed 10.
                        _mainLayout.Margin = new Thickness(0, 0, 0, 10);
                    }
                    else
                    {
                        _mainLayout.Children.Add(_cyvivanEntry, 0, 1);
                    }

                    break;
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Renders the header.
        /// </summary>
        private void RenderHeader()
        {
            // HasHeader must be set before ApplyResourceValue runs; changing it afterwards has no
            // effect.
            if (HasHeader)
            {
                _headerLabel = new CYVIVANLabel() { Style = (Style)Application.Current.Resources["fieldHeaderStyle"] };
                _mainLayout?.Children.Add(_headerLabel, 0, 0);
                Grid.SetColumnSpan(_headerLabel, 2);

                FormattedString formattedString = new FormattedString();
                // The second span holds the required marker " *" in error colour, or is empty for
                // optional fields.
                formattedString.Spans.Add(new Span { Text = _resourceData.ResourceValue });
                formattedString.Spans.Add(new Span
                {
                    TextColor = Color.FromHex(Application.Current.Resources["LightBackgroundErrorTextColorString"].ToString()),
                    Text = _resourceData.IsRequired ? " *" : ""
                });
                _headerLabel.FormattedText = formattedString;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the entry text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void CyvivanEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
           // Forwards the inner entry as sender, not this control.
           OnCYVIVANTextChanged?.Invoke(sender, e);
        }
        #endregion
    }
}
