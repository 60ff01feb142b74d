/*
 * Exercises TalmeDorUK's Xamarin.Forms controls and validation behaviours without a device. Each
 * test builds a control or page in code and drives it by setting properties such as Text, Checked,
 * Time or Value. It then asserts on the validity flags, the error text or the reported answer. The
 * constructor calls TestHost.EnsureStarted so that Forms services and the shared Application
 * resources exist before any control is made. Tests that add resources write into that same
 * Application.Current, so those entries stay in place for the tests that run after them.
 */
using System.Collections.Generic;
using System.Linq;
using TalmeDor.UK;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xunit;
using static TalmeDor.UK.Utilities.Enums;

namespace App.Tests
{
    public class AppTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test. The Lazy
        /// inside TestHost makes the real setup happen only once.
        /// </summary>
        public AppTests() => TestHost.EnsureStarted();

        /// <summary>
        /// Builds question Q1 with options Red/r, Green/g (preselected) and Blue/b. The tests cast
        /// the result of RenderControl to the bare list when isRequired and range are null. When a
        /// rule is set, they cast it to a CYVIVANStackLayout that wraps the list and an error
        /// label.
        /// </summary>
        private static ControlModel Question(string isRequired = null, string range = null) => new ControlModel
        {
            Name = "Q1",
            Text = "Which?",
            IsRequired = isRequired,
            RequiredErrorMessage = "Pick one",
            ValidationRange = range,
            RangeErrorMessage = "Pick one or two",
            OptionSelectList = new List<OptionSelectModel>
            {
                new OptionSelectModel { DisplayText = "Red", Value = "r" },
                new OptionSelectModel { DisplayText = "Green", Value = "g", IsSelected = true },
                new OptionSelectModel { DisplayText = "Blue", Value = "b" },
            }
        };

        [Fact]
        public void Required_entry_is_flagged_while_empty_and_passes_once_filled()
        {
            // ClassId supplies the display name that fills {0} in each message.
            var entry = new CYVIVANEntry { ClassId = "First name" };
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, "{0} is required"));
            var behavior = new EntryValidationBehavior();
            entry.Behaviors.Add(behavior);

            // Whitespace-only text counts as empty for the required rule. Because the behaviour is
            // attached through Behaviors, setting Text is enough to validate, with no explicit
            // call.
            entry.Text = "  ";
            Assert.True(behavior.IsNotValid);
            Assert.Equal("First name is required", behavior.ValidationError);

            entry.Text = "Ann";
            Assert.True(behavior.IsValid);
            // Once the text passes, the error text is reset to empty rather than left at the last
            // message.
            Assert.Equal(string.Empty, behavior.ValidationError);
        }

        [Fact]
        public void Entry_rules_check_length_and_pattern_only_of_given_text()
        {
            // StyleId holds the minimum length, 4, which fills {1}. The template has no space
            // before {1}, yet the expected text reads 'needs 4', so the value arrives with a
            // leading space.
            var entry = new CYVIVANEntry { ClassId = "Code", StyleId = "4", Pattern = "^[0-9]+$" };
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, "{0} needs{1} characters"));
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, "{0} takes digits"));
            // The behaviour is not added to Behaviors, so it runs only when ValidateControl is
            // called by hand.
            var behavior = new EntryValidationBehavior();

            entry.Text = "12";
            behavior.ValidateControl(entry);
            // '12' has two characters against a minimum of four, so the length message is the one
            // reported.
            Assert.Equal("Code needs 4 characters", behavior.ValidationError);

            entry.Text = "12ab";
            behavior.ValidateControl(entry);
            // '12ab' reaches four characters and passes the length rule, but it fails the
            // digits-only pattern.
            Assert.Equal("Code takes digits", behavior.ValidationError);

            // Empty text passes both rules, because length and pattern apply only to text that was
            // typed, and no IsRequired rule is listed.
            entry.Text = string.Empty;
            behavior.ValidateControl(entry);
            Assert.True(behavior.IsValid);
        }

        [Fact]
        public void Editor_passes_text_matching_its_pattern_and_numbers_inside_its_range()
        {
            // Range '1-10' is a low-high pair. The pattern rule is added before the range rule.
            var editor = new CYVIVANEditor { ClassId = "Dose", Pattern = "^[0-9]+$", Range = "1-10" };
            editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, "{0} takes digits"));
            editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRange, "{0} is 1 to 10"));
            var behavior = new EditorValidationBehavior();

            editor.Text = "7";
            behavior.ValidateControl(editor);
            Assert.True(behavior.IsValid);

            // '11' matches the digit pattern but lies above 10, so only the range message appears.
            editor.Text = "11";
            behavior.ValidateControl(editor);
            Assert.Equal("Dose is 1 to 10", behavior.ValidationError);

            // 'x' is not a number either, yet the expected message is the pattern's, the rule that
            // comes first.
            editor.Text = "x";
            behavior.ValidateControl(editor);
            Assert.Equal("Dose takes digits", behavior.ValidationError);
        }

        [Fact]
        public void Editor_range_rule_refuses_typed_text_that_is_not_a_number()
        {
            // With no pattern set, the range rule alone has to reject text that does not read as a
            // number.
            var editor = new CYVIVANEditor { ClassId = "Dose", Range = "1-10" };
            editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRange, "{0} is 1 to 10"));
            var behavior = new EditorValidationBehavior();
            editor.Behaviors.Add(behavior);

            editor.Text = "5x";

            Assert.False(behavior.IsValid);
            Assert.Equal("Dose is 1 to 10", behavior.ValidationError);
        }

        [Fact]
        public void Form_check_looks_only_at_the_controls_the_page_now_holds()
        {
            // A new CYVIVANAdvanceEditor starts with IsValid false, so the page holding it is
            // expected to be invalid.
            var page = new BaseContentPage { Content = new StackLayout { Children = { new CYVIVANAdvanceEditor() } } };
            Assert.False(page.IsFormValid());

            // After Content is replaced, IsFormValid must look only at the new children. The old
            // invalid editor no longer counts.
            page.Content = new StackLayout { Children = { new CYVIVANAdvanceEditor { IsValid = true } } };
            Assert.True(page.IsFormValid());
        }

        [Fact]
        public void Busy_indicator_turned_off_hides_even_with_a_text_set_while_it_was_on()
        {
            // ShowBusyIndicator and IndicatorText are static members of App, shared by every test.
            // The text is set while the indicator is shown.
            TalmeDor.UK.App.ShowBusyIndicator = true;
            TalmeDor.UK.App.IndicatorText = "Saving";

            // Turning the indicator off must leave no dialog showing, even though the text changed
            // while it was on.
            TalmeDor.UK.App.ShowBusyIndicator = false;

            Assert.Null(Acr.UserDialogs.UserDialogs.Showing);
        }

        [Fact]
        public void Multi_select_question_reports_the_boxes_the_person_checked()
        {
            // The control keeps the list it renders, so GetControlNameAndValues reads the current
            // state of the boxes.
            var control = new DynamicMultiSelectControl();
            var list = (CYVIVANCheckBoxList)control.RenderControl(Question());
            var boxes = list.Children.OfType<CYVIVANCheckBox>().ToList();

            // Blue is checked first, then preselected Green is cleared, then Red is checked. The
            // expected answer ['b','r'] follows the order in which boxes were checked, not the
            // order of the list.
            boxes[2].Checked = true;
            boxes[1].Checked = false;
            boxes[0].Checked = true;

            var answer = control.GetControlNameAndValues();
            Assert.Equal("Q1", answer.Key);
            Assert.Equal(new[] { "b", "r" }, answer.Value);
        }

        [Fact]
        public void Multi_select_range_rule_rejects_too_many_checked_boxes()
        {
            // With a range rule, the list is child 0 of the wrapper and the error Label is child
            // 1.
            var wrapper = (CYVIVANStackLayout)new DynamicMultiSelectControl().RenderControl(Question(range: "1-2"));
            var list = (CYVIVANCheckBoxList)wrapper.Children[0];
            var boxes = list.Children.OfType<CYVIVANCheckBox>().ToList();

            // Green starts selected, so checking Red gives two checked boxes, which is inside 1-2.
            boxes[0].Checked = true;
            Assert.False(wrapper.IsNotValid);

            // Blue makes three checked boxes, above the top of 1-2. The wrapper flags itself and
            // shows RangeErrorMessage at once, without an explicit validate call.
            boxes[2].Checked = true;
            Assert.True(wrapper.IsNotValid);
            Assert.Equal("Pick one or two", ((Label)wrapper.Children[1]).Text);
        }

        [Fact]
        public void Single_select_question_keeps_one_choice_and_reports_its_value()
        {
            var control = new DynamicSingleSelectText();
            var list = (CYVIVANRadioTextList)control.RenderControl(Question());
            var radios = list.Children.OfType<CYVIVANRadioText>().ToList();
            // Before any tap, the answer is the preselected Green, value 'g'.
            Assert.Equal(new KeyValuePair<string, string>("Q1", "g"), control.GetControlNameAndValue());

            // Checking one radio clears the one checked before and moves SelectedIndex to its
            // position, 2.
            radios[2].Checked = true;

            Assert.False(radios[1].Checked);
            Assert.Equal(2, list.SelectedIndex);
            Assert.Equal(new KeyValuePair<string, string>("Q1", "b"), control.GetControlNameAndValue());
        }

        [Fact]
        public void Required_single_select_is_flagged_when_focused_without_a_choice()
        {
            var question = Question(isRequired: "true");
            // Clears Green's preselection so that no option starts chosen.
            question.OptionSelectList.ForEach(x => x.IsSelected = false);
            var wrapper = (CYVIVANStackLayout)new DynamicSingleSelectText().RenderControl(question);
            var list = (CYVIVANRadioTextList)wrapper.Children[0];

            // Focus alone triggers the required check. Checking any radio afterwards clears the
            // flag.
            list.Focus();
            Assert.True(wrapper.IsNotValid);

            list.Children.OfType<CYVIVANRadioText>().First().Checked = true;
            Assert.False(wrapper.IsNotValid);
        }

        [Fact]
        public void Numeric_minimum_after_required_refuses_a_negative_value()
        {
            // For the numeric behaviour, StyleId '0' is the minimum value; it fills {1} as ' 0'.
            var entry = new CYVIVANNumericEntry { ClassId = "Weight", StyleId = "0" };
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, "{0} is required"));
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, "{0} needs at least{1}"));
            var behavior = new NumberEntryValidationBehavior();

            // '-5' is not empty, so IsRequired passes. The minimum rule after it still has to
            // reject a value below 0.
            entry.Text = "-5";
            behavior.ValidateControl(entry);

            Assert.False(behavior.IsValid);
            Assert.Equal("Weight needs at least 0", behavior.ValidationError);
        }

        [Fact]
        public void Education_dashboard_block_keeps_the_style_row_height()
        {
            // The block reads the 'ListView1RowStyle' resource. The test stores a style with
            // RowHeight 60 there.
            var rowStyle = new Style(typeof(ListView));
            rowStyle.Setters.Add(new Setter { Property = ListView.RowHeightProperty, Value = 60 });
            Application.Current.Resources["ListView1RowStyle"] = rowStyle;

            // The argument 3 passes straight to the block's constructor. The assertion expects the
            // inner ListView to keep the style's row height.
            var block = new EducationListView(3);

            Assert.Equal(60, ((ListView)block.Content).RowHeight);
        }

        [Fact]
        public void Time_question_with_its_own_format_answers_only_once_a_time_is_picked()
        {
            var control = new DynamicTimePickerControl();
            // RenderControl returns a Frame whose Content is the picker. 'HH:mm' is the question's
            // own format.
            var picker = (CYVIVANTimePicker)((Frame)control.RenderControl(new ControlModel { Name = "T1", Format = "HH:mm" })).Content;
            // Before a time is picked the answer is an empty string, not midnight formatted.
            Assert.Equal(new KeyValuePair<string, string>("T1", string.Empty), control.GetControlNameAndValue());

            picker.Time = new System.TimeSpan(14, 30, 0);
            // Today at 14:30 local time is converted to UTC before formatting, so on a UTC+2
            // machine the expected answer is '12:30'.
            Assert.Equal(System.DateTime.Today.AddHours(14.5).ToUniversalTime().ToString("HH:mm"), control.GetControlNameAndValue().Value);
        }

        [Fact]
        public void Date_time_question_with_its_own_time_format_answers_only_once_a_time_is_picked()
        {
            var control = new DynamicDateTimePickerControl();
            // The date picker is grid child 0 and the time picker grid child 1, each wrapped in a
            // Frame.
            var grid = (Grid)control.RenderControl(new ControlModel { Name = "D1", Format = "dd-MM-yyyy", Format2 = "HH:mm" });
            var date = (CYVIVANDatePicker)((Frame)grid.Children[0]).Content;
            var time = (CYVIVANTimePicker)((Frame)grid.Children[1]).Content;
            // A date alone gives an empty answer, because the question needs both parts.
            date.NullableDate = new System.DateTime(2024, 4, 3);
            Assert.Equal(string.Empty, control.GetControlNameAndValue().Value);

            time.Time = new System.TimeSpan(9, 15, 0);
            // After 09:15 is picked, the answer is local 3 April 2024 09:15 converted to UTC in
            // ISO form with milliseconds and Z, not in Format or Format2. On a UTC+2 machine that
            // is '2024-04-03T07:15:00.000Z'.
            Assert.Equal(new System.DateTime(2024, 4, 3, 9, 15, 0).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), control.GetControlNameAndValue().Value);
        }

        [Fact]
        public void Slider_answer_keeps_a_dot_on_a_comma_locale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The finally block puts the previous culture back
            // so that later tests see the original culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var question = new ControlModel { Name = "B1", MinValue = "0", MaxValue = "10", SlidebarStepSize = 0.5 };
                var control = new DynamicSlideBarControl();
                var layout = (RelativeLayout)control.RenderControl(question);
                // The slider sits somewhere inside the RelativeLayout, so it is found by searching
                // descendants.
                var slider = layout.Descendants().OfType<CYVIVANSlider>().Single();

                // With step 0.5, the value 2.4 is expected to snap to 2.5 (2.4 / 0.5 = 4.8, which
                // rounds to 5). It must be written with a dot despite de-DE.
                slider.Value = 2.4;
                Assert.Equal(new KeyValuePair<string, string>("B1", "2.5"), control.GetControlNameAndValue());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Switch_prefilled_on_and_left_alone_answers_true()
        {
            var control = new DynamicSwitchControl();
            // QuestionValue '1' prefills the switch as on. Left untouched, it answers 'True', the
            // form bool.ToString gives.
            control.RenderControl(new ControlModel { Name = "S1", QuestionValue = "1" });
            Assert.Equal(new KeyValuePair<string, string>("S1", "True"), control.GetControlNameAndValue());
        }

        [Fact]
        public void Required_time_only_control_validates_without_a_date_picker()
        {
            // A time-only control without a header. Its label and IsRequired come from the
            // resource whose key matches ResourcesKey 'WhenKey'.
            var control = new CYVIVANAdvanceDateTimeControl { ControlType = DateTimeType.Time, HasHeader = false, ResourcesKey = "WhenKey" };
            control.ControlResources = new ResourceDTO { Resources = new List<ResourceModel> { new ResourceModel { ResourceKey = "WhenKey", ResourceValue = "When", IsRequired = true } } };

            // The test expects IsValid to be true after validation, so the required check must not
            // fail for lacking a date picker.
            control.ValidateControl(true);

            Assert.True(control.IsValid);
        }

        [Fact]
        public void Entry_checks_the_regex_pattern_set_on_it()
        {
            // The digits-only RegexPattern applies because HasRegex is true. The resource gives
            // the label 'Code' and sets no required rule.
            var entry = new CYVIVANAdvanceEntry { HasHeader = false, ResourcesKey = "CodeKey", HasRegex = true, RegexPattern = "^[0-9]+$" };
            entry.ControlResources = new ResourceDTO { Resources = new List<ResourceModel> { new ResourceModel { ResourceKey = "CodeKey", ResourceValue = "Code" } } };

            entry.Text = "12ab";
            entry.ValidateControl(true);

            Assert.False(entry.IsValid);
        }

        [Fact]
        public void Status_label_takes_its_background_colour_back_to_none()
        {
            // Going from a hex colour to null must return BackgroundColor to Color.Default instead
            // of keeping the red.
            var status = new CYVIVANStatusLabelControl { FrameBackgroundColor = "#FF0000" };

            status.FrameBackgroundColor = null;

            Assert.Equal(Color.Default, status.BackgroundColor);
        }

        [Fact]
        public void Image_view_draws_its_photo_with_the_aspect_set_on_it()
        {
            // The image view reads 'MediumHeight' from the application resources, stored here as a
            // string.
            Application.Current.Resources["MediumHeight"] = "40";
            var view = new CYVIVANImageView(Color.Red, source: ImageSource.FromFile("me.png")) { ImageAspect = Aspect.AspectFit };

            // Reads the inner RoundedImageView's _picImage field directly to confirm the aspect
            // was passed down to the image.
            Assert.Equal(Aspect.AspectFit, ((RoundedImageView)view.Content)._picImage.Aspect);
        }

        /// <summary>
        /// Binding source for the markup test. Phone's leading zero shows whether the text comes
        /// through the binding unchanged.
        /// </summary>
        public class FormModel
        {
            public string Phone { get; set; } = "0123";
            public bool NoteIsValid { get; set; }
        }

        [Fact]
        public void Markup_binds_the_text_and_validity_of_the_advance_controls()
        {
            var model = new FormModel();
            // BindingContext is set before LoadFromXaml runs, so the bindings created from the
            // markup already have their source.
            var page = new ContentView { BindingContext = model }.LoadFromXaml(
                "<ContentView xmlns=\"http://xamarin.com/schemas/2014/forms\" xmlns:ui=\"clr-namespace:TalmeDor.UK;assembly=TalmeDor.UK\"><StackLayout>" +
                "<ui:CYVIVANAdvanceNumericEntry Text=\"{Binding Phone}\" /><ui:CYVIVANAdvanceEditor IsValid=\"{Binding NoteIsValid}\" />" +
                "</StackLayout></ContentView>");
            var children = ((StackLayout)page.Content).Children;

            // Text flows from the model into the numeric entry's TextProperty.
            Assert.Equal("0123", children[0].GetValue(CYVIVANAdvanceNumericEntry.TextProperty));
            ((CYVIVANAdvanceEditor)children[1]).IsValid = true;
            // The markup gives no Mode, so this write-back from control to model relies on the
            // default binding mode of IsValid.
            Assert.True(model.NoteIsValid);
        }
    }
}
