/*
 * Shows one picture that is rebuilt from its bindable settings: a photo when Source holds a usable
 * image, otherwise initials from TitleText, otherwise an embedded SVG icon. The constructor and
 * the property-changed callbacks all funnel into RenderImage, which gets onto the main thread and
 * calls RenderUIAsync. RenderUIAsync picks the child view and replaces Content. Each render reads
 * every current setting, so whichever render runs last decides what is shown. ImageAspect is read
 * from the property at render time rather than passed along.
 */
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class CYVIVANImageView : ContentView
    {
        /// <summary>
        /// Holds the child built by the latest render. It is set to null and rebuilt on each
        /// render, then assigned to Content.
        /// </summary>
        public View _mainContent;

        /// <summary>
        /// Only Size, Source, TitleText, SvgPath and ImageAspect have callbacks that re-render.
        /// TintColor, IsTint, IsRectangle, FrameBackgroundColor and TextColor take effect only at
        /// the next render that something else triggers.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof(Color), typeof(CYVIVANImageView), Color.Transparent, BindingMode.OneWay);
        public static readonly BindableProperty IsTintProperty = BindableProperty.Create("IsTint", typeof(bool), typeof(CYVIVANImageView), true, BindingMode.OneWay);
        /// <summary>
        /// The bindable default is true, but the constructor's isRectangle parameter defaults to
        /// false. A view built without that argument therefore ends up with IsRectangle false.
        /// </summary>
        public static readonly BindableProperty IsRectangleProperty = BindableProperty.Create("IsRectangle", typeof(bool), typeof(CYVIVANImageView), true, BindingMode.OneWay);
        public static readonly BindableProperty FrameBackgroundColorProperty = BindableProperty.Create("FrameBackgroundColor", typeof(Color), typeof(CYVIVANImageView), Color.Transparent, BindingMode.OneWay);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(CYVIVANImageView), Color.Transparent, BindingMode.OneWay);
        public static readonly BindableProperty SizeProperty = BindableProperty.Create("Size", typeof(SVGImageSize), typeof(CYVIVANImageView), SVGImageSize.Medium, BindingMode.OneWay, propertyChanged: SizePropertyChanged);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(CYVIVANImageView), null, BindingMode.OneWay, propertyChanged: SourcePropertyChanged);
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create("TitleText", typeof(string), typeof(CYVIVANImageView), null, BindingMode.OneWay, propertyChanged: TitleTextPropertyChanged);
        public static readonly BindableProperty SvgPathProperty = BindableProperty.Create("SvgPath", typeof(string), typeof(CYVIVANImageView), null, BindingMode.OneWay, propertyChanged: SvgPathPropertyChanged);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("ImageAspect", typeof(Aspect), typeof(CYVIVANImageView), Aspect.AspectFill, BindingMode.OneWay, propertyChanged: AspectPropertyChanged);

        public CYVIVANImageView(Color tintColor, Color textColor = default(Color), Color framebackground = default(Color), SVGImageSize size = SVGImageSize.Medium, ImageSource source = null, string titleText = "", string svgPath = null, bool isTint = true, bool isRectangle = false)
        {
            // Each assignment below may fire a callback that renders with only what has been set
            // so far. For example, Source is set before IsRectangle, so that render still sees the
            // default true. The explicit RenderImage call at the end renders once more with every
            // argument, and because renders run in order, this last one decides the content.
            FrameBackgroundColor = framebackground;
            TintColor = tintColor;
            TextColor = textColor;
            Size = size;
            Source = source;
            TitleText = titleText;
            SvgPath = svgPath;
            IsTint = isTint;
            IsRectangle = isRectangle;
            RenderImage(framebackground, tintColor, textColor, size, source, titleText, svgPath, IsTint, IsRectangle);
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public bool IsTint
        {
            get { return (bool)GetValue(IsTintProperty); }
            set { SetValue(IsTintProperty, value); }
        }

        public bool IsRectangle
        {
            get { return (bool)GetValue(IsRectangleProperty); }
            set { SetValue(IsRectangleProperty, value); }
        }

        public Color FrameBackgroundColor
        {
            get { return (Color)GetValue(FrameBackgroundColorProperty); }
            set { SetValue(FrameBackgroundColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public SVGImageSize Size
        {
            get { return (SVGImageSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public string SvgPath
        {
            get { return (string)GetValue(SvgPathProperty); }
            set { SetValue(SvgPathProperty, value); }
        }

        public Aspect ImageAspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CYVIVANImageView)bindable;
            // A new image re-renders with it. Changing from an image to null re-renders so the
            // photo gives way to initials or an icon.
            if (newValue != null)
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, (ImageSource)newValue, view.TitleText, view.SvgPath, view.IsTint, view.IsRectangle);
                return;
            }
            if (oldValue != null && newValue == null)
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, null, view.TitleText, view.SvgPath, view.IsTint, view.IsRectangle);
            }
        }

        private static void SizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CYVIVANImageView)bindable;
            // A change to Medium does not re-render, so the current child keeps its previous size
            // until another property triggers a render. Any other size re-renders at once.
            if ((SVGImageSize)newValue != SVGImageSize.Medium)
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, (SVGImageSize)newValue, view.Source, view.TitleText, view.SvgPath, view.IsTint, view.IsRectangle);
            }
        }

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CYVIVANImageView)bindable;
            // Non-blank text re-renders with it. Going from non-blank to blank re-renders with a
            // null title, and blank to blank does nothing.
            if (!string.IsNullOrWhiteSpace((string)newValue))
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, view.Source, (string)newValue, view.SvgPath, view.IsTint, view.IsRectangle);
                return;
            }
            if (!string.IsNullOrWhiteSpace((string)oldValue) && string.IsNullOrWhiteSpace((string)newValue))
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, view.Source, null, view.SvgPath, view.IsTint, view.IsRectangle);
            }
        }

        private static void SvgPathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CYVIVANImageView)bindable;
            // A path containing "Blank.svg" matches neither branch, so it never re-renders. Any
            // other non-blank path gets the prefix exactly once: "Icon.svg" becomes
            // "TalmeDor.UK.Images.Icon.svg", and an already prefixed path stays as it is.
            if (!string.IsNullOrWhiteSpace((string)newValue) && !((string)newValue).Contains("Blank.svg"))
            {
                string path = newValue.ToString().Contains("TalmeDor.UK.Images.") ? newValue.ToString() : "TalmeDor.UK.Images." + newValue.ToString();
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, view.Source, view.TitleText, path, view.IsTint, view.IsRectangle);
                return;
            }
            // Clearing a path re-renders with null. Unless there is a photo or initials, that
            // reaches the tinted SVG branch, whose view does no setup for a blank path.
            if (!string.IsNullOrWhiteSpace((string)oldValue) && string.IsNullOrWhiteSpace((string)newValue))
            {
                view.RenderImage(view.FrameBackgroundColor, view.TintColor, view.TextColor, view.Size, view.Source, view.TitleText, null, view.IsTint, view.IsRectangle);
            }
        }

        private static void AspectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CYVIVANImageView)bindable;
            // Re-renders so the photo is drawn again with the new aspect.
            if (newValue is Aspect)
            {
                // Runs the render on the main thread, reading every property at the moment it
                // runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    control.RenderImage(control.FrameBackgroundColor, control.TintColor, control.TextColor, control.Size, control.Source, control.TitleText, control.SvgPath, control.IsTint, control.IsRectangle);
                });
            }
        }

        private void RenderImage(Color framebackground, Color tintColor, Color textColor, SVGImageSize size, ImageSource source, string titleText, string svgPath, bool isTint = true, bool isRectangle = false)
        {
            // On the main thread the render runs synchronously, so Content is replaced before the
            // caller continues. From any other thread it is queued and happens later.
            if (MainThread.IsMainThread)
            {
                RenderUIAsync(framebackground, tintColor, textColor, size, source, titleText, svgPath, isTint, isRectangle);
                return;
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RenderUIAsync(framebackground, tintColor, textColor, size, source, titleText, svgPath, isTint, isRectangle);
            });
        }

        /// <summary>
        /// Runs synchronously and must be on the main thread, because it builds views and sets
        /// Content. Branches are tried in order: photo, initials, untinted SVG, tinted SVG.
        /// </summary>
        private void RenderUIAsync(Color framebackground, Color tintColor, Color textColor, SVGImageSize size, ImageSource source, string titleText, string svgPath, bool isTint, bool isRectangle)
        {
            if (!string.IsNullOrWhiteSpace(svgPath) && !svgPath.Contains("TalmeDor.UK.Images."))
            {
                // Writing back to SvgPath fires SvgPathPropertyChanged, which (unless the path
                // contains "Blank.svg") renders once more with the prefixed value. That second
                // pass does not write again, because the prefix is then present.
                SvgPath = svgPath = "TalmeDor.UK.Images." + svgPath;
            }
            _mainContent = null;
            // A source whose string form is exactly "File: " counts as no photo and falls through
            // to initials or an icon.
            if (source != null && !source.ToString().Equals("File: "))
            {
                // On Android, when the stored "AppVersion" preference is below 23 (or unset, which
                // reads as 0), the photo uses RoundedImageView. All other cases use
                // CircleImageView, and both take the current ImageAspect on their _picImage.
                if (Device.RuntimePlatform == "Android" && Preferences.Get("AppVersion", 0) < 23)
                {
                    _mainContent = new RoundedImageView(source, size, isRectangle) { _picImage = { Aspect = ImageAspect } };
                }
                else
                {
                    _mainContent = new CircleImageView(source, size, isRectangle) { _picImage = { Aspect = ImageAspect } };
                }
            }
            else if (!string.IsNullOrWhiteSpace(titleText))
            {
                // Initials win over any SVG whenever there is no photo and TitleText is non-blank.
                _mainContent = new InitialImageView(titleText, size, textColor, framebackground, tintColor);
            }
            else if (!isTint && svgPath != null)
            {
                // With tinting off, the icon's tint comes from the resource lookup for
                // SvgImageColor.Default inside CYVIVANSvgImageView.
                _mainContent = new CYVIVANSvgImageView(svgPath, size, size, SvgImageColor.Default, null);
            }
            else
            {
                // Reached when tinting is on or the path is null. A null or blank path yields an
                // icon view with no size, path or tint set.
                _mainContent = new CYVIVANSvgImageView(svgPath, size, size, tintColor);
            }
            Content = _mainContent;
        }
    }
}
