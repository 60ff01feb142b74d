/*
 * View made of a box and a caption, with its state kept in bindable properties. Checked binds
 * two-way by default, so a bound model follows the box. DefaultText fills Text while Text is empty
 * or still equal to the previous default, so a caption set by hand is kept when the default
 * changes. CheckBoxId is a plain property, not bindable, and CYVIVANCheckBoxList reads it to
 * record which boxes are checked.
 */
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Check box with a text beside it; CheckBoxId is the value it stands for in a
    /// CYVIVANCheckBoxList.
    /// </summary>
    public class CYVIVANCheckBox : View
    {
        #region Bindable Properties
        /// <summary>
        /// TwoWay is the default mode, so a binding that gives no mode writes the checked state
        /// back to its source.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CYVIVANCheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CYVIVANCheckBox), string.Empty);
        public static readonly BindableProperty DefaultTextProperty = BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CYVIVANCheckBox), string.Empty, propertyChanged: OnDefaultTextChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CYVIVANCheckBox), Color.Default);
        /// <summary>
        /// The defaultValueCreator gives each instance the platform's default Label size, computed
        /// at run time, and it is used in place of the 0 passed as the plain default.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CYVIVANCheckBox), 0d, defaultValueCreator: b => Device.GetNamedSize(NamedSize.Default, typeof(Label)));
        /// <summary>
        /// Radius, border width and size all default to 0, and this class reads none of them
        /// itself.
        /// </summary>
        public static readonly BindableProperty DefaultRadiusProperty = BindableProperty.Create(nameof(DefaultRadius), typeof(int), typeof(CYVIVANCheckBox), 0);
        public static readonly BindableProperty DefaultBorderProperty = BindableProperty.Create(nameof(DefaultBorder), typeof(int), typeof(CYVIVANCheckBox), 0);
        public static readonly BindableProperty DefaultSizeProperty = BindableProperty.Create(nameof(DefaultSize), typeof(int), typeof(CYVIVANCheckBox), 0);
        #endregion

        public string CheckBoxId { get; set; }

        #region Properties
        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Text shown while no other Text is set.
        /// </summary>
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public int DefaultRadius
        {
            get { return (int)GetValue(DefaultRadiusProperty); }
            set { SetValue(DefaultRadiusProperty, value); }
        }

        public int DefaultBorder
        {
            get { return (int)GetValue(DefaultBorderProperty); }
            set { SetValue(DefaultBorderProperty, value); }
        }

        public int DefaultSize
        {
            get { return (int)GetValue(DefaultSizeProperty); }
            set { SetValue(DefaultSizeProperty, value); }
        }
        #endregion

        private static void OnDefaultTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CYVIVANCheckBox)bindable;
            // Example: Text came from DefaultText "Yes", and DefaultText then changes to "Oui".
            // Text equals the old value, so it becomes "Oui". Had Text been set to "Agree" by
            // hand, it would stay "Agree".
            if (string.IsNullOrEmpty(checkBox.Text) || checkBox.Text == (string)oldValue)
            {
                checkBox.Text = (string)newValue;
            }
        }
    }
}
