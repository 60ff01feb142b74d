/*
 * Shows a short status text as one tail-truncating label inside a rounded, styled frame. Text,
 * TextColor and FrameBackgroundColor are bindable strings, and OnPropertyChanged copies each
 * change onto the label or the frame, parsing the colours as hex. The static change callbacks
 * write the new value back through the property; setting an equal value raises no further change,
 * so that loop stops after one pass. FrameWidthRequset and IsIncreaseFontSize are write-only and
 * act directly on the label.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK
{
    public class CYVIVANStatusLabelControl : Frame
    {
        public static readonly BindableProperty FrameBackgroundColorProperty =
            BindableProperty.Create(nameof(FrameBackgroundColor), typeof(string), typeof(CYVIVANStatusLabelControl), null, BindingMode.TwoWay, propertyChanged: FrameBackgroundColorPropertyChanged);



        public static readonly BindableProperty TextColorProperty =
         BindableProperty.Create(nameof(TextColor), typeof(string), typeof(CYVIVANStatusLabelControl), null, BindingMode.TwoWay, propertyChanged: TextColorPropertyChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CYVIVANStatusLabelControl), null, BindingMode.TwoWay, propertyChanged: TitleTextPropertyChanged);

        CYVIVANLabel _intialLabel;
        public string FrameBackgroundColor
        {
            get { return (string)GetValue(FrameBackgroundColorProperty); }
            set { SetValue(FrameBackgroundColorProperty, value); }
        }


        public string TextColor
        {
            get { return (string)GetValue(TextColorProperty); }
            set
            {
                // This setter also colours the label at once; values that arrive through bindings
                // reach the label via OnPropertyChanged instead.
                _intialLabel.TextColor = Color.FromHex(value);
                SetValue(TextColorProperty, value);
            }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public double FrameWidthRequset
        {
            set
            {
                // Sets the width of the inner label, not of the frame.
                _intialLabel.WidthRequest = value;
            }
        }
        public double IsIncreaseFontSize
        {
            set
            {
                // The value scales the micro size. With 1.5, the first platform gets micro times
                // 1.3, the second gets micro times 1.5, and the third keeps plain micro.
                _intialLabel.FontSize = GenericMethods.GetPlatformSpecificValue(Device.GetNamedSize(NamedSize.Micro, typeof(Label)) * (value - 0.2), Device.GetNamedSize(NamedSize.Micro, typeof(Label)) * (value), Device.GetNamedSize(NamedSize.Micro, typeof(Label)));                
                // Above 1.2 the label gets the wider 20 by 4 margin, otherwise 15 by 2; so 1.5
                // gives 20,4 and 1.0 gives 15,2.
                _intialLabel.Margin = new Thickness(value > 1.2 ? 20 : 15, value > 1.2 ? 4 : 2, value > 1.2 ? 20 : 15, value > 1.2 ? 4 : 2);
            }
        }

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CYVIVANStatusLabelControl status = (CYVIVANStatusLabelControl)bindable;
            if (newValue != null) { status.Text = (string)newValue; }
        }

        private static void FrameBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CYVIVANStatusLabelControl status = (CYVIVANStatusLabelControl)bindable;
            // A null value is not written back here, but OnPropertyChanged still handles it by
            // resetting the frame to the default background.
            if (newValue != null) { status.FrameBackgroundColor = (string)newValue; }
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CYVIVANStatusLabelControl status = (CYVIVANStatusLabelControl)bindable;
            if (newValue != null) { status.TextColor = (string)newValue; }
        }
        #region
        public CYVIVANStatusLabelControl()
        {
            // Starts at the micro font size with the smaller 15 by 2 margin, which
            // IsIncreaseFontSize also keeps for scales up to 1.2.
            _intialLabel = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["defaultMediumLabelStyle"],
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(15, 2),
            };
            Style = (Style)Application.Current.Resources["defaultFrameStyle"];
            // The corner radius is chosen per platform: 10 on the first platform, 20 on the other
            // two.
            CornerRadius = GenericMethods.GetPlatformSpecificValue(10, 20, 20);
            Content = _intialLabel;
            
        }


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Text):
                    {
                        _intialLabel.Text = Text;
                        break;
                    }
                case nameof(FrameBackgroundColor):
                    {
                        // A null colour resets the frame to the default background instead of
                        // being parsed as hex.
                        BackgroundColor = FrameBackgroundColor == null ? Color.Default : Color.FromHex(FrameBackgroundColor);
                        break;
                    }
                case nameof(TextColor):
                    {
                        // A list cell losing its item (BindingContext null) binds no colour; the
                        // static callback skips null too.
                        if (TextColor != null)
                        {
                            _intialLabel.TextColor = Color.FromHex(TextColor);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

    }
}
