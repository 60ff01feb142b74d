using System.Collections.Generic;
using SQLite;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.Models
{
    /// <summary>
    /// The XML definition of a dynamic page, stored in the DynamicPageModel table.
    /// </summary>
    public class DynamicPageModel : BaseDTO
    {
        /// <summary>
        /// Key (name) of the page.
        /// </summary>
        [PrimaryKey]
        public string PageKey { get; set; }

        /// <summary>
        /// XML of the page: a root element whose children are serialised ControlModel elements.
        /// </summary>
        public string PageXML { get; set; }

        /// <summary>
        /// Whether the page came from the server.
        /// </summary>
        public bool IsSynced { get; set; }
    }

    /// <summary>
    /// Dynamic pages downloaded from the server.
    /// </summary>
    public class DynamicPageDTO : BaseDTO
    {
        /// <summary>
        /// The pages.
        /// </summary>
        public List<DynamicPageModel> DynamicPages { get; set; }
    }

    /// <summary>
    /// One control of a dynamic page, read from the page XML, or one question of a questionnaire.
    /// </summary>
    public class ControlModel : BaseDTO
    {
        /// <summary>
        /// Name of the control; the key of its answer.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Kind of control, a DynamicControls name.
        /// </summary>
        public string ControlType { get; set; }

        /// <summary>
        /// Text or saved answer of the control.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Placeholder or button text (a resource key until resolved).
        /// </summary>
        public string Placeholder { get; set; }

        /// <summary>
        /// "true" when an answer is required.
        /// </summary>
        public string IsRequired { get; set; }

        /// <summary>
        /// Message shown when a required answer is missing.
        /// </summary>
        public string RequiredErrorMessage { get; set; }

        /// <summary>
        /// Pattern the answer must match.
        /// </summary>
        public string ValidationRegxString { get; set; }

        /// <summary>
        /// Message shown when the pattern does not match.
        /// </summary>
        public string RegxErrorMessage { get; set; }

        /// <summary>
        /// Allowed range of the answer, "min-max".
        /// </summary>
        public string ValidationRange { get; set; }

        /// <summary>
        /// Message shown when the answer is out of range.
        /// </summary>
        public string RangeErrorMessage { get; set; }

        /// <summary>
        /// Date or time format of the control.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Time format of a date-time control.
        /// </summary>
        public string Format2 { get; set; }

        /// <summary>
        /// Option values, separated by '|'.
        /// </summary>
        public string Values { get; set; }

        /// <summary>
        /// Option captions (or Base64 pictures), separated by '|'.
        /// </summary>
        public string ShowOptions { get; set; }

        /// <summary>
        /// Saved selected values, separated by '|'.
        /// </summary>
        public string SelectedIndexs { get; set; }

        /// <summary>
        /// Options built from Values and ShowOptions.
        /// </summary>
        public List<OptionSelectModel> OptionSelectList { get; set; }

        /// <summary>
        /// Current value of the question.
        /// </summary>
        public string QuestionValue { get; set; }

        /// <summary>
        /// Whether the answer can not be changed.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Keyboard of an entry control.
        /// </summary>
        public string Keyboard { get; set; }

        /// <summary>
        /// Unit shown beside the answer.
        /// </summary>
        public string UnitCode { get; set; }

        /// <summary>
        /// Link shown by a web view control.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Command of a button control, a DButtonCommandType name.
        /// </summary>
        public string CommandType { get; set; }

        /// <summary>
        /// Parameter of the button command.
        /// </summary>
        public string CommandParameter { get; set; }

        /// <summary>
        /// Text alignment of a label control.
        /// </summary>
        public string Align { get; set; }

        /// <summary>
        /// Named font size of a label control.
        /// </summary>
        public string FontSize { get; set; }

        /// <summary>
        /// Text colour (hex) of a label control.
        /// </summary>
        public string TextColor { get; set; }

        /// <summary>
        /// Identifier of the questionnaire.
        /// </summary>
        public string QuestionnaireIdentifier { get; set; }

        /// <summary>
        /// Id of the question.
        /// </summary>
        public string QuestionID { get; set; }

        /// <summary>
        /// Id of the question answered.
        /// </summary>
        public string CurrentQuestionID { get; set; }

        /// <summary>
        /// Answer given to the question.
        /// </summary>
        public string CurrentQuestionAnswer { get; set; }

        /// <summary>
        /// Number of the question.
        /// </summary>
        public string QuestionNumber { get; set; }

        /// <summary>
        /// Text of the question.
        /// </summary>
        public string QuestionLabel { get; set; }

        /// <summary>
        /// Instruction shown with the question.
        /// </summary>
        public string InstructionText { get; set; }

        /// <summary>
        /// Whether an answer is required.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Number of decimals of a numeric answer.
        /// </summary>
        public double NumberDecimals { get; set; }

        /// <summary>
        /// Lowest allowed answer.
        /// </summary>
        public string MinValue { get; set; }

        /// <summary>
        /// Highest allowed answer.
        /// </summary>
        public string MaxValue { get; set; }

        /// <summary>
        /// Question text of a slider.
        /// </summary>
        public string SlidebarQuestionText { get; set; }

        /// <summary>
        /// Label at the left of a slider.
        /// </summary>
        public string SlidebarLeftLabelText { get; set; }

        /// <summary>
        /// Label at the right of a slider.
        /// </summary>
        public string SlidebarRightLabelText { get; set; }

        /// <summary>
        /// Step of a slider.
        /// </summary>
        public double SlidebarStepSize { get; set; }

        /// <summary>
        /// Whether the Finish button shows.
        /// </summary>
        public bool DoShowFinishButton { get; set; }

        /// <summary>
        /// Whether the Next button shows.
        /// </summary>
        public bool DoShowNextButton { get; set; }

        /// <summary>
        /// Whether the Previous button shows.
        /// </summary>
        public bool DoShowPreviousButton { get; set; }

        /// <summary>
        /// Progress through the questionnaire.
        /// </summary>
        public int ProgressQuestionnaire { get; set; }

        /// <summary>
        /// Number of questions in the questionnaire.
        /// </summary>
        public int TotalNumberQuestions { get; set; }

        /// <summary>
        /// Server id of the questionnaire task.
        /// </summary>
        public string TaskServerID { get; set; }

        /// <summary>
        /// Name of the questionnaire task.
        /// </summary>
        public string TaskName { get; set; }
    }

    /// <summary>
    /// Controls of a dynamic page. CreatedBy and LastModifiedBy carry the alert title and button text.
    /// </summary>
    public class ControlDTO : BaseDTO
    {
        /// <summary>
        /// The controls.
        /// </summary>
        public List<ControlModel> Controls { get; set; }

        /// <summary>
        /// Title of the page.
        /// </summary>
        public string PageTitle { get; set; }

        /// <summary>
        /// Id of the stored answers on the server.
        /// </summary>
        public string PageId { get; set; }
    }

    /// <summary>
    /// One option of a select control or picker.
    /// </summary>
    public class OptionSelectModel
    {
        /// <summary>
        /// Numeric id of the option.
        /// </summary>
        public long OptionID { get; set; }

        /// <summary>
        /// Key of the option.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value sent as the answer.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Text shown for the option.
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Picture shown for the option.
        /// </summary>
        public byte[] ImageValue { get; set; }

        /// <summary>
        /// Whether the option is selected.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Request for the next question of a questionnaire.
    /// </summary>
    public class QuestionnaireInputModel
    {
        /// <summary>
        /// Identifier of the workflow activity instance.
        /// </summary>
        public string WFInstActIdentifier { get; set; }

        /// <summary>
        /// Action the patient took.
        /// </summary>
        public QuestionnaireAction Action { get; set; }

        /// <summary>
        /// Identifier of the questionnaire.
        /// </summary>
        public string QuestionnaireIdentifier { get; set; }

        /// <summary>
        /// Id of the question answered.
        /// </summary>
        public string CurrentQuestionID { get; set; }

        /// <summary>
        /// Answer given.
        /// </summary>
        public string CurrentQuestionAnswer { get; set; }
    }
}
