/*
 * Shows a Forms wheel control's string items on an Android NumberPicker whose numeric value is the
 * index of the selected item. OnElementChanged creates the picker once and loads the range,
 * labels, selection and text colour. OnElementPropertyChanged repeats the matching step when
 * ItemsSource, SelectedItem or FontColor changes. In the other direction, Picker_ValueChanged
 * writes the item at the new index back to SelectedItem. The text colour is set through
 * SetNumberPickerTextColor, which reaches into the picker by reflection.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Java.Lang;
using Java.Lang.Reflect;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CYVIVANWheelControl), typeof(CYVIVANWheelControlRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Shows CYVIVANWheelControl.ItemsSource as a NumberPicker wheel whose value is the index of
    /// the selected item.
    /// </summary>
    public class CYVIVANWheelControlRenderer : ViewRenderer<CYVIVANWheelControl, NumberPicker>
    {
        NumberPicker picker;

        public CYVIVANWheelControlRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<CYVIVANWheelControl> e)
        {
            base.OnElementChanged(e);

            // Setup happens only when a live element is attached for the first time. A replacement
            // element (non-null OldElement) leaves the existing picker unchanged.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (Control == null)
            {
                picker = new NumberPicker(Context);
                picker.ValueChanged += Picker_ValueChanged;
                SetNativeControl(picker);
            }

            if (Control != null)
            {
                // Blocking descendant focus keeps the picker's inner text field from taking focus,
                // so the value is picked by scrolling rather than by typing.
                Control.DescendantFocusability = Android.Views.DescendantFocusability.BlockDescendants;

                if (Element.ItemsSource != null)
                {
                    var itemSource = Element.ItemsSource;
                    // The range 0..Count-1 matches the labels array one to one; for example, three
                    // items give the values 0, 1 and 2. An empty list leaves the range untouched.
                    if (itemSource.Count > 0)
                    {
                        Control.MinValue = (0);
                        Control.MaxValue = (itemSource.Count - 1);
                        Control.SetDisplayedValues(itemSource.ToArray());
                    }
                }
                if (Element.SelectedItem != null && Element.ItemsSource != null)
                {
                    // The selection is matched by the item's string form, so SelectedItem must
                    // equal one of the labels for its index to be found.
                    Control.Value = Element.ItemsSource.IndexOf(Element.SelectedItem.ToString());
                }

                SetNumberPickerTextColor(Control, Element.FontColor.ToAndroid());
            }
        }

        void Picker_ValueChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            try
            {
                // e.NewVal is used directly as an index into ItemsSource. Any exception from the
                // lookup or the assignment is ignored, and SelectedItem keeps its old value.
                Element.SelectedItem = Element.ItemsSource[e.NewVal];
            }
            catch (System.Exception)
            {

            }
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == CYVIVANWheelControl.ItemSourceProperty.PropertyName && Element.ItemsSource != null)
            {
                if (Element.ItemsSource.Count > 0)
                {
                    // The old labels are cleared before the range changes, so the picker does not
                    // index the previous array with the new range. The new labels are then set,
                    // and the minimum is brought back to 0.
                    Control.SetDisplayedValues(null);
                    Control.MinValue = (1);
                    Control.MaxValue = (Element.ItemsSource.Count - 1);
                    Control.SetDisplayedValues(Element.ItemsSource.ToArray());
                    Control.MinValue = (0);

                    if (Element.SelectedItem != null)
                    {
                        Control.Value = Element.ItemsSource.IndexOf(Element.SelectedItem.ToString());
                    }
                }
            }
            else if (e.PropertyName == CYVIVANWheelControl.SelectedItemProperty.PropertyName)
            {
                if (Element.SelectedItem != null && Element.ItemsSource != null)
                {
                    var itemSource = Element.ItemsSource;
                    Control.Value = itemSource.IndexOf(Element.SelectedItem.ToString());
                }
            }
            else if (e.PropertyName == CYVIVANWheelControl.FontColorProperty.PropertyName)
            {
                SetNumberPickerTextColor(Control, Element.FontColor.ToAndroid());
            }
        }

        private void AssignValue()
        {
            if (Element.SelectedItem != null && Element.ItemsSource != null)
            {
                var itemSource = Element.ItemsSource;
                Control.Value = itemSource.IndexOf(Element.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Returns true once the first EditText child has been recoloured. Returns false when there
        /// is no EditText child or when every attempt fails.
        /// </summary>
        public static bool SetNumberPickerTextColor(NumberPicker numberPicker, Android.Graphics.Color color)
        {
            var count = numberPicker.ChildCount;

            for (int i = 0; i < count; i++)
            {
                var child = numberPicker.GetChildAt(i);

                if (child is EditText)
                {
                    try
                    {
                        // mSelectorWheelPaint is the private paint NumberPicker uses for the
                        // wheel's other rows, reached here through Java reflection; the EditText
                        // colour covers only the centred value. A missing field or refused access
                        // is logged, and the loop moves on to the next child.
                        var field = numberPicker.Class.GetDeclaredField("mSelectorWheelPaint");
                        field.Accessible = true;
                        ((Paint)field.Get(numberPicker)).Color = color;
                        ((EditText)child).SetTextColor(color);
                        numberPicker.Invalidate();
                        return true;
                    }
                    catch (NoSuchFieldException ex)
                    {
                        Android.Util.Log.Warn("setNumberPickerTextColor", ex);
                    }
                    catch (IllegalAccessException ex)
                    {
                        Android.Util.Log.Warn("setNumberPickerTextColor", ex);
                    }
                    catch (IllegalArgumentException ex)
                    {
                        Android.Util.Log.Warn("setNumberPickerTextColor", ex);
                    }
                }
            }

            return false;
        }
    }
}
