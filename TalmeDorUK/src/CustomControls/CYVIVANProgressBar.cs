using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Linear progress bar given in percent, filled in one colour over another.
    /// </summary>
    public class CYVIVANProgressBar : ProgressBar
    {
        public CYVIVANProgressBar(Color filledColor, Color defaultColor)
        {
            ProgressColor = filledColor;
            BackgroundColor = defaultColor;
        }

        /// <summary>
        /// Progress from 0 to 100.
        /// </summary>
        public double CurrentProgressPercent
        {
            get { return Progress * 100; }
            set { Progress = value / 100; }
        }
    }
}
