using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Single-choice list: one radio button per item of ItemsSource, under an optional title.
    /// SelectedIndex is the checked item (-1 for none); checking an item unchecks the others and
    /// raises OnSelectionChanged.
    /// </summary>
    public class CYVIVANRadioTextList : StackLayout
    {
        #region Attributes
        protected readonly double _screenWidth;
        private readonly List<View> _items = new List<View>();
        private IEnumerable _itemsSource;
        private int _selectedIndex = -1;
        private string _title;
        private Style _titleLabelStyle;
        private bool _isUpdating;
        #endregion

        /// <summary>
        /// Raised when the checked item changes.
        /// </summary>
        public event EventHandler OnSelectionChanged;

        /// <summary>
        /// Raised by Focus, so a validation behaviour checks the list.
        /// </summary>
        public event EventHandler<FocusEventArgs> CustomFocused;

        public CYVIVANRadioTextList(double screenWidth)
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

        public Style TitleLabelStyle
        {
            get { return _titleLabelStyle; }
            set { _titleLabelStyle = value; BuildItems(); }
        }

        /// <summary>
        /// Style given to each radio button.
        /// </summary>
        public Style RadioButtonStyle { get; set; }

        public string Pattern { get; set; }

        public string Range { get; set; }

        public List<KeyValuePair<ValidationType, string>> Validations { get; set; } = new List<KeyValuePair<ValidationType, string>>();

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value?.Cast<object>().ToList(); BuildItems(); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                int index = value >= 0 && value < _items.Count ? value : -1;
                // An index given before the items exist is kept until they are built.
                if (_items.Count == 0)
                {
                    index = value;
                }
                if (index == _selectedIndex)
                {
                    return;
                }
                _selectedIndex = index;
                ApplySelection();
                OnSelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The radio buttons, in item order.
        /// </summary>
        public IReadOnlyList<View> Items => _items;
        #endregion

        #region Public Methods
        /// <summary>
        /// Asks the list's validation to run (the list itself takes no keyboard focus).
        /// </summary>
        public new void Focus()
        {
            CustomFocused?.Invoke(this, new FocusEventArgs(this, true));
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The property that tells whether an item is checked.
        /// </summary>
        protected virtual BindableProperty ItemCheckedProperty => CYVIVANRadioText.CheckedProperty;

        /// <summary>
        /// Builds the radio button of one item.
        /// </summary>
        protected virtual View CreateItem(object item)
        {
            return new CYVIVANRadioText { Style = RadioButtonStyle, Text = item?.ToString() };
        }
        #endregion

        #region Private Methods
        private void BuildItems()
        {
            foreach (var item in _items)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
            _items.Clear();
            Children.Clear();

            if (!string.IsNullOrWhiteSpace(_title))
            {
                Children.Add(new CYVIVANLabel { Style = _titleLabelStyle, Text = _title });
            }
            if (_itemsSource == null)
            {
                return;
            }
            foreach (var value in _itemsSource)
            {
                var item = CreateItem(value);
                if (_screenWidth > 0)
                {
                    item.WidthRequest = _screenWidth;
                }
                item.PropertyChanged += OnItemPropertyChanged;
                _items.Add(item);
                Children.Add(item);
            }
            if (_selectedIndex >= _items.Count)
            {
                _selectedIndex = -1;
            }
            ApplySelection();
        }

        private void ApplySelection()
        {
            _isUpdating = true;
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].SetValue(ItemCheckedProperty, i == _selectedIndex);
            }
            _isUpdating = false;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isUpdating || e.PropertyName != ItemCheckedProperty.PropertyName)
            {
                return;
            }
            int index = _items.IndexOf((View)sender);
            bool isChecked = (bool)((View)sender).GetValue(ItemCheckedProperty);
            if (isChecked)
            {
                SelectedIndex = index;
            }
            else if (index == _selectedIndex)
            {
                SelectedIndex = -1;
            }
        }
        #endregion
    }
}
