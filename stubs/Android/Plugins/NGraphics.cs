// Stand-in of NGraphics with its Android platform, which 002 uses to turn the app's embedded SVG
// images into bitmaps: an SVG graphic is read (its size kept) and drawn on an image canvas whose
// image is a blank bitmap of the canvas size in pixels. The drawing itself does nothing.
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace NGraphics
{
    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; }
        public double Height { get; }
    }

    public interface IImage { }

    public interface ICanvas { }

    public interface IImageCanvas : ICanvas
    {
        IImage GetImage();
    }

    public interface IPlatform
    {
        IImageCanvas CreateImageCanvas(Size size, double scale = 1.0, bool useTransparency = true);
    }

    public class BitmapImage : IImage
    {
        public BitmapImage(Android.Graphics.Bitmap bitmap) { Bitmap = bitmap; }
        public Android.Graphics.Bitmap Bitmap { get; }
    }

    public class AndroidPlatform : IPlatform
    {
        public IImageCanvas CreateImageCanvas(Size size, double scale = 1.0, bool useTransparency = true) => new BitmapCanvas(size, scale);

        private sealed class BitmapCanvas : IImageCanvas
        {
            private readonly int _width, _height;

            public BitmapCanvas(Size size, double scale)
            {
                _width = (int)Math.Ceiling(size.Width * scale);
                _height = (int)Math.Ceiling(size.Height * scale);
            }

            public IImage GetImage() => new BitmapImage(Android.Graphics.Bitmap.CreateBitmap(_width, _height, Android.Graphics.Bitmap.Config.Argb8888));
        }
    }

    /// <summary>A vector graphic read from SVG: its size from the width/height (or viewBox) of the svg element.</summary>
    public class Graphic
    {
        private Graphic(Size size) { Size = size; }

        public Size Size { get; }

        public static Graphic LoadSvg(TextReader reader)
        {
            var svg = XDocument.Load(reader).Root;
            var viewBox = ((string)svg.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            double Length(string name, int viewBoxIndex)
            {
                var text = ((string)svg.Attribute(name))?.Replace("px", string.Empty);
                if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)) return value;
                return viewBox?.Length == 4 ? double.Parse(viewBox[viewBoxIndex], CultureInfo.InvariantCulture) : 0;
            }
            return new Graphic(new Size(Length("width", 2), Length("height", 3)));
        }

        public void Draw(ICanvas canvas) { }
    }
}
