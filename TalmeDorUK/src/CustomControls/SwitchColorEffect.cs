using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Effect that lets a platform colour a switch; without a platform effect of this name it does
    /// nothing.
    /// </summary>
    public class SwitchColorEffect : RoutingEffect
    {
        public SwitchColorEffect() : base("TalmeDor.UK.SwitchColorEffect")
        {
        }
    }
}
