/*
 * Shows one education content item and, for task-detail requests, lets the user mark the task
 * read. The constructor builds a grid holding a formatted web view and, for task requests, a read
 * button. OnAppearing fetches the content through EducationService and then does one of three
 * things: renders it, shows a no-result view, or reports an error and pops the page.
 * RenderUIBasedOnContentItemType chooses document, URL or inline HTML display, then fills the
 * titles and hooks up the read button. The button closes the task through TasksService, syncs
 * tasks and pops the page. OnDisappearing restores the footer, unhooks the button and blanks the
 * web view.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class EducationContentPage : BaseContentPage
    {
        #region VARIABLES

        /// <summary>
        /// The constructor always overwrites the initial true. The value decides whether
        /// _readButton exists, so every use of the button is guarded by it.
        /// </summary>
        private readonly bool _isTaskDetailRequest = true;
        private FormattedWebView _educationContentView;
        private CYVIVANButton _readButton;
        private Grid _mainGrid;
        private CYVIVANLabel _titleLabel;
        private CYVIVANLabel _subTitleLabel;
        private StackLayout _titleStack;
        /// <summary>
        /// Used only on iOS. It is kept so that a later document render can remove the previous PDF
        /// view.
        /// </summary>
        private PDFWebView _pdfView;
        private Enums.ContentItemTypes _contentType;
        private readonly string _educationId;
        private string _pageTitle;

        #endregion

        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any letter case, returns false for null
        /// and throws FormatException for any other text.
        /// </summary>
        public EducationContentPage(string educationId, string title, string isTaskDetailRequest) : base(true)
        {
            this._educationId = educationId;
            this._pageTitle = title;
            this._isTaskDetailRequest = Convert.ToBoolean(isTaskDetailRequest);
            // The layout is built before any data exists; OnAppearing only fills it or replaces
            // it.
            this.LoadUI();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The footer is hidden while this page is shown and is restored in OnDisappearing.
            MasterPage.Instance.ShowFooter = false;

            await MasterPage.Instance.SetPageTitle(this._pageTitle);

            EducationContentUIModel educationContentData = new EducationContentUIModel();

            // The service fills educationContentData in place. Its ErrorCode and RecordCount
            // choose the branch below.
            await new EducationService()
                .GetEducationTaskContentAsync(educationContentData,
                                              this._educationId,
                                              this._isTaskDetailRequest,
                                              Enums.WorkFlowActivityType.ContentItem,
                                              App.HttpClientInstance,
                                              _cancellationTokenSourceInstance,
                                              new[] { "EducationContentPageGroup" });

            if (educationContentData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                App.ShowBusyIndicator = false;

                if (educationContentData.RecordCount > 0)
                {
                    this.RenderUIBasedOnContentItemType(educationContentData);
                }
                else
                {
                    StackLayout stackLayout = new StackLayout();
                    // When there are no records, the whole grid is replaced by a no-result view
                    // whose message is the service's ErrorDescription.
                    stackLayout.Children.Add(new NoResultView("Icon_NoEducation.svg", educationContentData.ErrorDescription));
                    this.Content = stackLayout;
                }
            }
            else
            {
                // Only requests that are not task details go through the base class's result
                // handling. Task-detail requests go straight to the error message and pop.
                if (!this._isTaskDetailRequest)
                {
                    await base.ExecuteTaskResultAsync(educationContentData, Enums.Pages.EducationContentPage, Enums.DataSyncFor.GetEducationPageContent, Enums.ServiceSyncGroups.Sync);

                    // If the result handling cancelled the token source, the page stays put and no
                    // error message is shown.
                    if (_cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        return;
                    }
                }

                App.ShowBusyIndicator = false;

                await base.DisplayMessageAsync("ErrorWhileRetrvingRecordsKey", false);

                await base.PopPageAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MasterPage.Instance.ShowFooter = true;

            // Removes the handler attached in RenderUIBasedOnContentItemType so that a later
            // render does not attach a second one.
            if (this._isTaskDetailRequest)
            {
                this._readButton.Clicked -= this.ReadButtonClicked;
            }

            // Loading about:blank and clearing FileName stops the previous content from staying in
            // the web view.
            this._educationContentView.Source = "about:blank";
            this._educationContentView.FileName = string.Empty;
        }

        /// <summary>
        /// Same layout rule as the dynamic page: stored screen preferences replace the passed
        /// bounds. On phones the height is the passed height minus the stored top inset, for
        /// example 800 - 44 = 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Xamarin.Essentials.Preferences.Get("ScreenAnchorX", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenAnchorY", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(Xamarin.Essentials.Preferences.Get("ScreenAnchorX", 0.0),
                                Xamarin.Essentials.Preferences.Get("ScreenAnchorY", 0.0),
                                Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                                height - Xamarin.Essentials.Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }

        #region HELPER-METHODS

        /// <summary>
        /// Load UI
        /// </summary>
        private void LoadUI()
        {
            // Sized from stored screen preferences; a missing key gives 0.0.
            this._educationContentView = new FormattedWebView()
            {
                WidthRequest = Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                HeightRequest = Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0),
                IsAutoIncreaseHeight = false
            };

            this._titleLabel = new CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundPrimaryMediumLeftLabelStyle"] };
            this._subTitleLabel = new CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundSecondarySmallLeftLabelStyle"] };
            this._titleStack = new StackLayout
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultLayoutStyle"],
                Spacing = 5,
                Children =
                {
                    this._titleLabel,
                    this._subTitleLabel,
                    new BoxView {Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundSeparatorStyle"]}
                }
            };

            // Row 0 holds the content view. Row 1 holds the title stack, which is added only for
            // inline HTML that has a title or subtitle. Row 2 holds the read button.
            this._mainGrid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultGridStyle"],
                RowDefinitions =
                        {
                            new RowDefinition {Height = GridLength.Auto},
                            new RowDefinition {Height = GridLength.Auto},
                            new RowDefinition {Height = GridLength.Auto},
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition {Width = GridLength.Star},
                        }
            };

            this._mainGrid.Children.Add(this._educationContentView, 0, 0);

            if (this._isTaskDetailRequest == true)
            {
                this._readButton = new CYVIVANButton { Style = (Style)Xamarin.Forms.Application.Current.Resources["secondaryButtonStyle"], VerticalOptions = LayoutOptions.End };
                this._mainGrid.Children.Add(this._readButton, 0, 2);
            }

            this.Content = this._mainGrid;
        }

        #endregion

        #region EVENT-CONTROL

        /// <summary>
        /// Read button Action handler to update the task status 
        /// to await from open, will exit from that screen after
        /// successfully updating the record.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event</param>
        private async void ReadButtonClicked(object sender, EventArgs e)
        {
            // Detaching first stops repeated taps during the awaits from starting a second update.
            // The handler is reattached at the end unless the method returns on cancellation.
            this._readButton.Clicked -= this.ReadButtonClicked;

            App.ShowBusyIndicator = true;

            BaseDTO returnResult = new BaseDTO();
            // The task status is set to Closed; the outcome is written into returnResult.
            await new TasksService().UpdateTaskStatusAsync(_educationId, Enums.TaskStatus.Closed, returnResult);

            App.ShowBusyIndicator = false;

            if (returnResult.ErrorCode == Enums.ErrorCodes.NoError)
            {
                // The updated task is synced to the server before the page is left. If the sync
                // cancels the token source, the method returns and the handler stays detached.
                await base.SyncDataAsync(Enums.DataSyncFor.Tasks, Enums.Pages.EducationContentPage,
                                     Enums.ServiceSyncGroups.SyncToServerGroup, true);

                if (_cancellationTokenSourceInstance.IsCancellationRequested)
                {
                    return;
                }

                await base.PopPageAsync();
            }
            else
            {
                await base.DisplayMessageAsync("ErrorWhileSavingDataKey", false);
            }

            this._readButton.Clicked += this.ReadButtonClicked;
        }

        /// <summary>
        /// This method render widgets on the page based on 
        /// educationContentData.ContentType
        /// </summary>
        /// <param name="educationContentData">Data Object</param>
        private async void RenderUIBasedOnContentItemType(EducationContentUIModel educationContentData)
        {
            // The numeric ContentType is cast to the enum, and any value not handled below falls
            // to the inline HTML branch.
            this._contentType = (Enums.ContentItemTypes)educationContentData.ContentType;
            switch (this._contentType)
            {
                // For documents, the content travels in ErrorDescription and is passed on as
                // base64String, while ContentTitle is passed on as a title.
                case Enums.ContentItemTypes.Document: this.RenderDocumentEducationUI(educationContentData.ContentTitle, educationContentData.ErrorDescription); break;
                case Enums.ContentItemTypes.URLFollowOnActivity:
                case Enums.ContentItemTypes.URL:
                    // URL content needs a connection. Without one, a message is shown and the page
                    // is popped, although the title code below still runs afterwards.
                    if (base.CheckInternetConnection())
                    {
                        this.RenderCustomEducationUI(educationContentData.ContentUrl);
                    }
                    else
                    {
                        await base.DisplayMessageAsync("NoInternetConectivityKey", false);
                        await base.PopPageAsync();
                    }

                    break;
                default:
                    this._educationContentView.HtmlDataSource = educationContentData.WebViewContent;
                    // Inline HTML gets 40% of the stored screen height, for example 800 gives 320,
                    // which leaves room for the title stack under it.
                    this._educationContentView.HeightRequest = Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0) * 0.4;

                    if (!string.IsNullOrEmpty(educationContentData.ContentTitle) || !string.IsNullOrEmpty(educationContentData.ContentSubTitle))
                    {
                        // The title stack is placed in row 1 under the content only when there is
                        // a title or subtitle to show.
                        this._mainGrid.Children.Remove(this._educationContentView);
                        this._mainGrid.Children.Add(this._educationContentView, 0, 0);
                        this._mainGrid.Children.Add(this._titleStack, 0, 1);
                    }

                    break;
            }

            this._titleLabel.Text = educationContentData.ContentTitle;
            // Each label is hidden when its text is empty. For documents the whole title stack is
            // already hidden.
            this._titleLabel.IsVisible = !string.IsNullOrEmpty(educationContentData.ContentTitle);

            this._subTitleLabel.Text = educationContentData.ContentSubTitle;
            this._subTitleLabel.IsVisible = !string.IsNullOrEmpty(educationContentData.ContentSubTitle);

            if (this._isTaskDetailRequest)
            {
                this._readButton.Text = educationContentData.ReadButtonText;
                // The handler is attached only after content has been rendered; OnDisappearing
                // detaches it.
                this._readButton.Clicked += this.ReadButtonClicked;
            }
        }

        /// <summary>
        /// Render UI for URL-External, Followup-activity
        /// </summary>
        private void RenderCustomEducationUI(string contentUrl)
        {
            // A URL ending in ".pdf" (case-sensitive) is opened through the Google Docs viewer,
            // with the content URL appended as it is. Any other URL is loaded directly.
            if (contentUrl.EndsWith(".pdf"))
            {
                this._educationContentView.Source = new UrlWebViewSource { Url = "http://docs.google.com/gview?embedded=true&url=" + contentUrl };
            }
            else
            {
                this._educationContentView.Source = new UrlWebViewSource { Url = contentUrl };
            }

            // URL content takes the full stored screen height.
            this._educationContentView.HeightRequest = Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0);

            if (this._isTaskDetailRequest)
            {
                // The read button moves into row 0, the same cell as the content. With
                // VerticalOptions.End it sits at the bottom of that cell, drawn over the content
                // because it was added later.
                this._mainGrid.Children.Remove(this._readButton);
                this._mainGrid.Children.Add(this._readButton, 0, 0);
            }
        }

        /// <summary>
        /// Render UI for Document Type CP and PFC
        /// </summary>
        private void RenderDocumentEducationUI(string contentTitle, string base64String)
        {
            // iOS uses a separate PDFWebView at 70% of screen height, for example 800 gives 560,
            // fed with base64String. Other platforms instead set contentTitle as the FileName of
            // the existing web view.
            if (Device.RuntimePlatform == Device.iOS)
            {
                var pdfView = new PDFWebView
                {
                    WidthRequest = Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                    FileName = base64String,
                    HeightRequest = Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0) * 0.70
                };
                // Any earlier PDF view is removed so that repeated renders do not stack views in
                // row 0.
                if (this._pdfView != null)
                {
                    this._mainGrid.Children.Remove(this._pdfView);
                }

                this._pdfView = pdfView;
                this._mainGrid.Children.Remove(this._educationContentView);
                this._mainGrid.Children.Add(pdfView, 0, 0);
            }
            else
            {
                this._educationContentView.FileName = contentTitle;
                this._educationContentView.HeightRequest = Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0);
            }

            // Titles are never shown for documents.
            this._titleStack.IsVisible = false;

            if (this._isTaskDetailRequest)
            {
                // As with URL content, the read button is moved into row 0 over the document.
                this._mainGrid.Children.Remove(this._readButton);
                this._mainGrid.Children.Add(this._readButton, 0, 0);
            }
        }
        #endregion

    }
}
