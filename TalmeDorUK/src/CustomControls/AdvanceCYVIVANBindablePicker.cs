/*
 * Wraps a picker of OptionSelectModel items in a three-row grid: an optional header on top, the
 * picker in the middle and an error label below. The choice is kept as an OptionID in
 * selectedvalue, where -1 means none. Setting ItemSource or SelectedValue pushes that choice into
 * the picker through setSelectedValue. A change in the picker flows back through
 * OnPickerSelectedIndexChange, which refreshes the ID, text and key and raises
 * OnPickSelectedIndexChanged. ApplyResourceValue draws the title, header and disabled state from
 * _resourceData, and ValidateControl reads its IsRequired flag.
 */
using TalmeDor.UK.Models;
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK.CustomControls
{
    public class AdvanceCYVIVANBindablePicker : CYVIVANBaseAdvanceContentView
    {
        private CYVIVANBindablePicker _bindableSelectPicker;
        private CYVIVANLabel _headerLabel;
        private Grid _mainLayout;
        private CYVIVANLabel _errorLabel;
        private List<OptionSelectModel> _options;
        private bool _hasHeader = true;
        /// <summary>
        /// OptionID of the current choice; -1 means nothing is chosen, which ValidateControl
        /// reports as a missing required value.
        /// </summary>
        private long selectedvalue = -1;
        public event EventHandler<EventArgs> OnPickSelectedIndexChanged;
        public void ValidateControl(bool isButtonClick = false)
        {
            if (_resourceData.IsRequired)
            {

                if (SelectedValue == -1)
                {
                    // The IsRequiredKey text is a format string whose first placeholder receives
                    // the field's resource text.
                    string error = string.Format(GetResourceValueByKey("IsRequiredKey"), _resourceData.ResourceValue);
                    _errorLabel.Text = error;
                    _errorLabel.IsVisible = true;
                    // -1 restores automatic height, undoing the zero height set when the error was
                    // last hidden.
                    _errorLabel.HeightRequest = -1;
                    IsValid = false;
                }
                else
                {
                    _errorLabel.Text = string.Empty;
                    _errorLabel.IsVisible = false;
                    _errorLabel.HeightRequest = 0;
                    IsValid = true;
                }
            }
            else
                IsValid = true;
        }

        public double PickerWidthRequest
        {
            set
            {
                _bindableSelectPicker.WidthRequest = value;
            }
        }

        /// <summary>
        /// Only RenderHeader reads this, during ApplyResourceValue, so it must be set before the
        /// resource data is applied to have any effect.
        /// </summary>
        public bool HasHeader
        {
            get
            {
                return _hasHeader;
            }
            set
            {
                _hasHeader = value;
            }
        }
        /// <summary>
        /// The header text is the resource value followed by a second span that holds " *" in the
        /// error colour for required fields and empty text otherwise.
        /// </summary>
        private void RenderHeader()
        {
            if (HasHeader)
            {
                _headerLabel = new CYVIVANLabel
                {
                    Style = (Style)Application.Current.Resources["fieldHeaderStyle"],
                };
                _mainLayout.Children.Add(_headerLabel, 0, 0);

                var formattedString = new FormattedString();
                formattedString.Spans.Add(new Span { Text = _resourceData.ResourceValue });
                formattedString.Spans.Add(new Span
                {
                    TextColor = Color.FromHex(Application.Current.Resources["LightBackgroundErrorTextColorString"].ToString()),
                    Text = _resourceData.IsRequired ? " *" : ""
                });
                _headerLabel.FormattedText = formattedString;
            }

        }

        public int BindableSelectedIndex { get; set; }

        /// <summary>
        /// Selects the option whose OptionID equals selectedvalue, or, with selectedvalue at -1,
        /// the first option flagged IsSelected, and copies its Key into Selectedkey. With IDs 10,
        /// 20 and 30 and selectedvalue 20, the picker index becomes 1; an ID not in the list gives
        /// index -1 and a null key. Before options are loaded it does nothing, so a value set early
        /// is applied when ItemSource arrives. A changed index also fires the picker's
        /// SelectedIndexChanged, so OnPickSelectedIndexChanged can run for selections made in code
        /// too.
        /// </summary>
        private void setSelectedValue()
        {
            if (_options?.Count > 0)
            {
                if (selectedvalue != -1)
                {
                    _bindableSelectPicker.SelectedIndex = _options.FindIndex(a => a.OptionID == selectedvalue);
                    Selectedkey = _options.FirstOrDefault(a => a.OptionID == selectedvalue)?.Key;
                }
                else
                {
                    _bindableSelectPicker.SelectedIndex = _options.FindIndex(a => a.IsSelected);
                    Selectedkey = _options.FirstOrDefault(a => a.IsSelected)?.Key;
                }
            }
        }
        /// <summary>
        /// The picker lists only DisplayText, in the same order as _options, so a picker index maps
        /// directly to an _options position.
        /// </summary>
        public List<OptionSelectModel> ItemSource
        {
            set
            {
                if (value != null && value.Count > 0)
                {
                    _options = value;
                    _bindableSelectPicker.ItemsSource = value.Select(x => x.DisplayText).ToList();
                    setSelectedValue();
                }
                else
                {
                    _bindableSelectPicker.ItemsSource = null;
                }
            }
        }

        public string Selectedkey { get; set; }

        public long SelectedValue
        {
            get
            {
                return selectedvalue;
            }
            set
            {
                selectedvalue = value;
                setSelectedValue();
            }
        }
        public String SelectedText { get; set; }

        public AdvanceCYVIVANBindablePicker()
        {
            // Three Auto rows hold the header, picker and error label in that order; row 0 stays
            // empty until RenderHeader fills it.
            _mainLayout = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, System.Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"]))
            };
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Width is the stored ScreenWidth preference minus MAIN_LAYOUT_PADDING on both sides,
            // e.g. 400 - 15 * 2 = 370.
            _bindableSelectPicker = new CYVIVANBindablePicker
            {
                Style = (Style)Application.Current.Resources["bindablePickerStyle"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = Preferences.Get("ScreenWidth", 0d) - System.Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"]) * 2
            };
            _bindableSelectPicker.SelectedIndexChanged += OnPickerSelectedIndexChange;
            _mainLayout.Children.Add(_bindableSelectPicker, 0, 1);

            _errorLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundErrorSmallLeftLabelStyle"],
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };
            _mainLayout.Children.Add(_errorLabel, 0, 2);
            Content = _mainLayout;

        }

        /// <summary>
        /// A cleared selection (-1) is ignored, so selectedvalue keeps its last ID. The error label
        /// is hidden here, but IsValid changes only on the next ValidateControl call.
        /// </summary>
        private void OnPickerSelectedIndexChange(Object sender, EventArgs e)
        {
            CYVIVANBindablePicker _picker = (CYVIVANBindablePicker)sender;
            if (_picker.SelectedIndex != -1)
            {
                selectedvalue = _options[_picker.SelectedIndex].OptionID;
                SelectedText = _options[_picker.SelectedIndex].DisplayText;
                Selectedkey = _options[_picker.SelectedIndex].Key;
                _errorLabel.Text = string.Empty;
                _errorLabel.IsVisible = false;
                OnPickSelectedIndexChanged?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// The resource text serves both as the picker title and as the header text; a disabled
        /// resource turns the whole control off.
        /// </summary>
        protected override void ApplyResourceValue()
        {
            _bindableSelectPicker.Title = _resourceData.ResourceValue;
            RenderHeader();

            if (_resourceData.IsDisabled)
            {
                IsEnabled = false;
            }
        }
    }
}
