/*
 * Shows one task's education or explanation content and lets the user mark it as read. The
 * constructor builds a two-row grid that holds a hidden web view above a hidden done button.
 * OnAppearing fetches the content through EducationService and then takes one of three paths: it
 * picks a renderer by content type, swaps the page for a no-result view, or shows an error and
 * pops the page. Pressing done asks TasksService to set the task to Read, syncs tasks to the
 * server when online, and then pops. The event handlers are attached in OnAppearing after a
 * successful load and detached in OnDisappearing.
 */
using Acr.UserDialogs;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using TaskStatus = TalmeDor.UK.Utilities.Enums.TaskStatus;

namespace TalmeDor.UK
{
    public class ShowExplanationPage : BaseContentPage
    {
        #region Privates

        /// <summary>
        /// Content host placed in grid cell (0,0); it stays hidden until a successful load has set
        /// its source.
        /// </summary>
        readonly FormattedWebView _explanationView = null;
        readonly CYVIVANButton _doneButton;

        private string _taskId;
        private string _pageTitle;
        /// <summary>
        /// Parsed once from the constructor's string argument; it decides which HTML field the
        /// default renderer shows.
        /// </summary>
        private Enums.WorkFlowActivityType _workflowActivityType;
        private Grid _mainGrid;

        #endregion

        public ShowExplanationPage(string taskId, string title, string workFlowActivityType) : base(true, null)
        {
            _taskId = taskId;
            _pageTitle = title;
            _workflowActivityType = workFlowActivityType.ToEnum<Enums.WorkFlowActivityType>(true);
            _doneButton = new CYVIVANButton()
            {
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                IsVisible = false,
                VerticalOptions = LayoutOptions.End
            };

            _explanationView = new FormattedWebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            // The star row fills the remaining height and the auto row sizes to the button, so the
            // button always sits under the content.
            _mainGrid = new Grid()
            {
                Style = (Style)Application.Current.Resources["defaultGridStyle"],
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            _mainGrid.Children.Add(_explanationView, 0, 0);
            _mainGrid.Children.Add(_doneButton, 0, 1);

            Content = _mainGrid;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The indicator is raised before the fetch and cleared right after it, whatever the
            // outcome.
            App.ShowBusyIndicator = true;

            // The footer is hidden while this page is shown; OnDisappearing turns it back on.
            MasterPage.Instance.ShowFooter = false;
            await MasterPage.Instance.SetPageTitle(_pageTitle);

            var educationData = new EducationContentUIModel();
            var educationService = new EducationService();
            // The service fills educationData in place rather than returning a result, so every
            // decision below reads ErrorCode, RecordCount and the content fields from that object.
            // The cancellation token source comes from the base page.
            await educationService.GetEducationTaskContentAsync(educationData, _taskId, true, _workflowActivityType, App.HttpClientInstance, _cancellationTokenSourceInstance, new string[] { "ShowExplanationPageGroup", "EducationContentPageGroup" });

            App.ShowBusyIndicator = false;

            if (educationData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                // NoError with zero records replaces the whole Content with a NoResultView that
                // shows ErrorDescription, so the grid and the done button never appear.
                if (educationData.RecordCount > 0)
                {
                    // The source is set before the views are made visible.
                    RenderUIBasedOnContentItemType(educationData);
                    _doneButton.IsVisible = true;
                    _explanationView.IsVisible = true;

                    _doneButton.Text = educationData.ReadButtonText;

                    // These subscriptions are removed again in OnDisappearing.
                    _explanationView.URLClickedFailer += ExplanationView_URLClickedFailer;
                    _doneButton.IsVisible = true;
                    _doneButton.Clicked += OnDoneButtonClick;
                }
                else
                {
                    var tasksListView = new StackLayout();
                    tasksListView.Children.Add(new NoResultView("Icon_NoEducation.svg", educationData.ErrorDescription));
                    Content = tasksListView;
                }
            }
            else
            {
                // On a service error the message is shown first and the page is then popped, which
                // returns the user to the previous page.
                await DisplayMessageAsync("ErrorWhileRetrvingRecordsKey");
                await PopPageAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MasterPage.Instance.ShowFooter = true;
            _doneButton.Clicked -= OnDoneButtonClick;
            _explanationView.URLClickedFailer -= ExplanationView_URLClickedFailer;
            // Replaces the loaded content with a blank page when the page leaves the screen.
            _explanationView.Source = "about:blank";
        }

        /// <summary>
        /// Picks a renderer from ContentType. Document goes to the document renderer, Video and
        /// VideoList load a URL, and any other type shows HTML text.
        /// </summary>
        private void RenderUIBasedOnContentItemType(EducationContentUIModel educationContentData)
        {
            if(educationContentData.ContentType == (long)Enums.ContentItemTypes.Document)
            {
                // The model's ErrorDescription is the value passed on as the document data.
                RenderDocumentEducationUI(educationContentData.ContentTitle, educationContentData.ErrorDescription);
            }
            else if (educationContentData.ContentType == (long)Enums.ContentItemTypes.Video
                || educationContentData.ContentType == (long)Enums.ContentItemTypes.VideoList)
            {
                RenderCustomEducationUI(educationContentData.ContentUrl);
            }
            else
            {
                // InformedConsent activities show WebViewContent, and every other activity type
                // shows WFExplanation.
                _explanationView.HtmlDataSource = _workflowActivityType == Enums.WorkFlowActivityType.InformedConsent ? educationContentData.WebViewContent : educationContentData.WFExplanation;

                // Uses 40% of the stored screen height, so 800 gives 320. If the preference is
                // missing, the height is 0.
                _explanationView.HeightRequest = Preferences.Get("ScreenHeight", 0d) * 0.4;

                if (!string.IsNullOrEmpty(educationContentData.ContentTitle) || !string.IsNullOrEmpty(educationContentData.ContentSubTitle))
                {
                    // Removing the view and adding it back keeps it in cell (0,0) but moves it to
                    // the end of the grid's child list.
                    _mainGrid.Children.Remove(_explanationView);
                    _mainGrid.Children.Add(_explanationView, 0, 0);
                }
            }
        }

        private void RenderCustomEducationUI(string contentUrl)
        {
            // The check is case-sensitive, so a URL ending in ".PDF" takes the direct-URL branch.
            if (contentUrl.EndsWith(".pdf"))
            {
                // PDF URLs are wrapped in an embedded document-viewer address so the web view can
                // display the file.
                _explanationView.Source = new UrlWebViewSource
                {
                    Url = "http://docs.google.com/gview?embedded=true&url=" + contentUrl
                };
            }
            else
            {
                _explanationView.Source = new UrlWebViewSource
                {
                    Url = contentUrl
                };
            }

            // Video content gets the full stored screen height.
            _explanationView.HeightRequest = Preferences.Get("ScreenHeight", 0d);
        }

        /// <summary>
        /// On iOS a new PDFWebView takes the explanation view's place in cell (0,0), gets
        /// base64String as FileName, and is sized to the full stored width and 79% of the height
        /// (800 gives 632). Other platforms reuse the explanation view and pass it contentTitle as
        /// FileName.
        /// </summary>
        private void RenderDocumentEducationUI(string contentTitle, string base64String)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                var pdfDocViewController = new PDFWebView()
                {
                    WidthRequest = Preferences.Get("ScreenWidth", 0d),
                    FileName = base64String,
                    HeightRequest = Preferences.Get("ScreenHeight", 0d) * 0.79
                };
                // After this removal the explanation view is detached on iOS, so making it visible
                // later has no effect on what is shown.
                _mainGrid.Children.Remove(_explanationView);
                _mainGrid.Children.Add(pdfDocViewController, 0, 0);
            }
            else
            {
                _explanationView.FileName = contentTitle;
                _explanationView.HeightRequest = Preferences.Get("ScreenHeight", 0d);
            }
        }

        /// <summary>
        /// Raised by the web view when a clicked link fails; it always shows the connectivity
        /// message.
        /// </summary>
        private async void ExplanationView_URLClickedFailer(object sender, EventArgs e)
        {
            await DisplayMessageAsync("NoInternetConectivityKey");
        }

        #region Override Methods
        /// <summary>
        /// Ignores the incoming x, y and width and uses the stored anchor and screen width instead.
        /// Tablets get the stored screen height; phones get the given height less the top safe-area
        /// inset, so 800 with a 44 inset gives 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }
        #endregion

        /// <summary>
        /// The order is: update the status, sync only when online, then pop. If the sync ends with
        /// cancellation requested, the method returns early and the page stays open.
        /// </summary>
        private async void OnDoneButtonClick(object sender, EventArgs e)
        {
            App.ShowBusyIndicator = true;

            var returnResult = new BaseDTO();
            var tasksService = new TasksService();
            // The outcome is written into returnResult instead of being returned.
            await tasksService.UpdateTaskStatusAsync(_taskId, TaskStatus.Read, returnResult);

            App.ShowBusyIndicator = false;

            if (returnResult.ErrorCode == Enums.ErrorCodes.NoError)
            {
                if (CheckInternetConnection())
                {
                    await SyncDataAsync(Enums.DataSyncFor.Tasks, Enums.Pages.ShowExplanationPage, Enums.ServiceSyncGroups.SyncToServerGroup, true);
                    if (_cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        // The indicator was already cleared after the update; this keeps it off on
                        // the early return.
                        App.ShowBusyIndicator = false;
                        return;
                    }
                }
                await PopPageAsync();
            }
            else
            {
                // On failure the page stays open, so the user can press done again.
                await DisplayMessageAsync("ErrorWhileUpdatingKey");
            }
        }
    }
}
