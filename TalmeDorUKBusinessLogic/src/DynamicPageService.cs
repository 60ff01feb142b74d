/*
 * Turns server-stored page definitions into lists of form controls, and sends the user's answers
 * for those pages back to the server. SyncDynamicPageXMLFromServiceAsync downloads page XML
 * modified since a given time and saves it in the local page database. GetDynamicPageContentAsync
 * reads that XML back by page key, parses each child element into a ControlModel, fills in answers
 * already saved on the server, and replaces resource keys with resource text.
 * PostDynamicPageDataToServerAsync serialises a MobilePageDataModel into the same name/value array
 * shape that GetDynamicPageDataFromServerAsync reads. Every outcome is reported through the
 * ErrorCode of the DTO that is passed in or returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalmeDor.UK.DataAccess;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TalmeDor.UK.BusinessLogic
{
    public class DynamicPageService : BaseService
    {
        #region "Private Variables"
        /// <summary>
        /// The file name
        /// </summary>
        private const string _FILE_NAME = "DynamicPageService";
        #endregion

        #region "Public Method"
        /// <summary>
        /// This Method is used to Get 
        /// Dynamic Page XML Data From Service Async
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <param name="lastSyncedDate">The last synced date.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        internal async Task SyncDynamicPageXMLFromServiceAsync(BaseDTO returnResult, HttpClient httpClient, DateTimeOffset lastSyncedDate,
            CancellationToken cancellationToken)
        {
            try
            {
                var response = new ServiceDTO();
                var httpServices = new HttpService();
                // The time is sent in UTC with milliseconds, for example 2:30 pm at +01:00 becomes
                // 13:30:00.000Z. Only one request is made, with a page size of 500, so later pages
                // of the result are not requested here.
                await httpServices.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetDynamicPagesUrlKey").ConfigureAwait(continueOnCapturedContext: true),
                    QueryParameters = new Dictionary<string, string>
                    {
                        { "ModifiedSince", lastSyncedDate.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")},
                        { "page[size]", "500" }
                    },
                    CancellationToken = cancellationToken
                });
                // The service error code is copied first, so a failed call is reported to the
                // caller without any parsing.
                returnResult.ErrorCode = response.ErrorCode;
                if (response.ErrorCode == ErrorCodes.NoError)
                {
                    var serviceResponseData = CheckServiceResponseDataAsync(response.Response);
                    if (serviceResponseData != default(JToken) && serviceResponseData.HasValues)
                    {
                        // Items with a blank PageName are dropped. Each kept item is marked
                        // IsSynced and keyed by its PageName, with PageData holding the raw page
                        // XML.
                        var dynamicPageData = new DynamicPageDTO
                        {
                            DynamicPages = (from dataItem in serviceResponseData
                                            where !string.IsNullOrWhiteSpace((string)dataItem["PageName"])
                                            select new DynamicPageModel
                                            {
                                                PageKey = (string)dataItem["PageName"],
                                                PageXML = (string)dataItem["PageData"],
                                                IsSynced = true
                                            }).ToList()
                        };
                        // Nothing is saved when every item was filtered out. In that case
                        // ErrorCode stays NoError from the service call and RecordCount is not
                        // set.
                        if (dynamicPageData.DynamicPages?.Count > 0)
                        {
                            var dynamicPageDb = new DynamicPageDatabase();
                            await dynamicPageDb.SaveDynamicPageDataAsync(dynamicPageData).ConfigureAwait(continueOnCapturedContext: true);
                            // After a save, the result takes the error code of the saved DTO, not
                            // the code from the HTTP call.
                            returnResult.ErrorCode = dynamicPageData.ErrorCode;
                            returnResult.RecordCount = dynamicPageData.DynamicPages.Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is reported as Error and overwrites
                // the code copied from the response.
                returnResult.ErrorCode = ErrorCodes.Error;
                LogErrors(_FILE_NAME + "." + nameof(SyncDynamicPageXMLFromServiceAsync) + "()", ex);
            }
        }

        /// <summary>
        /// This method is used to Get Dynamic Page Data from Server
        /// </summary>
        /// <param name="dynamicPageKey">The dynamic page key.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        private async Task<MobilePageDataModel> GetDynamicPageDataFromServerAsync(string dynamicPageKey, HttpClient httpClient)
        {
            // PageData starts as an empty dictionary, so a failed call or an empty "data" array
            // still returns a usable model, with a null PageId.
            var pageData = new MobilePageDataModel
            {
                PageData = new Dictionary<string, string>()
            };
            var response = new ServiceDTO();
            var httpServices = new HttpService();
            // No try/catch is used here, so a parse or network exception reaches
            // GetDynamicPageContentAsync, which reports NotFound.
            await httpServices.GetAsync(response, new HttpRequestModel<List<KeyValuePair<string, string>>>
            {
                URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("GetDynamicPageDataUrlKey").ConfigureAwait(continueOnCapturedContext: true),
                QueryParameters = new Dictionary<string, string>
                {
                    { "MobilePage", dynamicPageKey }
                },
                CancellationToken = CancellationToken.None
            });
            if (response.ErrorCode == ErrorCodes.NoError && !string.IsNullOrWhiteSpace(response.Response))
            {
                // Only the first element of "data" is read. Its id becomes the PageId that later
                // decides between POST and PATCH.
                var responseData = JToken.Parse(response.Response)["data"];
                if (responseData.HasValues)
                {
                    pageData.PageId = responseData[0]["id"].ToString();
                    pageData.PageKey = dynamicPageKey;
                    var attributeArray = responseData[0]["AttributeNames"].ToArray();
                    var valueArray = responseData[0]["AttributeValues"].ToArray();
                    var attributeList = new List<string>();
                    var valueList = new List<string>();
                    // Names and values are paired by position, so AttributeValues needs at least
                    // as many entries as AttributeNames. For example, ["Weight","Height"] with
                    // ["70","180"] gives Weight=70 and Height=180.
                    for (int i = 0; i < attributeArray.Count(); i++)
                    {
                        attributeList.Add(((JValue)attributeArray[i]).Value.ToString());
                        valueList.Add(((JValue)valueArray[i]).Value.ToString());
                    }
                    pageData.PageData = new GenericMethods().ArrayToDictonary(attributeList.ToArray(), valueList.ToArray());
                }
            }
            return pageData;
        }

        /// <summary>
        /// Posts Dynamic Page Data to Server Async.
        /// </summary>
        /// <param name="returnResult">The return result.</param>
        /// <param name="mobilePageData">The dynamic page data.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task PostDynamicPageDataToServerAsync(BaseDTO returnResult, MobilePageDataModel mobilePageData, HttpClient httpClient,
            CancellationToken cancellationToken)
        {
            try
            {
                var httpRequestModel = new HttpRequestModel<string>
                {
                    URLWithoutBaseURL = await new SettingsService().GetSettingsValueByKeyAsync("PostDynamicPageDataUrlKey").ConfigureAwait(continueOnCapturedContext: true) + mobilePageData.PageId,
                    ContentToSend = MobilePageDataToJson(mobilePageData),
                    CancellationToken = cancellationToken
                };
                var response = new ServiceDTO();
                // A blank PageId means no server record exists yet, so a POST creates one;
                // otherwise a PATCH updates it. An empty-string PageId takes the POST branch, but
                // MobilePageDataToJson still writes the id fields because it checks only for null.
                if (string.IsNullOrWhiteSpace(mobilePageData.PageId))
                {
                    await new HttpService().PostAsync(response, httpRequestModel).ConfigureAwait(continueOnCapturedContext: true);
                }
                else
                {
                    await new HttpService().PatchAsync(response, httpRequestModel).ConfigureAwait(continueOnCapturedContext: true);
                }
                // ErrorDescription is copied only here. The exception path sets
                // ErrorWhilePostRecords and leaves the description as it was.
                returnResult.ErrorCode = response.ErrorCode;
                returnResult.ErrorDescription = response.ErrorDescription;
            }
            catch (Exception ex)
            {
                returnResult.ErrorCode = ErrorCodes.ErrorWhilePostRecords;
                LogErrors(_FILE_NAME + nameof(PostDynamicPageDataToServerAsync) + "()", ex);
            }
        }

        /// <summary>
        /// Dynamics the page data to json.
        /// </summary>
        /// <param name="pageData">The page data.</param>
        /// <returns></returns>
        private string MobilePageDataToJson(MobilePageDataModel pageData)
        {
            var sw = new StringWriter();
            using (JsonTextWriter jsonWriter = new JsonTextWriter(sw))
            {
                // Builds {"data":{"type":"MobilePageData", optional "id" and "TargetIID",
                // "StorageType", optional "MobilePage", "ContextType", "AttributeNames":[...],
                // "AttributeValues":[...]}}. The two arrays are the shape
                // GetDynamicPageDataFromServerAsync reads back.
                jsonWriter.WriteStartObject();
                jsonWriter.WritePropertyName("data");
                jsonWriter.WriteStartObject();
                jsonWriter.WritePropertyName("type");
                jsonWriter.WriteValue("MobilePageData");
                if (pageData.PageId != null)
                {
                    // The same PageId is written as both "id" and "TargetIID".
                    jsonWriter.WritePropertyName("id");
                    jsonWriter.WriteValue(pageData.PageId);
                    jsonWriter.WritePropertyName("TargetIID");
                    jsonWriter.WriteValue(pageData.PageId);
                }
                jsonWriter.WritePropertyName("StorageType");
                jsonWriter.WriteValue("TypeAndMedFacts");
                if (pageData.PageKey != null)
                {
                    jsonWriter.WritePropertyName("MobilePage");
                    jsonWriter.WriteValue(pageData.PageKey);
                }
                jsonWriter.WritePropertyName("ContextType");
                jsonWriter.WriteValue("Patient");

                if(pageData.PageData != null)
                {
                    // The result is indexed as two parallel sequences. Entry 0 is written as the
                    // attribute names and entry 1 as the values, in matching order.
                    var dictionaryData = new GenericMethods().GetArrayToDictonary(pageData.PageData);

                    jsonWriter.WritePropertyName("AttributeNames");
                    jsonWriter.WriteStartArray();
                    foreach (var item in dictionaryData[0])
                    {
                        jsonWriter.WriteValue(item);
                    }
                    jsonWriter.WriteEndArray();
                    jsonWriter.WritePropertyName("AttributeValues");
                    jsonWriter.WriteStartArray();
                    foreach (var item in dictionaryData[1])
                    {
                        jsonWriter.WriteValue(item);
                    }
                    jsonWriter.WriteEndArray();
                }

                jsonWriter.WriteEndObject();
                jsonWriter.WriteEndObject();
            }
            return sw.ToString();
        }

        /// <summary>
        /// Gets the dynamic page content from Share DB.
        /// </summary>
        /// <param name="pageKey">The page key.</param>
        /// <returns></returns>
        public async Task<ControlDTO> GetDynamicPageContentAsync(string pageKey, HttpClient httpClient)
        {
            var controlData = new ControlDTO();
            try
            {
                DynamicPageModel dynamicPage;
                // The database object is disposed before parsing starts, so the connection is not
                // held during the server call made while building controls.
                using (var DynamicPageDb = new DynamicPageDatabase())
                {
                    dynamicPage = await DynamicPageDb.GetDynamicPageDataAsync(pageKey).ConfigureAwait(continueOnCapturedContext: false);
                }
                // A missing row and a row with blank XML are both reported as NotFound without
                // contacting the server.
                if (dynamicPage != null && !string.IsNullOrWhiteSpace(dynamicPage.PageXML))
                {
                    await GetControlModelFromXMLAsync(controlData, dynamicPage.PageXML, pageKey, httpClient);
                }
                else
                {
                    controlData.ErrorCode = ErrorCodes.NotFound;
                }
            }
            catch (Exception ex)
            {
                // A failure in parsing or fetching is also reported as NotFound, so
                // callers cannot tell it apart from a page that is missing from the store.
                controlData.ErrorCode = ErrorCodes.NotFound;
                LogErrors(_FILE_NAME + nameof(GetDynamicPageContentAsync) + "()", ex);
            }
            return controlData;
        }

        /// <summary>
        /// Gets the control model from XML Async.
        /// </summary>
        /// <param name="controlData">The control data.</param>
        /// <param name="dynamicPageXML">The page XML.</param>
        /// <param name="pageKey">The page key.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        private async Task GetControlModelFromXMLAsync(ControlDTO controlData, string dynamicPageXML, string pageKey, HttpClient httpClient)
        {
            // The HTML blocks must be swapped for placeholder tokens before XDocument.Parse. The
            // parser and XmlSerializer then see only the tokens, and the original markup is put
            // back on each control afterwards.
            var htmlStrings = ReplaceHtmlwithPlainText(ref dynamicPageXML);
            var xmlDocument = XDocument.Parse(dynamicPageXML);
            // The first element is the root view. Its first attribute is taken as the page title,
            // so the root must carry at least one attribute.
            var XElementViews = xmlDocument.Elements().First();
            // The saved answers are fetched from the server each time a page is built. They are
            // not read from the local database.
            var controlValues = await GetDynamicPageDataFromServerAsync(pageKey, httpClient);

            // Page resources are loaded before any control is built and before the
            // GetResourceValueOrKey calls further down.
            await GetPageResources(true, "DynamicPageGroup");
            controlData.Controls = new List<ControlModel>();
            controlData.PageTitle = XElementViews.FirstAttribute.Value;
            controlData.PageId = controlValues != null ? controlValues.PageId : string.Empty;

            foreach (XElement element in XElementViews.Elements())
            {
                var xmlSerializer = new XmlSerializer(typeof(ControlModel));
                // Each child element of the root is deserialised on its own into a ControlModel.
                var control = (ControlModel)xmlSerializer.Deserialize(element.CreateReader());
                // A control's Values is restored only when it exactly equals a placeholder token.
                // Tokens inside other properties, or mixed with other text, stay as they are.
                var plainTxt = htmlStrings.Where(x => x.Key == control.Values).ToList();
                if (plainTxt != null && plainTxt.Count > 0)
                {
                    control.Values = plainTxt[0].Value;
                }

                // Saved answers are matched to controls by name. They must be applied before
                // ApplyResourcesOnControl, because GetOptionSelectList reads SelectedIndexs to
                // mark options as selected.
                if (controlValues.PageData != null && controlValues.PageData.Count > 0)
                {
                    var value = controlValues.PageData.Where(k => k.Key == control.Name).ToList();
                    if (value != null && value.Count > 0)
                    {
                        // Text controls (Entry, Date, Time) get the saved value as their text.
                        // SingleSelect and Boolset get it as their '|'-separated selection. Other
                        // control types ignore saved values.
                        switch (control.ControlType.ToEnum<DynamicControls>(true))
                        {
                            case DynamicControls.Entry:
                            case DynamicControls.Date:
                            case DynamicControls.Time:
                                control.Text = value[0].Value;
                                break;
                            case DynamicControls.SingleSelect:
                            case DynamicControls.Boolset:
                                control.SelectedIndexs = value[0].Value;
                                break;
                            default:
                                break;
                        }
                    }

                }
                ApplyResourcesOnControl(control);
                controlData.Controls.Add(control);
            }
            // CreatedBy and LastModifiedBy are filled with the resource text for AlertTitleKey and
            // AlertOkKey, or with those keys if no resource exists.
            controlData.CreatedBy = GetResourceValueOrKey("AlertTitleKey");
            controlData.LastModifiedBy = GetResourceValueOrKey("AlertOkKey");
            if (!string.IsNullOrWhiteSpace(controlData.PageTitle))
            {
                // The page title from the XML is treated as a resource key, with the key itself
                // kept as the fallback.
                controlData.PageTitle = GetResourceValueOrKey(controlData.PageTitle);
            }
        }

        /// <summary>
        /// Replaces the HTML with plain text in XML
        /// </summary>
        /// <param name="dynamicPageXML">The page XML.</param>
        /// <returns></returns>
        private Dictionary<string, string> ReplaceHtmlwithPlainText(ref string dynamicPageXML)
        {
            var htmlString = new Dictionary<string, string>();
            int i = 0;
            // Each pass cuts out the text from the first "<html>" through the first "</html>" and
            // replaces it with a numbered token. Because Replace also swaps any identical copies,
            // the loop ends once no "<html>" is left. A "<html>" with no "</html>" after it gives
            // Substring a bad length and throws.
            while (dynamicPageXML.Contains("<html>"))
            {
                i++;
                var startIndex = dynamicPageXML.IndexOf("<html>");
                // Keys look like ##########1##########, numbered from 1 in the order the blocks
                // are found.
                var key = "##########" + i.ToString() + "##########";
                // The 7 is the length of "</html>", so the closing tag is included. For
                // "<a><html>x</html></a>", the start is 3 and the close is at 10, giving a length
                // of 10+7-3=14, which is "<html>x</html>".
                var value = dynamicPageXML.Substring(startIndex, dynamicPageXML.IndexOf("</html>") + 7 - startIndex);
                htmlString.Add(key, value);
                dynamicPageXML = dynamicPageXML.Replace(value, key);
            }
            return htmlString;
        }

        /// <summary>
        /// Applies the resources on control.
        /// </summary>
        /// <param name="control">The control.</param>
        private void ApplyResourcesOnControl(ControlModel control)
        {
            // Each text that is set is treated as a resource key and translated, keeping the key
            // when no translation exists.
            if (!string.IsNullOrWhiteSpace(control.Placeholder))
            {
                control.Placeholder = GetResourceValueOrKey(control.Placeholder);
            }
            if (!string.IsNullOrWhiteSpace(control.RequiredErrorMessage))
            {
                control.RequiredErrorMessage = GetResourceValueOrKey(control.RequiredErrorMessage);
            }
            if (!string.IsNullOrWhiteSpace(control.RegxErrorMessage))
            {
                control.RegxErrorMessage = GetResourceValueOrKey(control.RegxErrorMessage);
            }
            if (!string.IsNullOrWhiteSpace(control.RangeErrorMessage))
            {
                control.RangeErrorMessage = GetResourceValueOrKey(control.RangeErrorMessage);
            }
            // These are exact, case-sensitive string comparisons with the enum names. Date and
            // Time get one format each, and DateTime gets the date format in Format and the time
            // format in Format2.
            if (control.ControlType == DynamicControls.Date.ToString())
            {
                control.Format = GetResourceValueOrKey("DateFormatKey");
            }
            else if (control.ControlType == DynamicControls.Time.ToString())
            {
                control.Format = GetResourceValueOrKey("TimeFormatKey");
            }
            else if (control.ControlType == DynamicControls.DateTime.ToString())
            {
                control.Format = GetResourceValueOrKey("DateFormatKey");
                control.Format2 = GetResourceValueOrKey("TimeFormatKey");
            }
            // Options are built last, after SelectedIndexs may have been set from the saved server
            // answers.
            if (!string.IsNullOrWhiteSpace(control.ShowOptions))
            {
                control.OptionSelectList = GetOptionSelectList(control);
            }
        }

        /// <summary>
        /// Gets the resource value or key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private string GetResourceValueOrKey(string key)
        {
            // This falls back to the key when the lookup is blank, so a missing resource shows the
            // key on screen. For example, an unknown "AlertOkKey" returns "AlertOkKey".
            string value = GetResourceValueByKey(key);
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            return key;
        }

        /// <summary>
        /// Gets the option select list.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public List<OptionSelectModel> GetOptionSelectList(ControlModel control)
        {
            var optionList = new List<OptionSelectModel>();
            // Both strings must be set, or an empty list is returned.
            if (!string.IsNullOrWhiteSpace(control.Values) && !string.IsNullOrWhiteSpace(control.ShowOptions))
            {
                // ShowOptions gives the display text, or Base64 image data for PictureOptions.
                // Values gives the option values. Both are split on '|' and paired by position,
                // and ShowOptions must have at least as many entries as Values.
                var optionArray = control.ShowOptions.Split('|').ToList();
                var sortedOptionArray = control.Values.Split('|').ToList();
                var selectedSortedOptionArray = new List<string>();
                // The selection comes from the saved answers in SelectedIndexs if present,
                // otherwise from QuestionValue.
                if (control.SelectedIndexs != null)
                {
                    selectedSortedOptionArray = control.SelectedIndexs.Split('|').ToList();
                }
                else if (control.QuestionValue != null)
                {
                    selectedSortedOptionArray = control.QuestionValue.Split('|').ToList();
                }

                // The loop runs once per entry in Values, so extra ShowOptions entries are
                // ignored.
                for (int i = 0; i < sortedOptionArray.Count; i++)
                {
                    var optionSelect = new OptionSelectModel();
                    if (control.ControlType == "PictureOptions")
                    {
                        optionSelect.ImageValue = Convert.FromBase64String(optionArray[i].ToString());
                    }
                    else
                    {
                        optionSelect.DisplayText = optionArray[i];
                    }
                    optionSelect.Value = sortedOptionArray[i];
                    // Selection matches option values, not positions, and only the option value is
                    // trimmed. For example, ShowOptions "Yes|No", Values "1| 2" and SelectedIndexs
                    // "2" mark No as selected, while its Value stays " 2".
                    optionSelect.IsSelected = selectedSortedOptionArray.Contains(sortedOptionArray[i].Trim());
                    optionList.Add(optionSelect);
                }
            }
            return optionList;
        }
        #endregion
    }
}
