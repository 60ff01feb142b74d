/*
 * Declares calls to measure a font's height and find the closest font by name and height.
 */
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public interface IFontManager
    {
        double GetHeight(Font font);
        Font FindClosest(string name, double desiredHeight);
    }
}
