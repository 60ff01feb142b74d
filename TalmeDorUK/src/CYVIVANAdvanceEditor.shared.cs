/*
 * Wraps a text editor with an optional header, a validation behaviour and an error label in a
 * three-row grid: header in row 0, editor in row 1 and error in row 2. The control's Text property
 * is bound to the editor's text with the property's two-way default, and each change is
 * revalidated through OnPropertyChanged. ApplyResourceValue turns the resource data into the
 * editor's validation rules, length limit and placeholder. It binds IsValid to the behaviour only
 * when at least one rule exists. The editor joins the grid, framed or bare according to HasBorder,
 * only when the Renderer property changes.
 */
using System;
using System.Collections.Generic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// CYVIVANAdvanceEditor
    /// </summary>
    public class CYVIVANAdvanceEditor : CYVIVANBaseAdvanceContentView
    {
        #region Private Fields
        CYVIVANLabel _errorLabel;
        Grid _mainLayout;
        bool _hasHeader;
        /// <summary>
        /// This shared validation behaviour is attached to the editor in ApplyResourceValue. It
        /// supplies both IsValid and the error label's text.
        /// </summary>
        EditorValidationBehavior _validationError;
        CYVIVANLabel _headerLabel;
        /// <summary>
        /// This flag is sticky: once a validation comes from a button click it stays true. From
        /// then on, failed text-change validations also show the error label.
        /// </summary>
        bool _isButtonClick;
        /// <summary>
        /// It is read when the Renderer property changes, so it must be set before then.
        /// </summary>
        bool _hasBorder;
        double _editorHeight;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CYVIVANAdvanceEditor()
        {
            _hasHeader = true;
            // The behaviour is created before the error label because the label's text binds to
            // its ValidationError.
            _validationError = new EditorValidationBehavior();
            // Default height is 100; CreateEditor reads it now, and later EditorHeight values
            // resize the editor through the property setter.
            _editorHeight = 100;
            // CreateEditor sets _editor, which the binding below and every editor-related setter
            // depend on.
            CreateEditor();
            // The Text property is bound to the editor's Text, so changes flow through
            // OnPropertyChanged.
            SetBinding(TextProperty, new Binding { Source = _editor, Path = "Text" });

            _errorLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };

            // The message shown is whatever the behaviour puts in ValidationError when it
            // validates.
            _errorLabel.SetBinding(Label.TextProperty, new Binding { Source = _validationError, Path = "ValidationError" });

            _mainLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"])),
                RowDefinitions =
                {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // The error label goes in column 0 only, unlike the header, which spans both columns.
            _mainLayout.Children.Add(_errorLabel, 0, 2);

            Content = _mainLayout;
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when editor is size changed
        /// </summary>
        public event EventHandler<EventArgs> OnEditorSizeChanged;
        /// <summary>
        /// Occurs when text is changed
        /// </summary>
        public event EventHandler<TextChangedEventArgs> OnTextChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Bindable property for Editor
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text", returnType: typeof(string), declaringType: typeof(CYVIVANAdvanceEditor), defaultValue: default(string), defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// CYVIVANEditor used in the control
        /// </summary>
        public CYVIVANEditor _editor;
        /// <summary>
        /// Sets the Placeholder
        /// </summary>
        public string Placeholder
        {
            set
            {
                _editor.Placeholder = value;
            }
        }
        /// <summary>
        /// Gets or sets the EditorHeight
        /// </summary>
        public double EditorHeight
        {
            get { return _editorHeight; }
            // Setting the value stores the height and resizes the existing editor at once.
            set { _editorHeight = value; _editor.HeightRequest = value; }
        }

        /// <summary>
        /// Sets a value indicating whether this <see cref="CYVIVANAdvanceEditor"/> IsEditorEnabled
        /// </summary>
        public bool IsEditorEnabled
        {
            set
            {
                _editor.IsEnabled = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CYVIVANAdvanceEditor"/> HasBorder
        /// </summary>
        public bool HasBorder { get => _hasBorder; set => _hasBorder = value; }

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string Text
        {
            // These accessors read and write the editor directly; the bindable TextProperty
            // follows through the binding set in the constructor.
            get => _editor.Text;
            set => _editor.Text = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CYVIVANAdvanceEditor"/> HasHeader
        /// </summary>
        public bool HasHeader { get => _hasHeader; set => _hasHeader = value; }
        #endregion

        #region Private Methods

        private void RenderHeader()
        {
            // When HasHeader is false, no header label is created and row 0 stays empty.
            if (HasHeader)
            {
                _headerLabel = new CYVIVANLabel()
                {
                    Style = (Style)Application.Current.Resources["fieldHeaderStyle"]
                };
                _mainLayout?.Children.Add(_headerLabel, 0, 0);
                Grid.SetColumnSpan(_headerLabel, 2);
                var headerText = new FormattedString();
                headerText.Spans.Add(new Span { Text = _resourceData.ResourceValue });
                // The " *" span in the error colour marks a required field; for other fields the
                // span is empty.
                headerText.Spans.Add(new Span { TextColor = Color.FromHex(Application.Current.Resources["LightBackgroundErrorTextColorString"].ToString()), Text = _resourceData.IsRequired ? " *" : "" });

                _headerLabel.FormattedText = headerText;
            }

        }

        /// <summary>
        /// Validates the control and shows validation error if any
        /// </summary>
        /// <param name="isButtonClick">Flag which indicates whether validation is done while button click or on text change event</param>
        public void ValidateControl(bool isButtonClick = false)
        {
            // Nothing in this method resets the flag, so one button-click validation makes later
            // text-change validations show errors too. Typing before the button is pressed keeps
            // errors hidden; after a failed press, each keystroke updates whether the label is
            // visible.
            if (!_isButtonClick)
            {
                _isButtonClick = isButtonClick;
            }

            // The behaviour checks the editor's text. IsValid follows the behaviour's IsValid
            // through the binding set in ApplyResourceValue when rules exist.
            _validationError.ValidateControl(_editor);

            if (IsValid)
            {
                if (_errorLabel != null)
                {
                    // Valid input always hides and collapses the label, whether or not a button
                    // was clicked.
                    _errorLabel.IsVisible = false;
                    _errorLabel.HeightRequest = 0;
                }
            }
            else
            {
                if (!IsValid && _isButtonClick && _errorLabel != null)
                {
                    _errorLabel.IsVisible = true;
                    // A HeightRequest of -1 returns the label to automatic sizing.
                    _errorLabel.HeightRequest = -1;
                }
            }
        }

        /// <summary>
        /// Invokes on property changed events
        /// </summary>
        /// <param name="propertyName">Name of the property which is bound.</param>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Text")
            {
                _editor.Text = Text;
                // Text changes arriving through the binding are validated as text-change
                // validations with isButtonClick false, so their errors show only after a
                // button-click validation.
                ValidateControl();
            }
            else if (propertyName == "Renderer")
            {
                // This is the only place the editor is added to row 1. With HasBorder, the editor
                // is wrapped in a rounded Frame and the Frame is placed in the grid instead.
                if (HasBorder)
                {
                    _mainLayout.Children.Add(new Frame
                    {
                        Style = (Style)Application.Current.Resources["roundedBorderFrameStyle"],
                        Margin = new Thickness(0, 0, 0, 0),
                        Content = _editor
                    }, 0, 1);
                }
                else
                {
                    _mainLayout.Children.Add(_editor, 0, 1);
                }
            }
        }

        private void CreateEditor()
        {
            _editor = new CYVIVANEditor()
            {
                Style = (Style)Application.Current.Resources["primaryEditorFieldStyle"],
                Margin = new Thickness(-1, -3, 5, 5),
                HeightRequest = _editorHeight
            };
            // SizeChanged and TextChanged are forwarded to subscribers as OnEditorSizeChanged and
            // OnTextChanged.
            _editor.SizeChanged += Editor_SizeChanged;

            _editor.TextChanged += Editor_TextChanged;
        }

        void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Invalidating the measure lets the layout re-measure the control as the text changes,
            // before subscribers hear of the change.
            InvalidateMeasure();
            OnTextChanged?.Invoke(sender, e);
        }

        void Editor_SizeChanged(object sender, EventArgs e)
        {
            OnEditorSizeChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Applies the resource values
        /// </summary>
        protected override void ApplyResourceValue()
        {
            // The editor receives the field label as its ClassId, and further below as its
            // placeholder.
            _editor.ClassId = _resourceData.ResourceValue;
            if (_resourceData.IsRequired)
            {
                // Each validation entry pairs a rule type with its message text, looked up by
                // resource key.
                _editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, GetResourceValueByKey("IsRequiredKey")));
            }
            if (_resourceData.MinimumValue != null)
            {
                // The minimum is passed to the editor as a string in StyleId alongside the
                // MinimumLength validation.
                _editor.StyleId = Convert.ToString(Convert.ToDouble(_resourceData.MinimumValue.Value));
                _editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, GetResourceValueByKey("MinimumValueKey")));
            }
            if (_resourceData.MaximumValue != null)
            {
                // The maximum becomes a hard cap on length, truncated to whole characters: a value
                // of 250.7 allows 250.
                _editor.MaxLength = (int)_resourceData.MaximumValue.Value;
            }
            if (!string.IsNullOrWhiteSpace(_resourceData.RegularExpression))
            {
                // The pattern is stored on the editor, and a regex rule is added with the RegxKey
                // message.
                _editor.Pattern = _resourceData.RegularExpression;
                _editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, GetResourceValueByKey("RegxKey")));
            }
            // With at least one rule, IsValid is bound to the behaviour and the behaviour is
            // attached. Otherwise IsValid is set to true, so ValidateControl hides the error
            // label.
            if (_editor.Validations.Count > 0)
            {
                SetBinding(IsValidProperty, new Binding { Source = _validationError, Path = "IsValid" });
                _editor.Behaviors.Add(_validationError);
            }
            else
            {
                IsValid = true;
            }

            // This replaces any placeholder set earlier through Placeholder with the field label.
            _editor.Placeholder = _resourceData.ResourceValue;

            // The header is rendered last so its asterisk reflects IsRequired.
            RenderHeader();
        }

        #endregion //Private Methods
    }
}
