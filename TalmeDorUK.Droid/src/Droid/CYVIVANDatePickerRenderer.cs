/*
 * Shows a nullable date as a read-only EditText that opens an Android DatePickerDialog on a click
 * or when it gains focus. When no date is set, the placeholder text and colour are shown.
 * Otherwise the date is formatted with the element's Format and a culture fetched from
 * BaseService. OnElementChanged fills _format and _culture, SetDate reads them, and _dialog holds
 * the dialog built on each open. The dialog's Done button writes the picked date to the element
 * and raises its date-selected event; Clear, when offered, empties the date and restores the
 * placeholder.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;
using Color = Xamarin.Forms.Color;
using Java.Lang;
using Android.Content.Res;
using Android.Runtime;
using Java.Text;
using Java.Util;
using Xamarin.Forms;
using TalmeDor.UK.Droid;
[assembly: ExportRenderer(typeof(CYVIVANDatePicker), typeof(TalmeDor.UK.Droid.CYVIVANDatePickerRenderer))]
namespace TalmeDor.UK.Droid
{
    public class CYVIVANDatePickerRenderer : ViewRenderer<CYVIVANDatePicker, EditText>
    {
        /// <summary>
        /// Format string read by SetDate; refreshed when the element's Format changes.
        /// </summary>
        string _format;
        /// <summary>
        /// The dialog from the most recent open. It is replaced on each ShowDatePicker and cleared
        /// after a date is set or on disposal.
        /// </summary>
        DatePickerDialog _dialog;
        CultureInfo _culture;
        public CYVIVANDatePickerRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Everything after the await runs only once the culture has been fetched, so the initial
        /// text, handlers, colours and background appear after that delay. Because the method is
        /// async void, an exception from the fetch is not returned to the caller.
        /// </summary>
        protected override async void OnElementChanged(ElementChangedEventArgs<CYVIVANDatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                // The native control is created once and reused for later elements.
                SetNativeControl(new EditText(Android.App.Application.Context.ApplicationContext));
            }

            CYVIVANDatePicker customPicker = e.NewElement;
            _format = Element.Format;
            _culture = await new BaseService().GetCultureInfoAsync();
            // The placeholder is shown only while no date is set. With neither a placeholder nor a
            // date, the text is left unchanged here.
            if (!string.IsNullOrWhiteSpace(Element.Placeholder) && !Element.NullableDate.HasValue)
            {
                SetPlaceholder(customPicker);

            }
            else if (Element.NullableDate.HasValue)
            {
                SetDate(Element.NullableDate.Value);
            }
            // Removing before adding keeps one subscription to each event when the same control is
            // reused for a new element.
            Control.Click -= OnPickerClick;
            Control.Click += OnPickerClick;

            // With no key listener the field accepts no typed input; its text changes only through
            // code.
            Control.KeyListener = null;
            Control.FocusChange -= OnPickerFocusChange;
            Control.FocusChange += OnPickerFocusChange;
            Control.Enabled = Element.IsEnabled;
            Control.TextChanged += DateView_TextChanged;
            SetFontSize(customPicker);
            SetAlignment(Element);
            // Runs after the date and placeholder steps, so a non-blank FormattedText replaces
            // whichever text they set.
            SetFormattedText(Element);

            // With an underline, the background is the bordered layer drawable; otherwise it is a
            // flat DateBackgroundColor. Both keep 5 px of bottom padding.
            if (customPicker.HasUnderline)
            {
                SetBorderColor(customPicker);
            }
            else
            {
                Android.Graphics.Color backgroungColor = Element.DateBackgroundColor.ToAndroid();
                Control.SetBackgroundColor(backgroungColor);
                Control.SetPadding(0, 0, 0, 5);
            }

        }
        /// <summary>
        /// Builds a two-layer background: the border colour underneath and white on top, inset 3 px
        /// from the bottom. Only a 3 px strip of border colour shows along the bottom edge.
        /// </summary>
        public LayerDrawable AddPickerStyles(Android.Graphics.Color borderColor)
        {

            var borderDrawable = new ColorDrawable(borderColor);
            var backgroundDrawable = new ColorDrawable(Color.White.ToAndroid());
            Drawable[] drawableArray = new Drawable[] { borderDrawable, backgroundDrawable };
            LayerDrawable layerDrawable = new LayerDrawable(drawableArray);
            layerDrawable.SetLayerInset(1, 0, 0, 0, 3);

            return layerDrawable;
        }
        private void SetBorderColor(CYVIVANDatePicker customDatePicker)
        {
            Control.Background = AddPickerStyles(customDatePicker.BorderColor.ToAndroid());
            Control.SetPadding(0, 0, 0, 5);

        }

        private void SetFontSize(CYVIVANDatePicker customDatePicker)
        {
            Control.SetTextSize(ComplexUnitType.Dip, (float)customDatePicker.FontSize);

        }

        void DateView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        { }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            base.OnElementPropertyChanged(sender, e);
            var view = Element;
            // The checks are independent ifs, so each property name runs only its own step.
            // Date-related changes go through SetDate, which keeps the text, its colour and
            // Element.Date together.
            if (e.PropertyName == Xamarin.Forms.DatePicker.DateProperty.PropertyName)
            {
                SetDate(view.Date);
            }
            if (e.PropertyName == CYVIVANDatePicker.NullableDateProperty.PropertyName)
            {
                // Clearing the date shows the placeholder in PlaceholderColor; setting a date
                // formats view.Date.
                if (!view.NullableDate.HasValue)
                {

                    SetPlaceholderTextColor(Element);
                    Control.Text = Element.Placeholder;
                }
                else
                {
                    SetDate(view.Date);
                }
            }
            if (e.PropertyName == CYVIVANDatePicker.CultureProperty.PropertyName)
            {
                SetDate(view.Date);
            }
            if (e.PropertyName == CYVIVANDatePicker.FormatProperty.PropertyName)
            {
                // The new format is stored before SetDate so the redraw uses it.
                _format = view.Format;
                SetDate(view.Date);

            }
            if (e.PropertyName == CYVIVANDatePicker.HorizontalTextAlignmentProperty.PropertyName)
            {
                SetAlignment(view);
            }
            if (e.PropertyName == CYVIVANDatePicker.FormattedTextProperty.PropertyName)
            {
                SetFormattedText(view);
            }
            if (e.PropertyName == CYVIVANDatePicker.PlaceholderProperty.PropertyName)
            {
                SetPlaceholder(view);
            }
            if (e.PropertyName == CYVIVANDatePicker.IsEnabledProperty.PropertyName)
            {
                EnableDisablePicker(view);
            }
            if (e.PropertyName == CYVIVANDatePicker.FontEnabledColorProperty.PropertyName)
            {
                SetEnableTextColor(view);

            }
            if (e.PropertyName == CYVIVANDatePicker.FontDisabledColorProperty.PropertyName)
            {
                SetDisableTextColor(view);
            }
            // New minimum and maximum dates take effect the next time the dialog is built, because
            // CreateDatePickerDialog reads them at that point.
            if (e.PropertyName == CYVIVANDatePicker.MinimumDateProperty.PropertyName)
            {
                SetMinimumDate(view.MinimumDate);
            }
            if (e.PropertyName == CYVIVANDatePicker.MaximumDateProperty.PropertyName)
            {
                SetMaxmumDate(view.MaximumDate);
            }
            if (e.PropertyName == CYVIVANDatePicker.PlaceholderColorProperty.PropertyName)
            {
                SetPlaceholderTextColor(view);
            }

        }
        private void SetPlaceholderTextColor(CYVIVANDatePicker customPicker)
        {
            Control.SetTextColor(customPicker.PlaceholderColor.ToAndroid());
        }
        /// <summary>
        /// Chooses only the text colour. Enabled with a placeholder and no date shows the
        /// placeholder in FontDisabledColor, enabled with a date uses FontEnabledColor, and
        /// disabled always uses FontDisabledColor.
        /// </summary>
        private void EnableDisablePicker(CYVIVANDatePicker customPicker)
        {
            if (customPicker.IsEnabled)
            {
                if (!string.IsNullOrWhiteSpace(Element.Placeholder) && !Element.NullableDate.HasValue)
                {
                    Control.Text = Element.Placeholder;
                    Control.SetTextColor(customPicker.FontDisabledColor.ToAndroid());

                }
                else
                {
                    Control.SetTextColor(customPicker.FontEnabledColor.ToAndroid());
                }
            }
            else
            {
                Control.SetTextColor(customPicker.FontDisabledColor.ToAndroid());
            }
        }

        void SetPlaceholder(CYVIVANDatePicker view)
        {
            SetPlaceholderTextColor(view);
            Control.Text = view.Placeholder;
        }


        // IMPORTANT: when the picker has the focus, show the dialog
        void OnPickerFocusChange(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowDatePicker();
            }
        }

        /// <summary>
        /// Detaches the control's handlers, then hides and disposes any dialog still held, before
        /// the base renderer disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (Control != null)
            {
                Control.Click -= OnPickerClick;
                Control.FocusChange -= OnPickerFocusChange;

                if (_dialog != null)
                {
                    _dialog.Hide();
                    _dialog.Dispose();
                    _dialog = null;
                }
            }
            base.Dispose(disposing);
        }

        // init picker for clicks
        void OnPickerClick(object sender, EventArgs e)
        {
            ShowDatePicker();
        }

        void SetMinimumDate(DateTime date)
        {
            Element.MinimumDate = date;
        }
        void SetMaxmumDate(DateTime date)
        {
            Element.MaximumDate = date;

        }


        /// <summary>
        /// Without a format, the text falls back to DateTime.ToString() in the current culture and
        /// _culture is not used. The text colour is then switched to TextColor, replacing any
        /// placeholder colour.
        /// </summary>
        void SetDate(DateTime date)
        {
            // set the formatted date in the control : invalidates text
            if (!string.IsNullOrWhiteSpace(_format))
            {
                Control.Text = GenericMethods.ConvertToLocalDateTimeString(date, _format, _culture);
                Element.Date = date;
            }
            else
            {
                Control.Text = date.ToString();
            }

            SetTextColor(Element);
            // Element.date binding doesn't update out of the box. Need to set it manually.
            Element.Date = date;

        }

        void ShowDatePicker()
        {
            // Android months are zero-based while DateTime.Month runs from 1 to 12, so a date in
            // March (Month 3) opens the dialog at month 2.
            CreateDatePickerDialog(Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
            _dialog.Show();
        }

        void CreateDatePickerDialog(int year, int month, int day)
        {
            var view = Element;

            // The date-set callback stores the date and clears both the element's focus flag and
            // the native focus, so a later focus change can open the picker again. It then drops
            // the dialog reference.
            _dialog = new DatePickerDialog(Context, (o, e) =>
            {
                // Sets the new date from the dialog
                view.Date = e.Date;
                view.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                Control.ClearFocus();
                _dialog = null;

            }, year, month, day);

            // Android expects milliseconds since the Unix epoch; for example, a maximum one day
            // after the epoch becomes 86,400,000.
            _dialog.DatePicker.MaxDate = (long)(Element.MaximumDate - new DateTime(1970, 1, 1)).TotalMilliseconds;
            _dialog.DatePicker.MinDate = (long)(Element.MinimumDate - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Done replaces the positive button. It marks ClassId and writes the picker's date
            // through SetDate. It then restores the format from the element's _originalFormat when
            // that is set, and otherwise keeps the current one. Finally it lets the element assign
            // and announce the value, and drops the field's focus.
            _dialog.SetButton("Done", (sender, e) =>
            {
                Element.ClassId = "Done";
                SetDate(_dialog.DatePicker.DateTime);
                Element.Date = _dialog.DatePicker.DateTime;
                Element.Format = Element._originalFormat ?? _format;
                Element.AssignDateValue();
                Element.InvokeDateSelected(Element);
                Control.ClearFocus();
                SetTextColor(view);
            });


            // Clear is offered unless the element has no placeholder and already holds a date.
            if (!string.IsNullOrWhiteSpace(Element.Placeholder) || !Element.NullableDate.HasValue)
            {
                // Clear empties the element's date, announces the change and shows the placeholder
                // text.
                _dialog.SetButton2("Clear", (sender, e) =>
                {
                    Element.ClassId = "Clear";
                    Element.CleanDate();
                    Element.InvokeDateSelected(Element);
                    Control.Text = Element.Placeholder;
                });
            }
        }
        void SetFormattedText(CYVIVANDatePicker view)
        {
            // A blank FormattedText leaves the current text in place.
            if (!string.IsNullOrWhiteSpace(view.FormattedText))
            {
                Control.Text = view.FormattedText;

            }
        }

        void SetEnableTextColor(CYVIVANDatePicker customPicker)
        {
            Control.SetTextColor(customPicker.FontEnabledColor.ToAndroid());
        }
        void SetDisableTextColor(CYVIVANDatePicker customPicker)
        {
            Control.SetTextColor(customPicker.FontDisabledColor.ToAndroid());
        }
        void SetTextColor(CYVIVANDatePicker customPicker)
        {
            Control.SetTextColor(customPicker.TextColor.ToAndroid());
        }

        void SetAlignment(CYVIVANDatePicker customPicker)
        {
            if (customPicker != null)
            {
                // Only Start, Center and End are mapped, each with vertical centring; any other
                // value leaves the gravity unchanged.
                switch (customPicker.HorizontalTextAlignment)
                {
                    case Xamarin.Forms.TextAlignment.Center:
                        Control.Gravity = GravityFlags.CenterHorizontal | GravityFlags.CenterVertical;
                        break;
                    case Xamarin.Forms.TextAlignment.End:
                        Control.Gravity = GravityFlags.End | GravityFlags.CenterVertical;
                        break;

                    case Xamarin.Forms.TextAlignment.Start:
                        Control.Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
                        break;

                }
            }
        }

    }

}
