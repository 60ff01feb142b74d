/*
 * Runs a questionnaire that the server leads, one question at a time. Each Start, Next, Previous
 * or Finish action copies the current answer into the request and calls GetQuestionnaireAsync,
 * which refills the shared _currentQuestion model from the questionnaire service and then swaps
 * the page content. An instruction-text record gets the start view built by
 * GenerateStartOrDoneView. Any other record goes through RenderUIWithData, which asks a dynamic
 * control object for the answer view, wires focus and selection events, updates the progress bar
 * and sets which footer buttons act. Every button click goes through OnButtonsClicked, keyed on
 * the button's CommandParameter, and OnAppearing must load resources, settings and culture before
 * the first request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static TalmeDor.UK.Utilities.Enums;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Application = Xamarin.Forms.Application;

namespace TalmeDor.UK
{
    /// <summary>
    /// The layouts and controls are built once in the constructor and reused for every question;
    /// only their content, text, visibility and handlers change between server responses.
    /// </summary>
    public class QuestionnairePage : BaseContentPage
    {
        private ContentView _questionContentView, _answerView;
        private CYVIVANButton _nextFinishButton, _prevButton;
        private CYVIVANLabel _questionHelpLabel, _readMoreLabel;
        private CYVIVANProgressBar _progressBar;
        private Grid _helpGrid;
        /// <summary>
        /// Holds both request state and response target: the service call writes the returned
        /// question into it, and its answer, task id and task name are read before each call and
        /// partly restored after it.
        /// </summary>
        private ControlModel _currentQuestion;
        /// <summary>
        /// Carries the action, the current answer and the current question and questionnaire
        /// identifiers to the server; the identifiers are updated only after a successful response.
        /// </summary>
        private QuestionnaireInputModel _inputModel;
        /// <summary>
        /// Set to null for Locator questions, in which case GetCurrentQuestionAnswer returns
        /// without touching the stored answer.
        /// </summary>
        private IDynamicPageControl _controlObj;
        private Grid _pageLayout, _innerLayout;
        /// <summary>
        /// Character limit for the collapsed help text, re-read from settings for each rendered
        /// question.
        /// </summary>
        private int _instructionTextLength;
        private string _questionHelpText, _activityType;
        /// <summary>
        /// _isFirstTime gates Control_OnSelectionChanged so that only every second selection event
        /// moves forward; _shortQuestionInstruction holds the help mode the next tap will switch
        /// to.
        /// </summary>
        private bool _isFirstTime = true, _shortQuestionInstruction;
        private ScrollView _answerScroll;
        private StackLayout _startAndDoneStack;
        private CYVIVANLabel _titleTextLabel;
        private CYVIVANSvgImageView _iconView;
        private CYVIVANButton _statusButton;
        private Grid _buttonLayout;
        private View _questionView;
        /// <summary>
        /// Started and awaited in OnAppearing before any question is rendered, so
        /// ApplyDateTimeFormat can read its Result later.
        /// </summary>
        private Task<CultureInfo> _cultureInfo;

        /// <summary>
        /// Only the task id, task name and instance identifier are stored here; the first question
        /// arrives in OnAppearing. The outer grid has a scrolling body row and an auto-sized footer
        /// row.
        /// </summary>
        public QuestionnairePage(string wfInstActIdentifier, string taskServerID, string taskName, string activityType) : base(true)
        {
            _currentQuestion = new ControlModel
            {
                TaskServerID = taskServerID,
                TaskName = taskName
            };

            _inputModel = new QuestionnaireInputModel
            {
                WFInstActIdentifier = wfInstActIdentifier
            };
            _activityType = activityType;
            _nextFinishButton = CreateFooterButton("primaryButtonStyle");
            _prevButton = CreateFooterButton("secondaryButtonStyle");

            _answerView = new ContentView
            {
                Padding = new Thickness(0, GenericMethods.GetPlatformSpecificValue(0, 5, 15), 0, 0),
                Margin = new Thickness(12, GenericMethods.GetPlatformSpecificValue(5, 5, 15), 12, 0)
            };
            _answerScroll = new ScrollView();

            _pageLayout = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star},
                    new RowDefinition { Height = GridLength.Auto}
                }
            };
            // Stacks the help grid, the question label and the answer view; it is placed into
            // _answerScroll only when AddControlsInLayout runs.
            _innerLayout = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Star}
                },
            };
            _innerLayout.Children.Add(RenderQuestionHelpGrid(), 0, 0);
            // Width comes from the stored ScreenWidth preference; if that key was never stored,
            // Preferences.Get returns the default 0.
            _questionContentView = new ContentView
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = Preferences.Get("ScreenWidth", default(double)),
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString())
            };
            _innerLayout.Children.Add(_questionContentView, 0, 1);
            _innerLayout.Children.Add(_answerView, 0, 2);
            // The scroll view stays empty until AddControlsInLayout assigns _innerLayout as its
            // content.
            _pageLayout.Children.Add(_answerScroll, 0, 0);

            _buttonLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star},
                    new ColumnDefinition { Width = GridLength.Auto},
                    new ColumnDefinition { Width = GridLength.Star}
                }
            };
            // The progress bar spans all three footer columns on the top row. The bottom row holds
            // Previous, a one-unit separator and Next/Finish, and the two star columns split the
            // remaining width equally between the buttons.
            _buttonLayout.Children.Add(RenderProgressBar(), 0, 0);
            Grid.SetColumnSpan(_progressBar, 3);
            _buttonLayout.Children.Add(_prevButton, 0, 1);
            _buttonLayout.Children.Add(new BoxView { Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"], HeightRequest = 60, WidthRequest = 1 }, 1, 1);
            _buttonLayout.Children.Add(_nextFinishButton, 2, 1);
            _pageLayout.Children.Add(_buttonLayout, 0, 1);

            // Builds the reusable start and done controls now; GenerateStartOrDoneView fills them
            // for each instruction or finish record.
            RenderStartAndDoneView();
        }

        #region Override Methods
        protected override async void OnAppearing()
        {
            // The busy indicator stays on until the first question has loaded and the click
            // handlers are attached.
            App.ShowBusyIndicator = true;
            base.OnAppearing();
            MasterPage.Instance.ShowFooter = false;
            // Resize mode lets the Android layout shrink above the software keyboard;
            // OnDisappearing puts Pan back.
            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            _cultureInfo = new BaseService().GetCultureInfoAsync();
            // Resources, settings and culture load in parallel. All three must finish before the
            // first request, because rendering reads resource and setting keys and the culture
            // task's Result.
            await Task.WhenAll(GetResourceGroupsAsync(new[] { "QuestionnaireGroup" }),
                _cultureInfo,
                GetSettingGroupsAsync(new[] { "QuestionnaireGroup" }));

            await MasterPage.Instance.SetPageTitle(_currentQuestion.TaskName);

            // Passing true for isOpeningTask means that, on this first load, an error with a
            // description also closes the page.
            await GetQuestionnaireAsync(QuestionnaireAction.StartQuestionnaire, true);

            // Handlers are attached after the first question is shown and detached in
            // OnDisappearing, so repeated appearances add no duplicate subscriptions.
            _nextFinishButton.Clicked += OnButtonsClicked;
            _prevButton.Clicked += OnButtonsClicked;
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MasterPage.Instance.ShowFooter = true;
            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            _nextFinishButton.Clicked -= OnButtonsClicked;
            _prevButton.Clicked -= OnButtonsClicked;

            // _statusButton is subscribed in GenerateStartOrDoneView, not in OnAppearing, so it
            // has to be detached here on its own.
            _statusButton.Clicked -= OnButtonsClicked;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The x, y and width passed in are ignored, and layout uses the stored screen anchor
            // and width preferences. Tablets also use the stored screen height.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", default(double)), Preferences.Get("ScreenAnchorY", default(double)), Preferences.Get("ScreenWidth", default(double)), Preferences.Get("ScreenHeight", default(double)));
            }
            else
            {
                // Phones take the given height less the stored top safe-area inset; for example, a
                // height of 800 with an inset of 44 lays out 756 high.
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", default(double)), Preferences.Get("ScreenAnchorY", default(double)), Preferences.Get("ScreenWidth", default(double)), height - Preferences.Get("SafeAreaTopInsetProp", default(double)));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method to get next question from server.
        /// </summary>
        /// <param name="questionnaireAction"></param>
        /// <param name="isOpeningTask"></param>
        private async Task GetQuestionnaireAsync(QuestionnaireAction questionnaireAction, bool isOpeningTask = false)
        {
            // Without a connection the page shows a message and closes, whatever action was
            // requested.
            if (!CheckInternetConnection())
            {
                await DisplayMessageAsync("NoInternetConectivityKey", true, false);
                await PopPageAsync();
            }
            else
            {
                App.ShowBusyIndicator = true;
                MasterPage.Instance.ShowFooter = false;
                // The action and the answer captured by GetCurrentQuestionAnswer go into the
                // request before the call.
                _inputModel.Action = questionnaireAction;
                _inputModel.CurrentQuestionAnswer = _currentQuestion.CurrentQuestionAnswer;
                // The task id and name are saved before the call and written back on success, so
                // the page keeps the values it was opened with, whatever the response holds.
                var taskServerID = _currentQuestion.TaskServerID;
                var taskName = _currentQuestion.TaskName;
                await new QuestionnaireService().GetNextQuestionFromServerAsync(_inputModel, _currentQuestion, App.HttpClientInstance);

                // Success needs both no error code and at least one record; a response with no
                // error but zero records still takes the error branch.
                if (_currentQuestion.ErrorCode == ErrorCodes.NoError && _currentQuestion.RecordCount > 0)
                {
                    // These identifiers tell the server which question and questionnaire the next
                    // action refers to.
                    _inputModel.CurrentQuestionID = _currentQuestion.QuestionID;
                    _inputModel.QuestionnaireIdentifier = _currentQuestion.QuestionnaireIdentifier;
                    _currentQuestion.TaskServerID = taskServerID;
                    _currentQuestion.TaskName = taskName;

                    // An InstructionText record is shown with the start view instead of the
                    // question layout.
                    if (_currentQuestion.QuestionID == QuestionnaireID.InstructionText.ToString())
                    {
                        GenerateStartOrDoneView();
                        base.Content = _startAndDoneStack;
                    }
                    else
                    {
                        base.Content = _pageLayout;
                        await RenderUIWithData(questionnaireAction);
                    }

                    // On Finish the task is closed on the server and the done view is shown,
                    // unless the page was opened for a questionnaire-group activity.
                    if (questionnaireAction == QuestionnaireAction.Finish)
                    {
                        // if QG is being called from Activity then there will not be any task in Tasks DB,
                        // in this case finish the QG without task update. 
                        // also set activity type to blank so that GetQuestionnaire is not called in next pressing finish button.
                        if (_activityType == Utilities.Enums.WorkFlowActivityType.QUESTIONNAIRE_GROUP_ACTIVITY.ToString())
                        {
                            _activityType = string.Empty;
                            // This recursive call passes isOpeningTask as false, so an error with
                            // a description in it shows an alert without closing the page.
                            await GetQuestionnaireAsync(QuestionnaireAction.StartQuestionnaire);
                            App.ShowBusyIndicator = false;
                            return;
                        }

                        // The status update writes its outcome into returnResult instead of
                        // returning it, and only NoError switches to the done view.
                        var returnResult = new BaseDTO();
                        await new TasksService().UpdateTaskStatusAsync(_currentQuestion.TaskServerID, Utilities.Enums.TaskStatus.Closed, returnResult);
                        if (returnResult.ErrorCode == ErrorCodes.NoError)
                        {
                            GenerateStartOrDoneView();
                            base.Content = _startAndDoneStack;
                        }
                        else
                        {
                            // When the update fails, the question layout stays on screen and the
                            // task stays open.
                            await DisplayMessageAsync("ErrorWhileUpdatingTaskKey", true, false);
                        }
                    }
                    App.ShowBusyIndicator = false;
                }
                else
                {
                    // ExecuteTaskResultAsync() method is called in order to sync logs to server 
                    await ExecuteTaskResultAsync(_currentQuestion, Pages.QuestionnairePage, DataSyncFor.Tasks, ServiceSyncGroups.QuestionaireSync);
                    if (_cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        // This block of code is executed when user cancelled the image/audio upload and as a result 
                        // it gives authentication error from service, is so when we come out of this method 
                        // it shows in application logout. So added a return statement.
                        App.ShowBusyIndicator = false;
                        return;
                    }
                    App.ShowBusyIndicator = false;
                    // Code 917 gets its own message key and always closes the page.
                    if ((int)_currentQuestion.ErrorCode == 917)
                    {
                        await DisplayMessageAsync("NotSupportedQuestionnaireKey", true, false);
                        await PopPageAsync();
                    }
                    else if (!string.IsNullOrWhiteSpace(_currentQuestion.ErrorDescription))
                    {
                        await DisplayAlertMessageAsync(_currentQuestion.ErrorDescription, true);
                        if (isOpeningTask)
                        {
                            await PopPageAsync();
                        }
                    }
                    else
                    {
                        // Any other failure falls back to a generic message and closes the page.
                        await DisplayMessageAsync("ErrorWhileRetrvingQuestionKey", true, false);
                        await PopPageAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Method to initialize the start and done view.
        /// </summary>
        private void RenderStartAndDoneView()
        {
            _titleTextLabel = new CYVIVANLabel { Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"] };
            // EndAndExpand pushes the status button to the bottom of the stack that holds it.
            _statusButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            _startAndDoneStack = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                Spacing = 20
            };
        }

        /// <summary>
        /// Method to generate start or done view according to question id.
        /// </summary>
        private void GenerateStartOrDoneView()
        {
            // Detaching first and attaching again at the end leaves this method's single Clicked
            // handler in place, however often it runs.
            _statusButton.Clicked -= OnButtonsClicked;
            ((ICollection<View>)_startAndDoneStack.Children)?.Clear();
            // Uses the same check as GetQuestionnaireAsync; any other question id, such as the one
            // after a successful Finish, gets the done view.
            if (_currentQuestion.QuestionID == QuestionnaireID.InstructionText.ToString())
            {
                // A new icon view is created on each call because the stack's children are cleared
                // above.
                _iconView = GenerateStatrtEndIcon("TalmeDor.UK.Images.Start_Questionnaire_Icon.svg");
                _titleTextLabel.Text = _currentQuestion.TaskName;
                _statusButton.Text = GetResourceValueByKey("StartButtonTextKey");
                // Start sends StartQuestionnaire, which OnButtonsClicked turns into a Next request to the
                // server. Done only closes the page.
                _statusButton.CommandParameter = QuestionnaireAction.StartQuestionnaire;
                _startAndDoneStack.Children.Add(_iconView);
                _startAndDoneStack.Children.Add(_titleTextLabel);
                // The web view is 70% of the stored screen height, so a screen height of 800 gives
                // 560. Its HTML is the settings template with the question value filled in by
                // string.Format.
                _startAndDoneStack.Children.Add(new FormattedWebView
                {
                    HeightRequest = Preferences.Get("ScreenHeight", default(double)) * 0.7,
                    HtmlDataSource = string.Format(GetSettingsValueByKey("QuestionnaireOuterHtmlTextKey"), _currentQuestion.QuestionValue)
                });
                _startAndDoneStack.Children.Add(_statusButton);
            }
            else
            {
                _iconView = GenerateStatrtEndIcon("TalmeDor.UK.Images.Icon_Complete.svg");
                _titleTextLabel.Text = GetResourceValueByKey("TodoCompletedTextKey");
                _statusButton.Text = GetResourceValueByKey("DoneButtonTextKey");
                // Done makes OnButtonsClicked pop the page without any server call.
                _statusButton.CommandParameter = QuestionnaireAction.Done;
                // The icon and title sit in a centred inner stack, so the status button stays
                // apart from them at the bottom.
                _startAndDoneStack.Children.Add(new StackLayout
                {
                    Style = (Style)Application.Current.Resources["defaultLayoutStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 20,
                    Children = {
                        _iconView,
                        _titleTextLabel
                    }
                });
                _startAndDoneStack.Children.Add(_statusButton);
            }
            _statusButton.Clicked += OnButtonsClicked;
        }

        /// <summary>
        /// Method to render question answer view with particular question.
        /// </summary>
        /// <param name="questionnaireAction"></param>
        private async Task RenderUIWithData(QuestionnaireAction questionnaireAction)
        {
            // Help visibility is set first, so the help grid matches the new question before any
            // help text is filled.
            EnableDisableHelpLayout();

            // The question label's HTML entities are decoded first, then the markup is reduced to
            // plain text for the label.
            _questionContentView.Content = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["htmlLabelStyle"],
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(12),
                Text = new GenericMethods().HtmlToPlainTextConverter(WebUtility.HtmlDecode(_currentQuestion.QuestionLabel))
            };
            // A null setting converts to 0, which cuts any non-empty help text down to "...",
            // while a non-numeric value makes Convert.ToInt16 throw a FormatException.
            _instructionTextLength = Convert.ToInt16(GetSettingsValueByKey("InstructionTextLengthKey"));
            _prevButton.Text = GetResourceValueByKey("PreviousButtonKey");

            _questionHelpText = new GenericMethods().HtmlToPlainTextConverter(WebUtility.HtmlDecode(_currentQuestion.InstructionText));
            // Read-more is hidden here; RenderHelpText(true) shows it again only when the help
            // text exceeds the limit.
            _readMoreLabel.IsVisible = false;
            RenderHelpText(true);
            // Locator questions get no answer control. The scroll area is hidden and _controlObj
            // cleared, so no answer is read from a control for them.
            if (_currentQuestion.ControlType == DynamicControls.Locator.ToString())
            {
                _answerScroll.IsVisible = false;
                _controlObj = null;
            }
            else
            {
                await AddControlsInLayout(questionnaireAction);
            }

            // Progress and button states come last, from counters and flags the response set on
            // _currentQuestion.
            CalculateProgressBar();
            EnableDisableControls();
        }

        private Grid RenderQuestionHelpGrid()
        {
            // Stays hidden until EnableDisableHelpLayout finds instruction text. Column 0 holds
            // the icon, column 1 the help text, and the read-more label spans both columns on the
            // second row.
            _helpGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                IsVisible = false,
                RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                    }
            };
            _questionHelpLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimarySmallLeftLabelStyle"]
            };
            _readMoreLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimarySmallLabelStyle"],
                FontAttributes = FontAttributes.Bold,
                IsVisible = false
            };

            // Tap event of Help info icon with _helpGrid.
            TapGestureRecognizer recog = new TapGestureRecognizer();
            // Tapping anywhere in the help grid, not only on the read-more label, switches between
            // short and full help.
            recog.Tapped += ToggleQuestionInstructionState;
            _helpGrid.GestureRecognizers.Add(recog);
            // Putting icon into _helpGrid
            _helpGrid.Children.Add(GenerateHelpInfoIcon(), 0, 0);

            // Putting Question Help Text into _helpGrid
            _helpGrid.Children.Add(_questionHelpLabel, 1, 0);
            _helpGrid.Children.Add(_readMoreLabel, 0, 1);
            Grid.SetColumnSpan(_readMoreLabel, 2);
            return _helpGrid;
        }

        private CYVIVANSvgImageView GenerateHelpInfoIcon()
        {
            // Called when the grid is built and again by EnableDisableHelpLayout, which swaps the
            // old icon for a fresh one on each question.
            return new CYVIVANSvgImageView("info_icon.svg",
                SVGImageSize.Small,
                SVGImageSize.Small,
                SvgImageColor.SecondaryIconColor)
            {
                Margin = new Thickness(0, 5, 5, 5),
                VerticalOptions = LayoutOptions.Start
            };
        }

        private CYVIVANSvgImageView GenerateStatrtEndIcon(string imagePath)
        {
            // Used for both the start and done icons; the 60-unit top margin pushes the icon down
            // from the top of the stack.
            return new CYVIVANSvgImageView(imagePath,
                SVGImageSize.Medium,
                SVGImageSize.Medium,
                SvgImageColor.SecondaryIconColor)
            {
                Margin = new Thickness(0, 60, 0, 20),
            };
        }

        /// <summary>
        /// Method to enable/disable instruction help layout.
        /// </summary>
        private void EnableDisableHelpLayout()
        {
            // Null, empty or whitespace instruction text hides the whole help grid.
            if (string.IsNullOrWhiteSpace(_currentQuestion.InstructionText))
            {
                _helpGrid.IsVisible = false;
                return;
            }
            // The icon is the first child added in RenderQuestionHelpGrid, so index 0 holds it.
            // The new icon has no grid position set, which places it at the default row 0, column
            // 0 and leaves the label and read-more children where they were.
            _helpGrid.Children.RemoveAt(0);
            _helpGrid.Children.Insert(0, GenerateHelpInfoIcon());
            _helpGrid.IsVisible = true;
        }

        /// <summary>
        /// Method to render help text initially in short form.
        /// </summary>
        /// <param name="shortQuestionInstruction"></param>
        private void RenderHelpText(bool shortQuestionInstruction)
        {
            // With null instruction text nothing is rendered, and the requested mode is stored
            // unchanged.
            if (_currentQuestion.InstructionText != null)
            {
                if (shortQuestionInstruction)
                {
                    // The length check uses trimmed text but the cut uses untrimmed text. For
                    // example, with a limit of 10, a 25-character text shows its first 10
                    // characters plus "..." and a read-more link.
                    if (_questionHelpText.Trim().Length > _instructionTextLength)
                    {
                        _questionHelpLabel.Text = _questionHelpText.Substring(0, _instructionTextLength) + "...";
                        _readMoreLabel.Text = GetResourceValueByKey("ReadMoreTextKey");
                        _readMoreLabel.IsVisible = true;
                    }
                    else
                    {
                        _questionHelpLabel.Text = _questionHelpText;
                        _readMoreLabel.IsVisible = false;
                    }
                    // After the short form is shown, the stored mode becomes full, so the next tap
                    // expands the text.
                    shortQuestionInstruction = false;
                }
                else
                {
                    // The full text is always shown here; read-less appears only when the short
                    // form would have been cut.
                    if (_questionHelpText.Trim().Length > _instructionTextLength)
                    {
                        _questionHelpLabel.Text = _questionHelpText;
                        _readMoreLabel.Text = GetResourceValueByKey("ReadLessTextKey");
                        _readMoreLabel.IsVisible = true;
                    }
                    else
                    {
                        _questionHelpLabel.Text = _questionHelpText;
                        _readMoreLabel.IsVisible = false;
                    }

                    shortQuestionInstruction = true;
                }
            }
            _shortQuestionInstruction = shortQuestionInstruction;
        }

        /// <summary>
        /// Event to handle/toggle between long and short instruction text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleQuestionInstructionState(object sender, EventArgs e)
        {
            // Passes in the stored mode, which RenderHelpText flips after each render, so
            // successive taps alternate.
            RenderHelpText(_shortQuestionInstruction);
        }

        /// <summary>
        /// Method to add relatevaly UI elements into the answer view for particular control.
        /// </summary>
        /// <param name="questionnaireAction"></param>
        private async Task AddControlsInLayout(QuestionnaireAction questionnaireAction)
        {
            // Clears the children of a previous radio-text or checkbox list before a new control
            // replaces it; any other kind of content is left as it is.
            var innerView = (View)_answerView.Content;
            switch (innerView)
            {
                case CYVIVANRadioTextList cyviVanRadioTextList:
                    ((ICollection<View>)cyviVanRadioTextList.Children)?.Clear();
                    break;
                case CYVIVANCheckBoxList cyviVanCheckBoxList:
                    ((ICollection<View>)cyviVanCheckBoxList.Children)?.Clear();
                    break;
            }

            // A null control object shows the retrieval error and closes the page instead of
            // rendering.
            _controlObj = CreateControlInstance(_currentQuestion);

            if (_controlObj != null)
            {
                // The date and time formats and the range message are written to the model before
                // RenderControl receives it.
                ApplyDateTimeFormat();
                if (!string.IsNullOrWhiteSpace(_currentQuestion.ValidationRange))
                {
                    // Built only when a validation range exists. A minimum of 1 and a maximum of
                    // 10 fill the template's placeholders with 1 and 10.
                    _currentQuestion.RangeErrorMessage = string.Format(GetResourceValueByKey("RangeErrorMessageKey"), _currentQuestion.MinValue, _currentQuestion.MaxValue);
                }
                _questionView = _controlObj.RenderControl(_currentQuestion);
                _answerView.Content = _questionView;
                // Assigning _innerLayout here also replaces whatever the scroll view held before,
                // and makes the answer area visible again after a Locator or finish record hid it.
                _answerScroll.Content = _innerLayout;
                _answerScroll.IsVisible = true;
                // Each new question starts scrolled to the top, without animation.
                await _answerScroll.ScrollToAsync(0, 0, false);

                // For framed text inputs, focus events hide the footer and unfocus events show it
                // again. Only the frame's first child is checked for an editor or entry.
                if (_questionView is Frame)
                {
                    var ctlStackLayout = ((Frame)_questionView).Children[0];
                    switch (ctlStackLayout)
                    {
                        case CYVIVANEditor cyviVanEditor:
                            cyviVanEditor.Focused += Control_Focused;
                            cyviVanEditor.Unfocused += Control_Unfocused;
                            break;
                        case CYVIVANEntry cyviVanEntry:
                            cyviVanEntry.Focused += Control_Focused;
                            cyviVanEntry.Unfocused += Control_Unfocused;
                            break;
                    }
                }

                // Radio lists are wired to Control_OnSelectionChanged, which can move to the next
                // question without a button press.
                if (_questionView is CYVIVANRadioTextList || _questionView is CYVIVANRadioImageList)
                {
                    if (_questionView is CYVIVANRadioTextList)
                    {
                        ((CYVIVANRadioTextList)_questionView).OnSelectionChanged += Control_OnSelectionChanged;
                    }
                    else
                    {
                        ((CYVIVANRadioImageList)_questionView).OnSelectionChanged += Control_OnSelectionChanged;
                    }
                }
            }
            else
            {
                await DisplayMessageAsync("ErrorWhileRetrvingQuestionKey", true, false);
                await PopPageAsync();
            }
        }

        private void ApplyDateTimeFormat()
        {
            // Only the date-time and time pickers convert QuestionValue; the date picker just gets
            // a format.
            if (_controlObj is DynamicDateTimePickerControl)
            {
                _currentQuestion.Format = GetDateFormat("QuestionnaireAnswerDateFormatKey");
                _currentQuestion.Format2 = GetTimeFormat();
                if (!string.IsNullOrWhiteSpace(_currentQuestion.QuestionValue))
                {
                    // The parsed clock fields are kept but the offset is replaced by zero and
                    // milliseconds are dropped, so 09:30:15.500 at +02:00 becomes 09:30:15 at
                    // +00:00 before ConvertToLocalDateTimeString formats it. DateTimeOffset.Parse
                    // throws a FormatException on text it cannot parse.
                    DateTimeOffset dtOff = DateTimeOffset.Parse(_currentQuestion.QuestionValue);
                    DateTimeOffset restrictedDateTime = new DateTimeOffset(dtOff.Year, dtOff.Month, dtOff.Day, dtOff.Hour, dtOff.Minute, dtOff.Second, TimeSpan.Zero);
                    // Reading Result does not wait here, because OnAppearing awaited this task
                    // before any question was rendered.
                    _currentQuestion.QuestionValue = GenericMethods.ConvertToLocalDateTimeString(restrictedDateTime, GetDateTimeFormat("QuestionnaireAnswerDateFormatKey"), _cultureInfo.Result);
                }
            }
            else if (_controlObj is DynamicDatePickerControl)
            {
                _currentQuestion.Format = GetDateFormat("QuestionnaireAnswerDateFormatKey");
            }
            else if (_controlObj is DynamicTimePickerControl)
            {
                _currentQuestion.Format = GetTimeFormat();
                if (!string.IsNullOrWhiteSpace(_currentQuestion.QuestionValue))
                {
                    DateTimeOffset dtOff = DateTimeOffset.Parse(_currentQuestion.QuestionValue);
                    DateTimeOffset restrictedDateTime = new DateTimeOffset(dtOff.Year, dtOff.Month, dtOff.Day, dtOff.Hour, dtOff.Minute, dtOff.Second, TimeSpan.Zero);
                    _currentQuestion.QuestionValue = GenericMethods.ConvertToLocalDateTimeString(restrictedDateTime, GetTimeFormat(), _cultureInfo.Result);
                }
            }
        }

        /// <summary>
        /// Event raised when control looses focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Unfocused(object sender, FocusEventArgs e)
        {
            // Shows the footer again after Control_Focused hid it.
            _buttonLayout.IsVisible = true;
        }

        /// <summary>
        /// Event raised when control gets focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Focused(object sender, FocusEventArgs e)
        {
            View view = _answerView.Content;
            if (view is Frame)
            {
                // The footer is hidden while a framed input has focus, so it takes no screen
                // height above the keyboard.
                _buttonLayout.IsVisible = false;
                var ctlStackLayout = ((Frame)view).Children[0];
                switch (ctlStackLayout)
                {
                    case CYVIVANEditor cyviVanEditor:
                        // Scroll the editor into view.
                        Device.BeginInvokeOnMainThread(async () => await this._answerScroll.ScrollToAsync(ctlStackLayout, ScrollToPosition.End, false));
                        break;
                    case CYVIVANEntry cyviVanEntry:
                        // Queued on the main thread like the editor case, this scroll brings the
                        // end of the entry into view.
                        Device.BeginInvokeOnMainThread(async () => await this._answerScroll.ScrollToAsync(ctlStackLayout, ScrollToPosition.End, false));
                        break;
                }
            }
        }

        /// <summary>
        /// Event raised when user selects any value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Control_OnSelectionChanged(object sender, EventArgs e)
        {
            // Each event flips the flag: the first event only clears _isFirstTime, and the next
            // moves forward and sets it again. The Previous action also sets it to true, so after
            // going back the first selection event is again skipped.
            if (!_isFirstTime)
            {
                await GetNextQuestion();
                _isFirstTime = true;
            }
            else
            {
                _isFirstTime = false;
            }
        }

        private void EnableDisableControls()
        {
            // Both buttons start disabled and only the response flags enable them. The Finish
            // check runs last, so Finish wins over Next when both flags are set.
            _nextFinishButton.IsEnabled = false;
            _prevButton.IsEnabled = false;
            if (_currentQuestion.DoShowNextButton)
            {
                _nextFinishButton.IsEnabled = true;
                _nextFinishButton.IsVisible = true;
                _nextFinishButton.CommandParameter = QuestionnaireAction.Next;
                _nextFinishButton.Text = GetResourceValueByKey("NextButtonKey");
            }
            if (_currentQuestion.DoShowPreviousButton)
            {
                _prevButton.IsEnabled = true;
                _prevButton.CommandParameter = QuestionnaireAction.Previous;
                // Showing Previous also makes Next/Finish visible, but whether that button is
                // enabled still depends on the Next or Finish flag.
                _nextFinishButton.IsVisible = true;

                if (_currentQuestion.DoShowNextButton)
                {
                    _nextFinishButton.CommandParameter = QuestionnaireAction.Next;
                    _nextFinishButton.Text = GetResourceValueByKey("NextButtonKey");
                }
                else if (_currentQuestion.DoShowFinishButton)
                {
                    _nextFinishButton.CommandParameter = QuestionnaireAction.Finish;
                    _nextFinishButton.Text = GetResourceValueByKey("FinishButtonKey");
                }
            }
            if (_currentQuestion.DoShowFinishButton)
            {
                _nextFinishButton.IsVisible = true;
                _nextFinishButton.IsEnabled = true;
                _nextFinishButton.CommandParameter = QuestionnaireAction.Finish;
                _nextFinishButton.Text = GetResourceValueByKey("FinishButtonKey");
            }

            // The FinishQuestionnaire record hides the whole scroll area, including the question
            // label and help, leaving only the footer.
            if (_currentQuestion.QuestionID == QuestionnaireID.FinishQuestionnaire.ToString())
            {
                _answerScroll.IsVisible = false;
            }
        }

        /// <summary>
        /// Event handler for applicatiion buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnButtonsClicked(object sender, EventArgs e)
        {
            // Every page button carries its action in CommandParameter; a parameter that is not a
            // QuestionnaireAction, null included, is ignored.
            var commandValue = ((CYVIVANButton)sender).CommandParameter;
            if (commandValue is QuestionnaireAction)
            {
                switch ((QuestionnaireAction)commandValue)
                {
                    case QuestionnaireAction.StartQuestionnaire:
                        // Start sends Next, because the instruction record is already on screen
                        // and the server is asked for the question after it.
                        await GetQuestionnaireAsync(QuestionnaireAction.Next);
                        // The slide runs after the awaited request, even when the request failed
                        // and the old content stayed.
                        AnimateContent(AnimationDirection.Left);
                        break;
                    case QuestionnaireAction.Previous:
                        // Going back needs a valid answer but not a mandatory one, and the current
                        // answer is still copied into the request.
                        if (IsAnswerValid())
                        {
                            _isFirstTime = true;
                            GetCurrentQuestionAnswer();
                            await GetQuestionnaireAsync(QuestionnaireAction.Previous);
                            AnimateContent(AnimationDirection.Right);
                        }
                        break;
                    case QuestionnaireAction.Next:
                        await GetNextQuestion();
                        break;
                    case QuestionnaireAction.Finish:
                        // Repeats GetNextQuestion's mandatory and validity checks, but always
                        // sends Finish and plays no slide animation.
                        GetCurrentQuestionAnswer();
                        if (_currentQuestion.IsMandatory && !_currentQuestion.IsReadOnly && string.IsNullOrWhiteSpace(_currentQuestion.CurrentQuestionAnswer))
                        {
                            await DisplayMessageAsync("MandatoryAnswerErrorKey", true, false);
                        }
                        else if (IsAnswerValid())
                        {
                            await GetQuestionnaireAsync(QuestionnaireAction.Finish);
                        }
                        break;
                    case QuestionnaireAction.Done:
                        await PopPageAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// This method performs chage the opacity of page and slides it to left across other axis.
        /// </summary>
        /// <param name="animationDirection"></param>
        private void AnimateContent(AnimationDirection animationDirection)
        {
            // None of the animations is awaited, so all of them start together. The TranslationX
            // assignment moves the page to the opposite side, and the last TranslateTo brings it
            // back to 0 over 225 ms; with a width of 400 and Left, the page starts toward -400, is
            // set to 400, then returns to 0.
            _pageLayout.TranslateTo(animationDirection == AnimationDirection.Left
                    ? -_pageLayout.Width
                    : _pageLayout.Width, _pageLayout.Y, 450, Easing.CubicOut);

            _pageLayout.TranslationX = animationDirection == AnimationDirection.Left ? _pageLayout.Width : -_pageLayout.Width;
            _pageLayout.FadeTo(0, 200);
            _pageLayout.FadeTo(1, 100);
            _pageLayout.TranslateTo(0, 0, 225, Easing.CubicIn);
        }

        /// <summary>
        /// Method to check particular answer valid or not.
        /// </summary>
        /// <returns></returns>
        private bool IsAnswerValid()
        {
            bool isInValid = false;
            // Only CYVIVANStackLayout reports validation. Every other control counts as valid
            // here.
            if (_questionView is CYVIVANStackLayout)
            {
                // Reads the control's IsNotValid flag as it stands; no new validation runs here.
                isInValid = ((CYVIVANStackLayout)_questionView).IsNotValid;
            }

            return !isInValid;
        }

        /// <summary>
        /// Method to get next (forward) question depending upon current question answer.
        /// </summary>
        private async Task GetNextQuestion()
        {
            // The answer has to be read from the control first, because the mandatory check looks
            // at CurrentQuestionAnswer.
            GetCurrentQuestionAnswer();
            // Read-only questions skip the mandatory check even when they are marked mandatory.
            if (_currentQuestion.IsMandatory && !_currentQuestion.IsReadOnly && string.IsNullOrWhiteSpace(_currentQuestion.CurrentQuestionAnswer))
            {
                await DisplayMessageAsync("MandatoryAnswerErrorKey", true, false);
            }
            else
            {
                if (IsAnswerValid())
                {
                    // When the question offers Finish, moving forward sends Finish, so a radio
                    // selection on the last question also ends the questionnaire.
                    await GetQuestionnaireAsync(_currentQuestion.DoShowFinishButton ? QuestionnaireAction.Finish : QuestionnaireAction.Next);
                    AnimateContent(AnimationDirection.Left);
                }
            }
        }

        /// <summary>
        /// Get user selected or provided value from current control.
        /// </summary>
        private void GetCurrentQuestionAnswer()
        {
            // Without a control, as for a Locator question, CurrentQuestionAnswer is left as it
            // was.
            if (_controlObj == null)
            {
                return;
            }

            // Multi-value controls join their values with '|', so the values A and C give "A|C". A
            // null value list leaves the old answer in place.
            if (_currentQuestion.ControlType == DynamicControls.MultiSelect.ToString() || _currentQuestion.ControlType == DynamicControls.FlowSubmit.ToString())
            {
                var controls = _controlObj.GetControlNameAndValues();
                if (controls.Value != null)
                {
                    _currentQuestion.CurrentQuestionAnswer = string.Join('|'.ToString(), controls.Value);
                }
            }
            else
            {
                // Other control types supply a single value, which is stored directly.
                _currentQuestion.CurrentQuestionAnswer = _controlObj.GetControlNameAndValue().Value;
            }
        }

        /// <summary>
        /// Method to initialize progress bar.
        /// </summary>
        /// <returns>Returns created instance of LinearProgressBar</returns>
        private CYVIVANProgressBar RenderProgressBar()
        {
            _progressBar = new CYVIVANProgressBar(Color.FromHex(Application.Current.Resources["progressBarFilledColor"].ToString()),
                Color.FromHex(Application.Current.Resources["progressBarDefaultColor"].ToString()))
            {
                // The bar starts at 10 percent until CalculateProgressBar sets a value from the
                // first rendered question.
                HeightRequest = 3,
                CurrentProgressPercent = 10
            };

            return _progressBar;
        }

        /// <summary>
        /// Method to calculate progress move in quesionnaire.
        /// </summary>
        private void CalculateProgressBar()
        {
            if (_currentQuestion.TotalNumberQuestions > 0)
            {
                // The result is a percentage of questions done. With progress 3 of 6 the bar shows
                // 50. The bar is left as it was when the total is zero or less, which also avoids
                // dividing by zero.
                _progressBar.CurrentProgressPercent = ((double)_currentQuestion.ProgressQuestionnaire / _currentQuestion.TotalNumberQuestions) * 100;
            }
        }

        #endregion Private Methods
    }
}
