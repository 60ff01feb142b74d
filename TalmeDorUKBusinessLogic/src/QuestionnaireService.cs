/*
 * Fetches one questionnaire step from the server and copies it onto a ControlModel for display.
 * GetNextQuestionFromServerAsync turns the QuestionnaireInputModel into query parameters, sends a
 * GET to a URL taken from settings, and copies the service error code and description onto the
 * model. On success only the first item of the returned data is read. Strings are copied as they
 * are, numeric-string flags become booleans, and numbers are parsed, with zero for blank values.
 * Exceptions are not rethrown; they set ErrorCode to NotFound.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalmeDor.UK.BusinessLogic
{
    public class QuestionnaireService : BaseService
    {
        private const string _FILE_NAME = "QuestionnaireService";

        #region public async Task GetNextQuestionFromServerAsync(QuestionnaireInputModel questionData, ControlModel questionControlData, HttpClient httpClient)
        /// <summary>
        /// Returns nothing; every outcome is written into questionControlData, which must not be
        /// null.
        /// </summary>
        public async Task GetNextQuestionFromServerAsync(QuestionnaireInputModel questionData, ControlModel questionControlData, HttpClient httpClient)
        {
            try
            {
                // WFInstActIdentifier and the action name are sent on every call, for example
                // Action=StartQuestionnaire.
                var requestBody = new Dictionary<string, string>
                {
                    { "WFInstActIdentifier", questionData.WFInstActIdentifier },
                    { "Action", questionData.Action.ToString() }
                };
                // Starting a questionnaire has no current question yet. Only later actions add the
                // questionnaire id, the current question id and its answer, and the answer is sent
                // under the name CurrentQuestionValue.
                if (questionData.Action != QuestionnaireAction.StartQuestionnaire)
                {
                    requestBody.Add("QuestionnaireIdentifier", questionData.QuestionnaireIdentifier);
                    requestBody.Add("CurrentQuestionID", questionData.CurrentQuestionID);
                    requestBody.Add("CurrentQuestionValue", questionData.CurrentQuestionAnswer);
                }
                var response = new ServiceDTO();
                // The values are sent as query parameters, and CancellationToken.None means the
                // call cannot be cancelled. After ConfigureAwait(false), the property writes below
                // may run off the UI thread.
                await new HttpService().GetAsync<List<KeyValuePair<string, string>>>(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    CancellationToken = CancellationToken.None,
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetQuestionnaireUrlKey"),
                    QueryParameters = requestBody
                }).ConfigureAwait(false);

                // These are copied before parsing, so a service error reaches the caller with the
                // model's question fields untouched.
                questionControlData.ErrorCode = response.ErrorCode;
                questionControlData.ErrorDescription = response.ErrorDescription;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    var questionDataResult = CheckServiceResponseDataAsync(response.Response);

                    // An empty or missing result leaves the question fields and RecordCount as
                    // they were, while ErrorCode still reads NoError. Only item 0 is used, even if
                    // more items are returned.
                    if (questionDataResult != null && questionDataResult.HasValues && questionDataResult[0] != null)
                    {
                        // A missing property casts to null rather than throwing, so absent text
                        // fields simply become null.
                        questionControlData.QuestionnaireIdentifier = (string)questionDataResult[0]["QuestionnaireIdentifier"];
                        questionControlData.QuestionID = (string)questionDataResult[0]["QuestionID"];
                        questionControlData.CurrentQuestionID = (string)questionDataResult[0]["CurrentQuestionID"];
                        questionControlData.CurrentQuestionAnswer = (string)questionDataResult[0]["CurrentQuestionValue"];
                        questionControlData.QuestionNumber = (string)questionDataResult[0]["QuestionNumber"];
                        questionControlData.QuestionLabel = (string)questionDataResult[0]["QuestionLabel"];
                        questionControlData.InstructionText = (string)questionDataResult[0]["InstructionText"];

                        // A missing DataType gives null, and the Equals call below then throws
                        // into the catch as NotFound.
                        var controlType = (string)questionDataResult[0]["DataType"];
                        // Slidebar from the server keeps the Slidebar control name. Any other data
                        // type is passed through unchanged.
                        questionControlData.ControlType = controlType.Equals(DynamicControls.Slidebar.ToString()) ? DynamicControls.Slidebar.ToString() : controlType;
                        
                        // Flags arrive as numeric strings. "1" or any non-zero number gives true,
                        // and empty gives false. Text such as "true" makes Convert.ToInt16 throw,
                        // which is reported as NotFound.
                        questionControlData.IsMandatory = !string.IsNullOrWhiteSpace((string)questionDataResult[0]["IsMandatory"]) && Convert.ToBoolean(Convert.ToInt16((string)questionDataResult[0]["IsMandatory"]));
                        questionControlData.IsReadOnly = !string.IsNullOrWhiteSpace((string)questionDataResult[0]["IsReadOnly"]) && Convert.ToBoolean(Convert.ToInt16((string)questionDataResult[0]["IsReadOnly"]));
                        // Parsed with en-US rules so a decimal point works whatever the device
                        // culture. For example, "2.5" gives 2.5, and a blank value gives 0.
                        questionControlData.NumberDecimals = string.IsNullOrWhiteSpace((string)questionDataResult[0]["NumberDecimals"]) ? 0 : Convert.ToDouble((string)questionDataResult[0]["NumberDecimals"], System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                        questionControlData.MinValue = (string)questionDataResult[0]["MinValue"];
                        questionControlData.MaxValue = (string)questionDataResult[0]["MaxValue"];
                        
                        // The slider's question text comes from QuestionLabelRight, not
                        // QuestionLabel.
                        questionControlData.SlidebarQuestionText = (string)questionDataResult[0]["QuestionLabelRight"];
                        questionControlData.SlidebarLeftLabelText = (string)questionDataResult[0]["SlidebarLeftLabelText"];
                        questionControlData.SlidebarRightLabelText = (string)questionDataResult[0]["SlidebarRightLabelText"];
                        questionControlData.SlidebarStepSize = string.IsNullOrWhiteSpace((string)questionDataResult[0]["SlidebarStepSize"]) ? 0 : Convert.ToDouble((string)questionDataResult[0]["SlidebarStepSize"], System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                        
                        questionControlData.Values = (string)questionDataResult[0]["OptionValues"];
                        // PictureOptions controls show OptionPictures and every other type shows
                        // OptionCaptions. Values always comes from OptionValues.
                        questionControlData.ShowOptions = questionControlData.ControlType == "PictureOptions" ? (string)questionDataResult[0]["OptionPictures"] : (string)questionDataResult[0]["OptionCaptions"];
                        // Values too large for a 16-bit integer, such as "40000", also throw and
                        // end as NotFound.
                        questionControlData.DoShowFinishButton = !string.IsNullOrWhiteSpace((string)questionDataResult[0]["DoShowFinishButton"]) && Convert.ToBoolean(Convert.ToInt16((string)questionDataResult[0]["DoShowFinishButton"]));
                        questionControlData.DoShowNextButton = !string.IsNullOrWhiteSpace((string)questionDataResult[0]["DoShowNextButton"]) && Convert.ToBoolean(Convert.ToInt16((string)questionDataResult[0]["DoShowNextButton"]));
                        questionControlData.DoShowPreviousButton = !string.IsNullOrWhiteSpace((string)questionDataResult[0]["DoShowPreviousButton"]) && Convert.ToBoolean(Convert.ToInt16((string)questionDataResult[0]["DoShowPreviousButton"]));
                        // Convert.ToInt32 uses the current culture, and a blank value gives 0, so
                        // a missing total reads as zero questions.
                        questionControlData.ProgressQuestionnaire = string.IsNullOrWhiteSpace((string)questionDataResult[0]["ProgressQuestionnaire"]) ? 0 : Convert.ToInt32((string)questionDataResult[0]["ProgressQuestionnaire"]);
                        questionControlData.TotalNumberQuestions = string.IsNullOrWhiteSpace((string)questionDataResult[0]["TotalNumberQuestions"]) ? 0 : Convert.ToInt32((string)questionDataResult[0]["TotalNumberQuestions"]);
                        questionControlData.QuestionValue = (string)questionDataResult[0]["QuestionValue"];
                        questionControlData.UnitCode = (string)questionDataResult[0]["UnitCode"];
                        // Built only when MinValue is non-blank. For example, MinValue "1" and
                        // MaxValue "10" give "1-10", and a null MaxValue gives "1-".
                        questionControlData.ValidationRange = string.IsNullOrWhiteSpace(questionControlData.MinValue) ? string.Empty : questionControlData.MinValue + "-" + questionControlData.MaxValue;
                        // Set only after every field above has parsed, so 1 signals a complete
                        // question. An exception part way through leaves the earlier fields
                        // assigned and RecordCount unchanged.
                        questionControlData.RecordCount = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse or network exception is reported as NotFound, overwriting the
                // service error code set above.
                questionControlData.ErrorCode = ErrorCodes.NotFound;
                LogErrors("QuestionnaireService.GetNextQuestionFromServerAsync()", ex);
            }
        }
        #endregion
    }
}
