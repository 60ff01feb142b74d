/*
 * Button whose face can be an SVG taken from an embedded resource. SvgPath names the resource and
 * SvgAssembly holds it, and a change to either raises OnInvalidate so a listener can redraw. The
 * other bindable properties only hold values for whatever reads them. CommandType is a plain
 * property that dynamic pages set directly.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Button that can paint an embedded SVG as its face, with its own disabled text colour and
    /// content alignment; dynamic pages also give it the command it runs when clicked.
    /// </summary>
    public class CYVIVANButton : Button
    {
        #region Bindable Properties
        /// <summary>
        /// Both SVG properties share OnSvgChanged, so setting path and assembly one after the other
        /// raises OnInvalidate twice, and on the first of these one of them may still be null.
        /// </summary>
        public static readonly BindableProperty SvgPathProperty = BindableProperty.Create(nameof(SvgPath), typeof(string), typeof(CYVIVANButton), null, propertyChanged: OnSvgChanged);
        public static readonly BindableProperty SvgAssemblyProperty = BindableProperty.Create(nameof(SvgAssembly), typeof(Assembly), typeof(CYVIVANButton), null, propertyChanged: OnSvgChanged);
        public static readonly BindableProperty DisabledTextColorProperty = BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(CYVIVANButton), Color.Default);
        /// <summary>
        /// Both content alignments default to Center rather than Start.
        /// </summary>
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(TextAlignment), typeof(CYVIVANButton), TextAlignment.Center);
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create(nameof(VerticalContentAlignment), typeof(TextAlignment), typeof(CYVIVANButton), TextAlignment.Center);
        /// <summary>
        /// HasShadow, the colour and the alignments have no callback, so changing them raises only
        /// PropertyChanged and never OnInvalidate.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(CYVIVANButton), false);
        #endregion

        /// <summary>
        /// Raised when the SVG face changes, so the renderer repaints it.
        /// </summary>
        public event EventHandler OnInvalidate;

        #region Properties
        public string SvgPath
        {
            get { return (string)GetValue(SvgPathProperty); }
            set { SetValue(SvgPathProperty, value); }
        }

        public Assembly SvgAssembly
        {
            get { return (Assembly)GetValue(SvgAssemblyProperty); }
            set { SetValue(SvgAssemblyProperty, value); }
        }

        public Color DisabledTextColor
        {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }

        public TextAlignment HorizontalContentAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public TextAlignment VerticalContentAlignment
        {
            get { return (TextAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        /// <summary>
        /// What a dynamic page does when this button is clicked (service call and/or navigation).
        /// </summary>
        public DButtonCommandType CommandType { get; set; }
        #endregion

        /// <summary>
        /// The callback is static because BindableProperty.Create takes it at registration time,
        /// and the instance comes back as bindable. The cast holds because these properties are
        /// declared on CYVIVANButton, so only its instances carry them.
        /// </summary>
        private static void OnSvgChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (CYVIVANButton)bindable;
            // With no subscriber the change is dropped, so a listener that subscribes later gets
            // no event for the current SVG and has to read SvgPath itself.
            button.OnInvalidate?.Invoke(button, EventArgs.Empty);
        }
    }
}
