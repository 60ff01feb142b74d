/*
 * Shows a diary entry form for adding or editing an entry with a date and time, a free-text note,
 * a mood picked from tappable icons and one photo attachment, and saves or removes it through
 * DiaryService. The constructor builds the fixed layout. Each full appearance loads text
 * resources, settings and the user's culture, builds the mood icons, subscribes the save and
 * attachment handlers, and, for an existing entry, fetches it and fills the controls. The chosen
 * mood is held in _diaryModel.EntryMood and mirrored in the icons' StyleId values.
 * App.IsWorkingOnbackgroundMode gates both the reload in OnAppearing and the unsubscribing in
 * OnDisappearing, so the two stay paired.
 */
using Rg.Plugins.Popup.Events;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class DiaryPage : BaseContentPage
    {
        #region Members

        CYVIVANLabel _dateTimeLabel, _moodLabel;
        CYVIVANAdvanceDateTimeControl _datePicker;
        CYVIVANAdvanceEditor _editor;
        CYVIVANButton _attachmentButton;
        CYVIVANLabel _uploadFileLabel, _removeDiary, _fileUploadCount;
        CYVIVANSvgImageView _fileUploadIcon;
        Grid _bodyGrid, _moodLayout;
        ScrollView _bodyScroll;
        System.Globalization.CultureInfo _userCulture;
        /// <summary>
        /// Working copy of the entry being edited; a new entry starts stamped with the current
        /// time. For an existing entry, OnAppearing replaces the whole instance with the one
        /// returned by the fetch.
        /// </summary>
        public DiaryModel _diaryModel = new DiaryModel() { DateTime = DateTime.Now };
        /// <summary>
        /// Date pattern from the DiaryDetailDateFormatKey setting, stored in OnAppearing and reused
        /// by SetPageTitle to format the title.
        /// </summary>
        public string _dateFormat;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// The parameterless form opens a blank new entry, since an ID of "0" fails every EntryID
        /// &gt; 0 check.
        /// </summary>
        public DiaryPage() : this("0") { }

        public DiaryPage(string diaryId) : base(true)
        {
            App.IsWorkingOnbackgroundMode = false;
            // EntryID must be set before LoadUI runs, because LoadUI adds the remove link only
            // when EntryID is above zero. A non-numeric diaryId makes Convert.ToInt32 throw
            // FormatException.
            _diaryModel.EntryID = Convert.ToInt32(diaryId);
            LoadUI();
        }

        #endregion

        #region Overridden Methods

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Coming back from background mode keeps the fields and handlers as they were; nothing
            // is reloaded, and OnDisappearing left the subscriptions in place.
            if (App.IsWorkingOnbackgroundMode)
            {
                App.ShowBusyIndicator = false;
                return;
            }

            App.ShowBusyIndicator = true;
            // The three loads run together; the culture task is awaited through WhenAll, so
            // reading Result afterwards does not block.
            Task<System.Globalization.CultureInfo> userCultureTask = new BaseService().GetCultureInfoAsync();
            await Task.WhenAll(GetResourceGroupsAsync(new string [] { "DiaryGroup", "CommonGroup"}), GetSettingGroupsAsync(new string[] { "DiaryGroup", "CommonGroup" }), userCultureTask);
            _userCulture = userCultureTask.Result;
            // InitializeFields needs the resources and settings loaded just above, since the mood
            // icons come from settings and the labels from resources.
            InitializeFields();

            _datePicker.TimeFormat = GetTimeFormat();
            _datePicker.DateFormat = _dateFormat = GetDateFormat("DiaryDetailDateFormatKey");
            _datePicker.SetDate = DateTime.Now.Date;
            _datePicker.SetTime = DateTime.Now.TimeOfDay;

            //Retrieve Diary when Entry ID is > 0
            if (_diaryModel.EntryID > 0)
            {
                // The service returns the model that replaces _diaryModel, and its ErrorCode
                // decides between filling the form and leaving the page.
                _diaryModel = await new DiaryService().GetDiaryAsync(_diaryModel);

                if (_diaryModel.ErrorCode == ErrorCodes.NoError)
                {
                    _removeDiary.Text = GetResourceValueByKey("RemoveDiaryTextKey");
                    _datePicker.SetDate = _diaryModel.DateTime.Date;
                    _datePicker.SetTime = _diaryModel.DateTime.TimeOfDay;
                    _editor.Text = _diaryModel.EntryNote;

                    switch (_diaryModel.EntryMood)
                    {
                        case DiaryMoods.Happy:
                            // The icon is found by its SVG path in StyleId, which holds because
                            // InitializeFields rebuilt the grid moments earlier and no icon is
                            // marked selected yet.
                            CYVIVANSvgImageView happy = _moodLayout.Children.Where(x => x.StyleId == "TalmeDor.UK.Images.Happy.svg").FirstOrDefault() as CYVIVANSvgImageView;
                            happy.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                            // Setting StyleId to the Default name marks this icon as selected, so
                            // a later tap on it reaches the default branch of ChangeMoodIconColor
                            // and clears the mood.
                            happy.StyleId = DiaryMoods.Default.ToString();
                            break;
                        case DiaryMoods.JustOK:
                            CYVIVANSvgImageView ok = _moodLayout.Children.Where(x => x.StyleId == "TalmeDor.UK.Images.JustOK.svg").FirstOrDefault() as CYVIVANSvgImageView;
                            ok.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                            ok.StyleId = DiaryMoods.Default.ToString();
                            break;
                        case DiaryMoods.Unhappy:
                            CYVIVANSvgImageView notOK = _moodLayout.Children.Where(x => x.StyleId == "TalmeDor.UK.Images.NotOK.svg").FirstOrDefault() as CYVIVANSvgImageView;
                            notOK.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                            notOK.StyleId = DiaryMoods.Default.ToString();
                            break;
                        default:
                            // A stored mood other than the three shown is treated as no mood.
                            _diaryModel.EntryMood = DiaryMoods.Default;
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(_diaryModel.DiaryAttachmentName))
                    {
                        _fileUploadCount.Text = _diaryModel.DiaryAttachmentName;
                    }

                    TapGestureRecognizer removeDiary = new TapGestureRecognizer();
                    removeDiary.Tapped += OnRemoveDiaryClicked;
                    // Clearing first keeps repeated appearances from stacking tap handlers, which
                    // would otherwise run the delete confirmation more than once per tap.
                    _removeDiary.GestureRecognizers.Clear();
                    _removeDiary.GestureRecognizers.Add(removeDiary);
                }
                else
                {
                    // On a failed fetch the page shows an error and pops itself, returning early
                    // instead of running the rest of this method.
                    await DisplayAlertMessageAsync("ErrorWhileRetrivingContentKey", true);
                    await MasterPage.Instance.PopPageAsync();
                    return;
                }
                SetPageTitle();
            }
            else
            {
                await MasterPage.Instance.SetPageTitle(GetResourceValueByKey("AddNewDiaryHeaderTextKey"));
                _editor.Text = string.Empty;
            }

            // On Android the window pans instead of resizing when the keyboard opens, keeping the
            // focused control in view.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
            App.IsWorkingOnbackgroundMode = false;
            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Handlers are removed only when the page leaves outside background mode. In
            // background mode they stay attached, because the next OnAppearing returns early and
            // won't add them again. Without this pairing, each full appearance would add another
            // subscription, and one tap on the action button would save more than once.
            if (!App.IsWorkingOnbackgroundMode)
            {
                MasterPage.Instance.OnActionButtonClicked -= OnSaveDiaryClicked;
                _attachmentButton.Clicked -= OnAttachmentButtonClicked;
            }
        }

        /// <summary>
        /// Layout ignores the given origin and width and uses screen geometry stored in
        /// Preferences, each value falling back to 0 when absent. Tablets also take the stored
        /// height. Phones use the given height less the stored top safe-area inset, e.g. 800 − 44 =
        /// 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), Preferences.Get("ScreenHeight", 0d));
            else
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d), Preferences.Get("ScreenAnchorY", 0d), Preferences.Get("ScreenWidth", 0d), height - Preferences.Get("SafeAreaTopInsetProp", 0d));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Stores a picked attachment in the model and shows its file name. The compressed copy is
        /// named with a Compressed_ prefix, so photo.jpg gives Compressed_photo.jpg. The Upload
        /// operation and IsSynced false change only the in-memory model; nothing is saved until the
        /// save handler runs.
        /// </summary>
        public void SetAttachedFileDetails(AttachmentModel pickedFile)
        {
            _diaryModel.DiaryAttachment = pickedFile.OriginalFile;
            _diaryModel.DiaryCompressedAttachment = pickedFile.CompressedFile;
            _diaryModel.DiaryAttachmentName = pickedFile.FileName;
            _diaryModel.DiaryCompressedAttachmentName = "Compressed_" + pickedFile.FileName;
            _fileUploadCount.Text = _diaryModel.DiaryAttachmentName;
            _diaryModel.PatientDiaryPhotoOperation = "Upload";
            _diaryModel.IsSynced = false;
        }

        /// <summary>
        /// Clears both file copies and both names, sets the Delete photo operation and empties the
        /// shown name. Like SetAttachedFileDetails, it changes only the in-memory model until the
        /// entry is saved.
        /// </summary>
        public void ResetAttachmentDetails()
        {
            _diaryModel.DiaryAttachment = null;
            _diaryModel.DiaryCompressedAttachment = null;
            _diaryModel.DiaryAttachmentName = string.Empty;
            _diaryModel.DiaryCompressedAttachmentName = string.Empty;
            _diaryModel.IsSynced = false;  
            _diaryModel.PatientDiaryPhotoOperation = "Delete";
            _fileUploadCount.Text = string.Empty;
            _diaryModel.IsSynced = false;
        }
        /// <summary>
        /// Puts the form back after OnAttachmentButtonClicked replaced Content with a
        /// SelectImageView, and restores the title: the entry's formatted date for an existing
        /// entry, or the add-new header otherwise.
        /// </summary>
        public async void SetMainView()
        {
            Content = _bodyScroll;
            if (_diaryModel.EntryID > 0)
            {
                SetPageTitle();
            }
            else
            {

                await MasterPage.Instance.SetPageTitle(GetResourceValueByKey("AddNewDiaryHeaderTextKey"));
            }
        }
        #endregion
        #region Encapsulated Event Methods

        async void OnSaveDiaryClicked(object sender, System.EventArgs e)
        {
            if (IsFormValid())
            {
                // An entry needs at least a note or a mood: blank text with Happy passes, while
                // blank text with no mood is refused.
                if(string.IsNullOrWhiteSpace(_editor.Text) && _diaryModel.EntryMood == DiaryMoods.Default)
                {
                    await DisplayMessageAsync("DiaryEditorBlankErrorTextKey", true);
                    return;
                }
                // The picker's date string is parsed with the user's culture and the time of day
                // is added to it, so a date of 3 March and a time of 14:30 give 3 March 14:30.
                DateTime dateTime = Convert.ToDateTime(_datePicker.GetDate(), _userCulture) + _datePicker.GetTime();
                _diaryModel.DateTime = dateTime;
                _diaryModel.EntryNote = _editor.Text.Trim();
                _diaryModel.IsSynced = false;
                App.ShowBusyIndicator = true;
                // SaveDiaryAsync reports its outcome through _diaryModel.ErrorCode, not a return
                // value.
                await new DiaryService().SaveDiaryAsync(_diaryModel);
                if (_diaryModel.ErrorCode == ErrorCodes.NoError)
                {
                    // The sync is started without being awaited, so the page pops while it runs.
                    SyncDataAsync(DataSyncFor.Diary, Pages.DiaryPage, ServiceSyncGroups.SyncToServerGroup, false);
                    await MasterPage.Instance.PopPageAsync();
                }
                else
                {

                    await DisplayMessageAsync("ErrorWhileSavingDataKey", true);
                }
            }
            // Reached on every path except the blank-entry return, which had not yet turned the
            // indicator on.
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the entry by EntryID. The result object is passed in
        /// for the service to fill with an error code, which decides between syncing and popping
        /// the page or showing an error.
        /// </summary>
        async void OnRemoveDiaryClicked(object sender, System.EventArgs e)
        {
            if (await ConfirmationMessageAsync("DeleteConfirmationTextKey"))
            {
                BaseDTO result = new BaseDTO();
                _diaryModel.PatientDiaryPhotoOperation = "Delete";
                App.ShowBusyIndicator = true;
                await new DiaryService().RemoveDiaryAsync(_diaryModel.EntryID, result);
                App.ShowBusyIndicator = false;
                if (result.ErrorCode == ErrorCodes.NoError)
                {
                    SyncDataAsync(DataSyncFor.Diary, Pages.DiaryPage, ServiceSyncGroups.SyncToServerGroup, false);
                    await MasterPage.Instance.PopPageAsync();
                }
                else
                {
                    await DisplayMessageAsync("ErrorWhileDeletingRecordKey", true);
                }
            }
        }

        /// <summary>
        /// The tapped icon's current StyleId tells both which icon it is and whether it is already
        /// selected; ChangeMoodIconColor reads both from it.
        /// </summary>
        void OnMoodIconTapAsync(object sender, EventArgs e)
        {
            CYVIVANSvgImageView selectedImage = sender as CYVIVANSvgImageView;
            ChangeMoodIconColor(selectedImage.StyleId);
        }

        #endregion

        #region Helper Methods

        //UI ELELMENTS 
        void LoadUI()
        {
            // Builds every control except the mood icons, which depend on settings and are added
            // in InitializeFields.
            _datePicker = new CYVIVANAdvanceDateTimeControl()
            {
                ResourcesKey = "DateTimeTextKey",
                DateIsUnderLine = false,
                TimeIsUnderLine = false,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HasHeader = false,
                ControlType = DateTimeType.DateTime
            };

            _editor = new CYVIVANAdvanceEditor 
            { 
                HasHeader = true,
                HasBorder = false,
                ResourcesKey = "EditorPlaceholderTextKey",
                Margin = new Thickness(10)
            };

            _dateTimeLabel = CreateLabel();
            _dateTimeLabel.LineBreakMode = LineBreakMode.NoWrap;

            _moodLabel = CreateLabel();
            _uploadFileLabel = CreateLabel();
            _fileUploadCount = new CYVIVANLabel { Style = (Style)Application.Current.Resources["primaryLabelFieldStyle "], Margin = new Thickness(10,0,0,0) };
            _fileUploadIcon = new CYVIVANSvgImageView("TalmeDor.UK.Images.MoreNav.svg", SVGImageSize.Size_20, SVGImageSize.Size_20, SvgImageColor.Primary)
            {
                Margin = new Thickness(5, 0, 10, 0),
                HorizontalOptions = LayoutOptions.End
            };

            // The file name and the icon sit together at the right end of the upload row.
            StackLayout panel = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.End, Orientation = StackOrientation.Horizontal, Children = { _fileUploadCount, _fileUploadIcon } };

            #region Body

            // Rows alternate between content and separators. Row 8 is star-sized, so it takes the
            // spare height and pushes the remove link and the bottom spacer to the end of the
            // page.
            _bodyGrid = new Grid
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(20, GridUnitType.Absolute)},         //Seperator
                    new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute)},        //Date & Time
                    new RowDefinition{ Height = new GridLength(5, GridUnitType.Absolute)},          //Seperator
                    new RowDefinition { Height = GridLength.Auto},                                  //Editor
                    new RowDefinition{ Height = new GridLength(5, GridUnitType.Absolute)},          //Seperator
                    new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute)},        //Mood
                    new RowDefinition{ Height = new GridLength(5, GridUnitType.Absolute)},          //Seperator
                    new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute)},        //File Upload
                    new RowDefinition { Height = GridLength.Star},                                  //Seperator
                    new RowDefinition { Height = GridLength.Auto},                                  //Remove Diary   
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };

            // Height of the thin separators, read from an application resource and converted to
            // int.
            int sepHeightVSmall = Convert.ToInt32(Application.Current.Resources["ListView2RowHeightStyle"]);
            CreateSeperatorLayout(0, 0, 15);

            _bodyGrid.Children.Add(_dateTimeLabel, 0, 1);

            _bodyGrid.Children.Add(_datePicker, 1, 1);

            CreateSeperatorLayout(0, 2, sepHeightVSmall);

            _bodyGrid.Children.Add(_editor, 0, 3);
            Grid.SetColumnSpan(_editor, 2);

            CreateSeperatorLayout(0, 4, sepHeightVSmall);

            _bodyGrid.Children.Add(_moodLabel, 0, 5);

            CreateSeperatorLayout(0, 6, sepHeightVSmall);

            _bodyGrid.Children.Add(_uploadFileLabel, 0, 7);
            _bodyGrid.Children.Add(panel, 1, 7);
            // A transparent button, added after the row's label and panel, covers the whole upload
            // row, so a tap anywhere on the row opens the attachment flow.
            _attachmentButton = new CYVIVANButton { BackgroundColor = Color.Transparent };
            _bodyGrid.Children.Add(_attachmentButton, 0, 7);
            Grid.SetColumnSpan(_attachmentButton, 2);
            // A height of -1 is the Xamarin.Forms default for HeightRequest, so these fillers set
            // no height of their own and take the row's size.
            CreateSeperatorLayout(0, 8, -1);
            // New entries get an empty filler in row 9 instead of the remove link. OnAppearing
            // touches _removeDiary only for existing entries, matching this branch.
            if(_diaryModel.EntryID > 0)
            {
                _removeDiary = new CYVIVANLabel { Style = (Style)Application.Current.Resources["LightBackgroundErrorSmallLeftLabelStyle"], Margin = new Thickness(10, 0, 0, 0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, HeightRequest = 40 };
                _bodyGrid.Children.Add(_removeDiary, 0, 9);
                Grid.SetColumnSpan(_removeDiary, 2);
            }
            else
            {
                CreateSeperatorLayout(0, 9, -1);
            }
            CreateSeperatorLayout(0, 10,10);
            _bodyScroll = new ScrollView { Content = _bodyGrid };
            Content = _bodyScroll;
            #endregion

        }

        async void OnAttachmentButtonClicked(object sender, System.EventArgs e)
        {
            // The picker's current value is copied into the model before the form is replaced by
            // the image view.
            _diaryModel.DateTime = Convert.ToDateTime(_datePicker.GetDate(), _userCulture) + _datePicker.GetTime();
            // The attachment is downloaded only when it exists on the server but not in memory: it
            // has a name, a server ID and a synced state, but no local bytes.
            if (!string.IsNullOrEmpty(_diaryModel.DiaryAttachmentName) && _diaryModel.ServerID > 0 && _diaryModel.IsSynced && _diaryModel.DiaryAttachment == null)
            {
                if (CheckInternetConnection())
                {
                    App.ShowBusyIndicator = true;
                    // A new CancellationToken() can never be cancelled, so the download runs until
                    // it completes or fails.
                    await new DiaryService().GetDiaryAttachmentAsync(_diaryModel, App.HttpClientInstance, new CancellationToken());
                    App.ShowBusyIndicator = false;
                    if (_diaryModel.ErrorCode != ErrorCodes.NoError)
                    {
                        await DisplayMessageAsync("ErrorWhileDownloadingAttachment", true);
                        return;
                    }
                }
                else
                {
                    await DisplayMessageAsync("NoInternetConectivityKey", true);
                    return;
                }
            }
            // The page passes itself to SelectImageView. SetMainView is the method that puts the
            // form back.
            Content = new SelectImageView(this);
        }

        /// <summary>
        /// Sets the title to the entry's date in the user's date format and culture, and does
        /// nothing in background mode. Because it is async void, callers can't await it, and the
        /// title may change after they continue.
        /// </summary>
        async void SetPageTitle()
        {
            if (!App.IsWorkingOnbackgroundMode)
            {
                await MasterPage.Instance.SetPageTitle(GenericMethods.ApplyFormatInDateTimeString(_diaryModel.DateTime, _dateFormat, _userCulture));
            }
        }
        /// <summary>
        /// Fills the labels from the loaded resources and wires the handlers. It runs on every full
        /// appearance, so it subscribes the attachment and save handlers again each time and relies
        /// on OnDisappearing to remove them.
        /// </summary>
        void InitializeFields()
        {
            // The mood grid is built here rather than in LoadUI because its icon list comes from
            // settings, which are only loaded in OnAppearing. It shares row 5 with the mood label
            // and is right-aligned. The grid from an earlier full appearance is removed first.
            if (_moodLayout != null)
                _bodyGrid.Children.Remove(_moodLayout);
            Grid moodLayout = RenderMoodLayout();
            _bodyGrid.Children.Add(moodLayout, 0, 5);
            Grid.SetColumnSpan(moodLayout, 2);
            _dateTimeLabel.Text = GetResourceValueByKey("DateTimeTextKey");
            _moodLabel.Text = GetResourceValueByKey("MoodTextKey");
            _datePicker.ControlResources = _resourceData;
            _editor.ControlResources = _resourceData;
            _uploadFileLabel.Text = GetResourceValueByKey("PhotoFileTextKey");
            if (!string.IsNullOrWhiteSpace(_diaryModel.DiaryAttachmentName))
                _fileUploadCount.Text = _diaryModel.DiaryAttachmentName;
            _datePicker.SetTime = DateTime.Now.TimeOfDay;
            _attachmentButton.Clicked += OnAttachmentButtonClicked;
            MasterPage.Instance.OnActionButtonClicked += OnSaveDiaryClicked;
        }

        /// <summary>
        /// Builds a fresh mood grid and also stores it in _moodLayout, which InitializeFields
        /// removes before the next rebuild.
        /// </summary>
        Grid RenderMoodLayout()
        {
            // The icon names are separated by '|', and each one takes the next grid column. Any
            // name other than Happy or JustOK shows the NotOK image.
            string[] moodIcons = GetSettingsValueByKey("MoodIconsKey").Split('|');
            // Its width is the stored screen width divided by 2.2, e.g. 360 gives about 164, or 0
            // when no width is stored.
            _moodLayout = new Grid
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = Preferences.Get("ScreenWidth", 0d) / 2.2
            };

            for (int i = 0; i < moodIcons.Length; i++)
            {
                // Icon i goes into column i of row 0; with three names the columns are 0, 1 and 2.
                _moodLayout.Children.Add(CreateMoodIconView(moodIcons[i]), i, 0);
            }

            return _moodLayout;
        }

        /// <summary>
        /// Adds a separator box at the given cell, spanning both columns. Column and row are bytes,
        /// so cells run from 0 to 255.
        /// </summary>
        void CreateSeperatorLayout(byte column, byte row, int seperatorHeight)
        {
            BoxView emptyRow = GetEmptyBoxView(seperatorHeight);
            _bodyGrid.Children.Add(emptyRow, column, row);
            Grid.SetColumnSpan(emptyRow, 2);
        }

        /// <summary>
        /// Selects or clears a mood from the tapped icon's StyleId. A path value highlights that
        /// icon, marks it selected with the Default name and sets the matching mood. The Default
        /// name means the icon was already selected, so it falls to the default branch: a second
        /// tap on the same icon leaves every icon plain and the mood Default.
        /// </summary>
        void ChangeMoodIconColor(string svgPath)
        {
            // This lookup must run before ResetMoodIcons, because once the StyleIds are restored
            // to paths the Default name no longer matches any icon.
            CYVIVANSvgImageView targetImage = _moodLayout.Children.Where(x => x.StyleId == svgPath).FirstOrDefault() as CYVIVANSvgImageView;

            ResetMoodIcons();

            if (svgPath != null)
            {
                switch (svgPath)
                {
                    case "TalmeDor.UK.Images.Happy.svg":
                        targetImage.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                        targetImage.StyleId = DiaryMoods.Default.ToString();
                        _diaryModel.EntryMood = DiaryMoods.Happy;
                        break;
                    case "TalmeDor.UK.Images.NotOK.svg":
                        targetImage.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                        targetImage.StyleId = DiaryMoods.Default.ToString();
                        _diaryModel.EntryMood = DiaryMoods.Unhappy;
                        break;
                    case "TalmeDor.UK.Images.JustOK.svg":
                        targetImage.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryHighlightColor"].ToString());
                        targetImage.StyleId = DiaryMoods.Default.ToString();
                        _diaryModel.EntryMood = DiaryMoods.JustOK;
                        break;
                    default:
                        _diaryModel.EntryMood = DiaryMoods.Default;
                        break;
                }
            }
            else
            {
                _diaryModel.EntryMood = DiaryMoods.Default;
            }
        }

        /// <summary>
        /// Restores StyleId to the icon's SVG path, undoing the selected marker so the icon can be
        /// found by its path again. Any other path leaves StyleId as it is.
        /// </summary>
        void ResetStyleId(CYVIVANSvgImageView selectedImage)
        {
            if (selectedImage.SvgPath == "TalmeDor.UK.Images.Happy.svg")
            {
                selectedImage.StyleId = "TalmeDor.UK.Images.Happy.svg";
            }
            else if (selectedImage.SvgPath == "TalmeDor.UK.Images.JustOK.svg")
            {
                selectedImage.StyleId = "TalmeDor.UK.Images.JustOK.svg";
            }
            else if (selectedImage.SvgPath == "TalmeDor.UK.Images.NotOK.svg")
            {
                selectedImage.StyleId = "TalmeDor.UK.Images.NotOK.svg";
            }
        }
        /// <summary>
        /// Gives every mood icon the unselected tint and StyleId. Each child is cast to
        /// CYVIVANSvgImageView, so the grid must hold only those.
        /// </summary>
        void ResetMoodIcons()
        {
            foreach (View view in _moodLayout.Children)
            {
                CYVIVANSvgImageView moodIcon = view as CYVIVANSvgImageView;
                moodIcon.TintColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString());
                ResetStyleId(moodIcon);
            }
        }

        /// <summary>
        /// Separator boxes use the primary background colour against the grid's secondary one, so
        /// they show as bands between rows.
        /// </summary>
        BoxView GetEmptyBoxView(int height)
        {
            return new BoxView
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                HeightRequest = height
            };
        }

        CYVIVANLabel CreateLabel()
        {
            return new CYVIVANLabel { Style = (Style)Application.Current.Resources["fieldHeaderStyle"], Margin = new Thickness(10,0,0,0) };
        }

        /// <summary>
        /// Maps a mood name to its image by comparing it with the enum's names, e.g. "JustOK" gives
        /// JustOK.svg. StyleId starts as the path, which marks the icon as unselected and lets
        /// lookups find it.
        /// </summary>
        CYVIVANSvgImageView CreateMoodIconView(string moodName)
        {
            string svgPath;
            if (moodName == DiaryMoods.Happy.ToString())
            {
                svgPath = "TalmeDor.UK.Images.Happy.svg";
            }
            else if (moodName == DiaryMoods.JustOK.ToString())
            {
                svgPath = "TalmeDor.UK.Images.JustOK.svg";
            }
            else
            {
                svgPath = "TalmeDor.UK.Images.NotOK.svg";
            }
            CYVIVANSvgImageView imageView = new CYVIVANSvgImageView(svgPath, SVGImageSize.Size_30, SVGImageSize.Size_30, Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()))
            {
                Margin = new Thickness(10, 0),
                StyleId = svgPath
            };

            // Each icon gets its own tap recognizer, and every one is routed to
            // OnMoodIconTapAsync.
            TapGestureRecognizer onTap = new TapGestureRecognizer();
            onTap.Tapped += OnMoodIconTapAsync;
            imageView.GestureRecognizers.Add(onTap);
            return imageView;
        }

        #endregion
    }
}
