using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// A slider view with a handle mark at each end and the end labels below it, each on the side
    /// its properties give.
    /// </summary>
    public class CYVIVANHandleSliderView : StackLayout
    {
        public CYVIVANHandleSliderView(SliderViewProperties properties, View sliderView, int handleHeight)
        {
            HeightRequest = handleHeight;
            var handleGrid = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } }
            };
            handleGrid.Children.Add(CreateHandle(properties), 0, 0);
            handleGrid.Children.Add(sliderView, 1, 0);
            handleGrid.Children.Add(CreateHandle(properties), 2, 0);

            var labelGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Star } }
            };
            labelGrid.Children.Add(CreateLabel(properties, properties.MinLabelText, properties.MinLabelPosition), properties.MinLabelPosition == GridLabelPosition.Left ? 0 : 1, 0);
            labelGrid.Children.Add(CreateLabel(properties, properties.MaxLabelText, properties.MaxLabelPosition), properties.MaxLabelPosition == GridLabelPosition.Left ? 0 : 1, 0);

            Children.Add(handleGrid);
            Children.Add(labelGrid);
        }

        private static BoxView CreateHandle(SliderViewProperties properties)
        {
            return new BoxView { Color = properties.HandleColor, WidthRequest = properties.HandleThickness, VerticalOptions = LayoutOptions.Fill };
        }

        private static CYVIVANLabel CreateLabel(SliderViewProperties properties, string text, GridLabelPosition position)
        {
            return new CYVIVANLabel
            {
                Text = text,
                TextColor = properties.TextColor,
                FontSize = Device.GetNamedSize(properties.FontSize, typeof(Label)),
                HorizontalTextAlignment = position == GridLabelPosition.Left ? TextAlignment.Start : TextAlignment.End
            };
        }
    }
}
