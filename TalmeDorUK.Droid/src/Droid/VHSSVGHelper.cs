using System;
using System.IO;
using System.Reflection;
using NGraphics;

namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Renders an SVG image embedded in an assembly through NGraphics.
    /// </summary>
    public class VHSSVGHelper
    {
        /// <summary>
        /// Reads the SVG embedded at resourcePath in the assembly and draws it on a canvas of the
        /// given size and scale, made by createPlatformImageCanvas.
        /// </summary>
        /// <returns>The canvas, whose GetImage gives the rendered image.</returns>
        public IImageCanvas RenderSvgToImage(Size size, double scale, Func<Size, double, IImageCanvas> createPlatformImageCanvas, string resourcePath, Assembly assembly)
        {
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourcePath)))
            {
                var graphic = Graphic.LoadSvg(reader);
                var canvas = createPlatformImageCanvas(size, scale);
                graphic.Draw(canvas);
                return canvas;
            }
        }
    }
}
