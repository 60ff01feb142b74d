using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Search bar drawn on the plain background of its rounded frame.
    /// </summary>
    public class CYVIVANSearchBar : SearchBar
    {
    }
}
