/*
 * Exposes a list of strings, the item the wheel stands on and a text colour as bindable properties
 * for other code to draw and update.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Wheel of text items; SelectedItem is the item the wheel stands on.
    /// </summary>
    public class CYVIVANWheelControl : View
    {
        /// <summary>
        /// Replacing the list raises a change. Adding to or removing from the same list in place
        /// does not, because the stored reference stays the same.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(List<string>), typeof(CYVIVANWheelControl), null);
        /// <summary>
        /// TwoWay by default, so a binding with no mode writes the wheel's choice back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CYVIVANWheelControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty FontColorProperty = BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(CYVIVANWheelControl), Color.Default);

        public List<string> ItemsSource
        {
            get { return (List<string>)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public Color FontColor
        {
            get { return (Color)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }
    }
}
