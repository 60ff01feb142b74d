using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Multiple-choice list of the check boxes given in ItemsSource, under an optional title.
    /// SelectedIndexValues holds the CheckBoxId of every checked box and follows each change.
    /// </summary>
    public class CYVIVANCheckBoxList : StackLayout
    {
        #region Attributes
        private readonly double _screenWidth;
        private List<CYVIVANCheckBox> _itemsSource;
        private string _title;
        #endregion

        /// <summary>
        /// Raised after a box is checked or unchecked.
        /// </summary>
        public event EventHandler OnCheckedChangedCustom;

        /// <summary>
        /// Raised by Focus, so a validation behaviour checks the list.
        /// </summary>
        public event EventHandler<FocusEventArgs> CustomFocused;

        public CYVIVANCheckBoxList(double screenWidth)
        {
            _screenWidth = screenWidth;
            Spacing = 5;
        }

        #region Properties
        public string Title
        {
            get { return _title; }
            set { _title = value; BuildItems(); }
        }

        public string Pattern { get; set; }

        /// <summary>
        /// "min-max" count of boxes that may be checked.
        /// </summary>
        public string Range { get; set; }

        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();

        public List<string> SelectedIndexValues { get; set; } = new List<string>();

        public List<CYVIVANCheckBox> ItemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value; BuildItems(); }
        }
        #endregion

        /// <summary>
        /// Asks the list's validation to run (the list itself takes no keyboard focus).
        /// </summary>
        public new void Focus()
        {
            CustomFocused?.Invoke(this, new FocusEventArgs(this, true));
        }

        #region Private Methods
        private void BuildItems()
        {
            foreach (var child in Children)
            {
                child.PropertyChanged -= OnCheckBoxPropertyChanged;
            }
            Children.Clear();

            if (!string.IsNullOrWhiteSpace(_title))
            {
                Children.Add(new CYVIVANLabel { Text = _title });
            }
            if (_itemsSource == null)
            {
                return;
            }
            foreach (var checkBox in _itemsSource)
            {
                if (_screenWidth > 0)
                {
                    checkBox.WidthRequest = _screenWidth;
                }
                checkBox.PropertyChanged += OnCheckBoxPropertyChanged;
                Children.Add(checkBox);
            }
        }

        private void OnCheckBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != CYVIVANCheckBox.CheckedProperty.PropertyName)
            {
                return;
            }
            var checkBox = (CYVIVANCheckBox)sender;
            SelectedIndexValues.Remove(checkBox.CheckBoxId);
            if (checkBox.Checked)
            {
                SelectedIndexValues.Add(checkBox.CheckBoxId);
            }
            OnCheckedChangedCustom?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
