using System;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Single-choice list of images; items are the image bytes, or the same as base64 text.
    /// </summary>
    public class CYVIVANRadioImageList : CYVIVANRadioTextList
    {
        public CYVIVANRadioImageList(double screenWidth) : base(screenWidth)
        {
        }

        protected override BindableProperty ItemCheckedProperty => CYVIVANRadioImage.CheckedProperty;

        protected override View CreateItem(object item)
        {
            byte[] image = item as byte[];
            if (image == null && item is string base64 && !string.IsNullOrWhiteSpace(base64))
            {
                try
                {
                    image = Convert.FromBase64String(base64);
                }
                catch (FormatException)
                {
                    image = null;
                }
            }
            return new CYVIVANRadioImage { Style = RadioButtonStyle, ImageString = image ?? new byte[0] };
        }
    }
}
