using System;
using System.Reflection;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Image drawn from an SVG embedded in an assembly and tinted with one colour.
    /// </summary>
    public class CYVIVANSvgImage : Image
    {
        public static readonly BindableProperty SvgPathProperty = BindableProperty.Create(nameof(SvgPath), typeof(string), typeof(CYVIVANSvgImage), null, propertyChanged: OnSvgChanged);
        public static readonly BindableProperty SvgAssemblyProperty = BindableProperty.Create(nameof(SvgAssembly), typeof(Assembly), typeof(CYVIVANSvgImage), null, propertyChanged: OnSvgChanged);
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CYVIVANSvgImage), Color.Transparent, propertyChanged: OnSvgChanged);

        /// <summary>
        /// Raised when the path, assembly or tint changes, so the renderer draws the image again.
        /// </summary>
        public event EventHandler OnInvalidate;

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

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        private static void OnSvgChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = (CYVIVANSvgImage)bindable;
            image.OnInvalidate?.Invoke(image, EventArgs.Empty);
        }
    }
}
