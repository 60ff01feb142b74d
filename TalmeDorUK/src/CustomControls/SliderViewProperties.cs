using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Side of the slider an end label is placed on.
    /// </summary>
    public enum GridLabelPosition
    {
        Left,
        Right
    }

    /// <summary>
    /// Look of a CYVIVANHandleSliderView: its end labels and the handle marks at both ends.
    /// </summary>
    public class SliderViewProperties
    {
        public GridLabelPosition MinLabelPosition { get; set; }

        public GridLabelPosition MaxLabelPosition { get; set; }

        public string MinLabelText { get; set; }

        public string MaxLabelText { get; set; }

        public Color TextColor { get; set; }

        public Color HandleColor { get; set; }

        public double HandleThickness { get; set; }

        public NamedSize FontSize { get; set; }

        public string UnitCode { get; set; }
    }
}
