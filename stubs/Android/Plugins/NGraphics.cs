// Stand-in of NGraphics with its Android platform, which TalmeDorUK.Droid uses to turn the app's embedded SVG
// images into bitmaps: an SVG graphic is read and drawn on an image canvas whose
// image is a blank bitmap of the canvas size in pixels. The drawing itself does nothing.
using System;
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

    /// <summary>A vector graphic read from SVG (the document must be well-formed XML).</summary>
    public class Graphic
    {
        public static Graphic LoadSvg(TextReader reader)
        {
            XDocument.Load(reader);
            return new Graphic();
        }

        public void Draw(ICanvas canvas) { }
    }
}
