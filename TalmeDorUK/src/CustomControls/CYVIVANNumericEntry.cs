using System.Linq;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Numeric entry: the renderer keeps the text a number (with NumberAfterPrecision decimals when
    /// IsDecimal), caps it at NumberMaxValue and formats it with Mask, where 'X' stands for a typed
    /// character and every other character is inserted.
    /// </summary>
    public class CYVIVANNumericEntry : CYVIVANEntry
    {
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(CYVIVANNumericEntry), null);

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Largest value accepted; 0 means no limit.
        /// </summary>
        public double NumberMaxValue { get; set; }

        public int NumberAfterPrecision { get; set; } = 2;

        /// <summary>
        /// The text without the characters the mask inserted, e.g. "123-456" under "XXX-XXX" gives
        /// "123456".
        /// </summary>
        public string UnFormatedText
        {
            get
            {
                if (string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(Mask))
                {
                    return Text;
                }
                var literals = Mask.Where(x => x != 'X' && !char.IsLetterOrDigit(x)).ToArray();
                return new string(Text.Where(x => !literals.Contains(x)).ToArray());
            }
        }
    }
}
