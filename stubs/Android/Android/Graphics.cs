// Stand-in of Mono.Android's Android.Graphics (+ .Drawables) and Android.Media for TalmeDorUK.Droid. A Bitmap keeps
// the encoded image bytes it was decoded from, with the width and height its JPEG or PNG header
// gives (scaled and turned as the app asks), and compresses to those bytes; ExifInterface reads the
// orientation tag of a JPEG. Painting, shaders and filters draw nothing.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF); }

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public static Color Transparent => new Color(0);
        public static Color DarkGreen => new Color(0, 100, 0);
        public static Color DarkRed => new Color(139, 0, 0);
        public static Color LightGray => new Color(211, 211, 211);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static implicit operator int(Color color) => color._argb;
    }

    /// <summary>An image: the encoded bytes it came from (null for a blank one) and its size in pixels.</summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] _encoded;

        internal Bitmap(byte[] encoded, int width, int height) { _encoded = encoded; Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Android re-encodes the pixels in the given format and quality; this stub ignores both
        /// and writes back the bytes the bitmap was decoded from. A scaled, turned or cropped copy
        /// therefore writes the full original image, and a PNG asked for as Jpeg is still written
        /// as PNG. A blank bitmap writes nothing and gives false.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (_encoded != null) stream.Write(_encoded, 0, _encoded.Length);
            return _encoded != null;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(null, width, height);

        /// <summary>A copy of the region, turned by the matrix: a quarter turn swaps width and height.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            bool quarterTurn = m != null && Math.Abs(m.Degrees % 180) == 90;
            return new Bitmap(source._encoded, quarterTurn ? height : width, quarterTurn ? width : height);
        }

        /// <summary>
        /// Only Width and Height take the new values, and the encoded bytes stay those of the
        /// source.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(src._encoded, dstWidth, dstHeight);

        /// <summary>
        /// Android returns the alpha channel of the pixels and fills offsetXY; this stub ignores
        /// both arguments and gives a blank bitmap of the same size, whose Compress returns false.
        /// </summary>
        public Bitmap ExtractAlpha(Paint paint, int[] offsetXY) => new Bitmap(null, Width, Height);

        public void Recycle() { }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat() { }
            public static readonly CompressFormat Jpeg = new CompressFormat();
            public static readonly CompressFormat Png = new CompressFormat();
        }

        public sealed class Config : Java.Lang.Object
        {
            private Config() { }
            public static readonly Config Argb8888 = new Config();
        }

        /// <summary>Width and height from a PNG IHDR or a JPEG SOFn segment; null for anything else.</summary>
        internal static int[] ReadSize(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new[] { BigEndian(data, 16, 4), BigEndian(data, 20, 4) };
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return null;
            int offset = 2;
            while (offset + 9 < data.Length && data[offset] == 0xFF)
            {
                int marker = data[offset + 1];
                if (marker == 0xD8 || marker == 0x01 || marker == 0xFF) { offset += marker == 0xFF ? 1 : 2; continue; }
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame) return new[] { BigEndian(data, offset + 7, 2), BigEndian(data, offset + 5, 2) };
                offset += 2 + BigEndian(data, offset + 2, 2);
            }
            return null;
        }

        internal static int BigEndian(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++) value = value << 8 | data[offset + i];
            return value;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>Null when the bytes are no JPEG or PNG image, as Android gives for undecodable data.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(data, offset, length, null);

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                var data = buffer.ToArray();
                return Decode(data, 0, data.Length, opts);
            }
        }

        private static Bitmap Decode(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            var size = Bitmap.ReadSize(bytes);
            if (size == null) return null;
            // Android decodes at a power-of-two fraction: the sample size rounded down to a power of two.
            int sample = 1;
            while (opts != null && sample * 2 <= opts.InSampleSize) sample *= 2;
            if (opts != null)
            {
                opts.OutWidth = size[0] / sample;
                opts.OutHeight = size[1] / sample;
                if (opts.InJustDecodeBounds) return null;
            }
            return new Bitmap(bytes, size[0] / sample, size[1] / sample);
        }
    }

    public class Rect : Java.Lang.Object { }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    /// <summary>Keeps the rotation it was given, in degrees.</summary>
    public class Matrix : Java.Lang.Object
    {
        internal float Degrees { get; private set; }

        public bool PostRotate(float degrees) { Degrees += degrees; return true; }
        public bool PreRotate(float degrees) { Degrees += degrees; return true; }
    }

    /// <summary>
    /// Drawing does not change the bitmap it wraps, so compressing a bitmap after drawing on it
    /// writes the bytes it was decoded from.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        private readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap) { _bitmap = bitmap; }

        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;

        public void DrawColor(Color color, PorterDuff.Mode mode) { }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawRect(RectF rect, Paint paint) { }
        public bool ClipPath(Path path) => true;
        public int Save(SaveFlags saveFlags) => 1;
        public void Restore() { }
    }

    [Flags]
    public enum SaveFlags { Clip = 0x2 }

    [Flags]
    public enum PaintFlags { UnderlineText = 0x8 }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool Dither { get; set; }

        public void SetStyle(Style style) { }
        public Shader SetShader(Shader shader) => shader;
        public MaskFilter SetMaskFilter(MaskFilter maskfilter) => maskfilter;
        public ColorFilter SetColorFilter(ColorFilter filter) => filter;

        public sealed class Style : Java.Lang.Object
        {
            private Style() { }
            public static readonly Style Fill = new Style();
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            private Mode() { }
            public static readonly Mode Clear = new Mode();
            public static readonly Mode SrcAtop = new Mode();
            public static readonly Mode SrcIn = new Mode();
            public static readonly Mode Darken = new Mode();
            public static readonly Mode Multiply = new Mode();
        }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class MaskFilter : Java.Lang.Object { }

    public class BlurMaskFilter : MaskFilter
    {
        public BlurMaskFilter(float radius, Blur style) { }

        public sealed class Blur : Java.Lang.Object
        {
            private Blur() { }
            public static readonly Blur Normal = new Blur();
        }
    }

    public class Shader : Java.Lang.Object
    {
        public sealed class TileMode : Java.Lang.Object
        {
            private TileMode() { }
            public static readonly TileMode Mirror = new TileMode();
        }
    }

    public class RadialGradient : Shader
    {
        public RadialGradient(float centerX, float centerY, float radius, int centerColor, int edgeColor, TileMode tileMode) { }
    }

    public class Path : Java.Lang.Object
    {
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { }

        public sealed class Direction : Java.Lang.Object
        {
            private Direction() { }
            public static readonly Direction Cw = new Direction();
        }
    }

    public class Typeface : Java.Lang.Object { }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Stream stream) { Bitmap = BitmapFactory.DecodeStream(stream); }

        public Bitmap Bitmap { get; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) { }
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
    }

    public enum ShapeType { Rectangle = 0 }

    public class GradientDrawable : Drawable
    {
        public void SetColor(int argb) { }
        public void SetStroke(int width, int color) { }
        public void SetCornerRadius(float radius) { }
        public void SetShape(ShapeType shape) { }
    }

    public class StateListDrawable : Drawable
    {
        public void AddState(int[] stateSet, Drawable drawable) { }
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }

    public enum Adjust { Lower = -1, Raise = 1 }

    [Flags]
    public enum VolumeNotificationFlags { ShowUi = 1 }

    public enum Orientation { Normal = 1 }

    /// <summary>Nothing is plugged in: no wired or Bluetooth headset.</summary>
    public class AudioManager : Java.Lang.Object
    {
        public bool WiredHeadsetOn => false;
        public bool BluetoothA2dpOn => false;
        public bool SpeakerphoneOn { get; set; }

        public void AdjustStreamVolume(Stream streamType, Adjust direction, VolumeNotificationFlags flags) { }
    }

    /// <summary>Reads the orientation tag (its raw code, 1 to 8) from the EXIF block of a JPEG.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly int? _orientation;

        public ExifInterface(System.IO.Stream inputStream)
        {
            using (var buffer = new MemoryStream())
            {
                inputStream.CopyTo(buffer);
                _orientation = ReadOrientation(buffer.ToArray());
            }
        }

        /// <summary>
        /// Android's ExifInterface reads many tags; this stub reads only the orientation, so any
        /// other tag gives defaultValue. It also gives defaultValue when no orientation entry is
        /// found in the first image file directory of the EXIF block.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && _orientation.HasValue ? _orientation.Value : defaultValue;

        private static int? ReadOrientation(byte[] jpeg)
        {
            int offset = 2;
            while (jpeg.Length > 4 && jpeg[0] == 0xFF && jpeg[1] == 0xD8 && offset + 4 < jpeg.Length && jpeg[offset] == 0xFF)
            {
                int marker = jpeg[offset + 1], length = Graphics.Bitmap.BigEndian(jpeg, offset + 2, 2);
                if (marker == 0xDA || marker == 0xD9) break;
                if (marker == 0xE1 && offset + 10 + 8 < jpeg.Length && Graphics.Bitmap.BigEndian(jpeg, offset + 4, 4) == 0x45786966)
                {
                    int tiff = offset + 10;
                    bool little = jpeg[tiff] == 'I';
                    int Read(int at, int size)
                    {
                        int value = 0;
                        for (int i = 0; i < size; i++) value |= jpeg[at + i] << (8 * (little ? i : size - 1 - i));
                        return value;
                    }
                    int ifd = tiff + Read(tiff + 4, 4);
                    if (ifd + 2 > jpeg.Length) return null;
                    int count = Read(ifd, 2);
                    for (int entry = ifd + 2; count-- > 0 && entry + 12 <= jpeg.Length; entry += 12)
                    {
                        if (Read(entry, 2) == 0x0112) return Read(entry + 8, 2);
                    }
                    return null;
                }
                offset += 2 + length;
            }
            return null;
        }
    }
}

// Imported by TalmeDorUK.Droid files that use nothing of them; a namespace exists in an assembly only with a type in it.
namespace Android.Media.Audiofx
{
    public class AudioEffect : Java.Lang.Object { }
}

namespace Android.Opengl
{
    public static class GLES20 { }
}
