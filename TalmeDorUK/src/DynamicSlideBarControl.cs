/*
 * Renders a numeric slider question: a CYVIVANHandleSliderView with end labels, plus a floating
 * frame that shows the current value and an optional unit, layered in a RelativeLayout.
 * RenderControl creates the value label first and then calls RenderSliderQuestion, which needs
 * that label to seed its text and to update it. Each slider move snaps the value to a multiple of
 * the step size and writes the result both to the label and to the model's CurrentQuestionAnswer.
 * GetControlNameAndValue reads the label text, so it returns the last displayed string and works
 * only after RenderControl.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicSlideBarControl : IDynamicPageControl
    {
        CYVIVANSlider _sliAnswer;
        string _controlName;
        CYVIVANLabel _sliderCurrentValue;

        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // Returns the label's text rather than the slider's double. The answer is the en-US
            // formatted string shown after a move, or, before the first move, the trimmed
            // QuestionValue or the raw MinValue.
            return new KeyValuePair<string, string>(_controlName, _sliderCurrentValue.Text);
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new NotImplementedException();
        }

        public View RenderControl(ControlModel control)
        {
            _controlName = control.Name;
            // Created before RenderSliderQuestion runs, because that method assigns its Text and
            // places it inside the label container.
            _sliderCurrentValue = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["DarkBackgroundMediumLabelStyle"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                Text = string.Empty
            };

            var sliderViewProperties = new CustomControls.SliderViewProperties
            {
                MinLabelPosition = CustomControls.GridLabelPosition.Left,
                MaxLabelPosition = CustomControls.GridLabelPosition.Right,
                MinLabelText = string.IsNullOrWhiteSpace(control.SlidebarLeftLabelText) ? control.MinValue :
                                string.IsNullOrWhiteSpace(control.MinValue) ? control.SlidebarLeftLabelText :
                               string.Format("{0} ({1})", control.SlidebarLeftLabelText, control.MinValue),

                MaxLabelText = string.IsNullOrWhiteSpace(control.SlidebarRightLabelText) ? control.MaxValue :
                               string.IsNullOrWhiteSpace(control.MaxValue) ? control.SlidebarRightLabelText :
                               string.Format("{0} ({1})", control.SlidebarRightLabelText, control.MaxValue),

                TextColor = Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                HandleColor = Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                HandleThickness = 0.5,
                FontSize = Xamarin.Forms.NamedSize.Medium,
                UnitCode = control.UnitCode
            };

            var labelContainer = new Frame
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                HorizontalOptions=LayoutOptions.Center,
                HasShadow = false,
                CornerRadius=3,
                Padding=new Thickness(5),
                WidthRequest= string.IsNullOrWhiteSpace(control.UnitCode) ? 30:-1
            };
            // These heights place the value frame. Its top sits at parent.Y + 120 - (50 + 30),
            // which is 40 units below the parent's Y.
            int labelContainerHeight = 50;  //height of the label container
            int handleHeight = 120; //height of handle

            var handleSlider = new CYVIVANHandleSliderView(sliderViewProperties, RenderSliderQuestion(labelContainer,control), handleHeight)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            RelativeLayout relativeLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };

            // The slider view is pinned at the parent's origin and made 3 units narrower than the
            // parent. No height constraint is given, so it sizes itself.
            relativeLayout.Children.Add(handleSlider
                , Constraint.RelativeToParent(x => 0)
                , Constraint.RelativeToParent(y => 0)
                , Constraint.RelativeToParent(parent => parent.Width-3)
            );

            // The value frame is added after the slider and receives no x constraint. It spans the
            // parent's width, with the frame itself centred horizontally inside its ContentView.
            relativeLayout.Children.Add(new ContentView { Content = labelContainer },
                null,
                Constraint.RelativeToParent(parent => parent.Y + (handleHeight) - (labelContainerHeight + 30)),                
                Constraint.RelativeToParent(parent => parent.Width)
                );

            relativeLayout.Margin = new Thickness(0, 15);
            return relativeLayout;
        }

        ContentView RenderSliderQuestion(Frame labelContainer, ControlModel control)
        {
            // A blank MaxValue gives a maximum of 0.1 and a blank MinValue a minimum of 0. Given
            // values are parsed with en-US rules, so a decimal point, not a comma, marks the
            // fraction.
            this._sliAnswer = new CYVIVANSlider()
            {
                SliderColor = Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                Maximum = string.IsNullOrWhiteSpace(control.MaxValue) ? 0.1 : Convert.ToDouble(control.MaxValue, CultureInfo.GetCultureInfo("en-US")),
                Minimum = string.IsNullOrWhiteSpace(control.MinValue) ? 0.0 : Convert.ToDouble(control.MinValue, CultureInfo.GetCultureInfo("en-US")),
                ImageResource = "TalmeDor.UK.Images.Slider_Oval_Icon.svg"
            };

            double min = string.IsNullOrWhiteSpace(control.MinValue) ? 0 : Convert.ToDouble(control.MinValue, CultureInfo.GetCultureInfo("en-US"));
            // A step of zero would make the step count in CalculateSliderValue non-finite, so 0.1
            // is used instead.
            double step = control.SlidebarStepSize == 0 ? 0.1 : control.SlidebarStepSize;
            // The trimmed QuestionValue sets both the slider and the label text verbatim. Without
            // it, both start at the minimum, and the label shows "0" when MinValue is blank as
            // well.
            this._sliAnswer.Value = string.IsNullOrWhiteSpace(control.QuestionValue) ? min : Convert.ToDouble(control.QuestionValue.Trim(), CultureInfo.GetCultureInfo("en-US"));
            _sliderCurrentValue.Text= string.IsNullOrWhiteSpace(control.QuestionValue) ? (string.IsNullOrWhiteSpace(control.MinValue)? "0":control.MinValue): control.QuestionValue.Trim();

            var stackLayout = new StackLayout();

            // The handler is attached after Value is seeded, so the initial value is not snapped
            // and does not write CurrentQuestionAnswer.
            this._sliAnswer.ValueChanged += (object sender, ValueChangedEventArgs e) =>
            {
                // Round to the nearest interval
                control.CurrentQuestionAnswer=_sliderCurrentValue.Text = CalculateSliderValue(e.NewValue, min, step);                                
            };

            stackLayout.Children.Add(this._sliAnswer);

            // Without a unit, the value label is the frame's only content. With a unit, the unit
            // label sits to the right of the value in a horizontal stack.
            if (string.IsNullOrWhiteSpace(control.UnitCode))
                labelContainer.Content = _sliderCurrentValue;
            else
            {
                labelContainer.Content = new StackLayout
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultEndToEndLayoutStyle"],
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 5,
                    Children =
                {
                      _sliderCurrentValue,
                      new CYVIVANLabel{Style=(Style)Xamarin.Forms.Application.Current.Resources["DarkBackgroundSmallLeftLabelStyle"],
                                   Text= control.UnitCode,
                                  }
                    }
                };
            }

            // The horizontal padding comes from GenericMethods.GetPlatformSpecificValue with the
            // candidates 10, 0 and 0; the vertical padding is 0.
            return new ContentView
            {
                Content = stackLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(GenericMethods.GetPlatformSpecificValue<int>(10, 0, 0), 0),
            };
        }

        private string CalculateSliderValue(double newValue,double min,double step)
        {
            // Snaps to the nearest multiple of step counted from zero. For example, with step 0.5,
            // 3.3 / 0.5 = 6.6 rounds to 7, giving 3.5. Math.Round uses banker's rounding, so an
            // exact half such as 2.5 steps goes to 2.
            var steps = Math.Round((newValue) / step);
            // Writing the snapped value back raises ValueChanged again. That second pass finds the
            // value already on a step, so it settles.
            this._sliAnswer.Value = steps*step;
            
            return (steps*step).ToString(CultureInfo.GetCultureInfo("en-US"));
        }
    }
}
