using System.Collections.Generic;
using System.Linq;
using TalmeDor.UK;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Forms;
using Xunit;
using static TalmeDor.UK.Utilities.Enums;

namespace App.Tests
{
    public class AppTests
    {
        public AppTests() => TestHost.EnsureStarted();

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
            var entry = new CYVIVANEntry { ClassId = "First name" };
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.IsRequired, "{0} is required"));
            var behavior = new EntryValidationBehavior();
            entry.Behaviors.Add(behavior);

            entry.Text = "  ";
            Assert.True(behavior.IsNotValid);
            Assert.Equal("First name is required", behavior.ValidationError);

            entry.Text = "Ann";
            Assert.True(behavior.IsValid);
            Assert.Equal(string.Empty, behavior.ValidationError);
        }

        [Fact]
        public void Entry_rules_check_length_and_pattern_only_of_given_text()
        {
            var entry = new CYVIVANEntry { ClassId = "Code", StyleId = "4", Pattern = "^[0-9]+$" };
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.MinimumLength, "{0} needs{1} characters"));
            entry.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, "{0} takes digits"));
            var behavior = new EntryValidationBehavior();

            entry.Text = "12";
            behavior.ValidateControl(entry);
            Assert.Equal("Code needs 4 characters", behavior.ValidationError);

            entry.Text = "12ab";
            behavior.ValidateControl(entry);
            Assert.Equal("Code takes digits", behavior.ValidationError);

            entry.Text = string.Empty;
            behavior.ValidateControl(entry);
            Assert.True(behavior.IsValid);
        }

        [Fact]
        public void Editor_passes_text_matching_its_pattern_and_numbers_inside_its_range()
        {
            var editor = new CYVIVANEditor { ClassId = "Dose", Pattern = "^[0-9]+$", Range = "1-10" };
            editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRegxString, "{0} takes digits"));
            editor.Validations.Add(new KeyValuePair<ValidationType, string>(ValidationType.ValidationRange, "{0} is 1 to 10"));
            var behavior = new EditorValidationBehavior();

            editor.Text = "7";
            behavior.ValidateControl(editor);
            Assert.True(behavior.IsValid);

            editor.Text = "11";
            behavior.ValidateControl(editor);
            Assert.Equal("Dose is 1 to 10", behavior.ValidationError);

            editor.Text = "x";
            behavior.ValidateControl(editor);
            Assert.Equal("Dose takes digits", behavior.ValidationError);
        }

        [Fact]
        public void Multi_select_question_reports_the_boxes_the_person_checked()
        {
            var control = new DynamicMultiSelectControl();
            var list = (CYVIVANCheckBoxList)control.RenderControl(Question());
            var boxes = list.Children.OfType<CYVIVANCheckBox>().ToList();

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
            var wrapper = (CYVIVANStackLayout)new DynamicMultiSelectControl().RenderControl(Question(range: "1-2"));
            var list = (CYVIVANCheckBoxList)wrapper.Children[0];
            var boxes = list.Children.OfType<CYVIVANCheckBox>().ToList();

            boxes[0].Checked = true;
            Assert.False(wrapper.IsNotValid);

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
            Assert.Equal(new KeyValuePair<string, string>("Q1", "g"), control.GetControlNameAndValue());

            radios[2].Checked = true;

            Assert.False(radios[1].Checked);
            Assert.Equal(2, list.SelectedIndex);
            Assert.Equal(new KeyValuePair<string, string>("Q1", "b"), control.GetControlNameAndValue());
        }

        [Fact]
        public void Required_single_select_is_flagged_when_focused_without_a_choice()
        {
            var question = Question(isRequired: "true");
            question.OptionSelectList.ForEach(x => x.IsSelected = false);
            var wrapper = (CYVIVANStackLayout)new DynamicSingleSelectText().RenderControl(question);
            var list = (CYVIVANRadioTextList)wrapper.Children[0];

            list.Focus();
            Assert.True(wrapper.IsNotValid);

            list.Children.OfType<CYVIVANRadioText>().First().Checked = true;
            Assert.False(wrapper.IsNotValid);
        }
    }
}
