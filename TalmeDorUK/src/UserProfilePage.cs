/*
 * Displays a user profile fetched from UserService, with a photo header, name, gender,
 * date-of-birth and contact fields, and saves edits back through the same service. The constructor
 * builds every control and the photo-choice overlay. OnAppearing loads resource groups, setting
 * groups and the profile in parallel, fills the controls, and only then subscribes the change
 * handlers; OnDisappearing unsubscribes them. A field change updates the header text and reveals
 * the master page's right header action, whose click runs SaveButtonClicked. Tapping the photo
 * opens an overlay for removing or uploading a photo, and the tap handlers detach and reattach one
 * another so that only one path is live at a time. Every handler reads and changes the loaded
 * UserModel held in _currentProfile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static TalmeDor.UK.Utilities.Enums;
using static TalmeDor.UK.Utilities.GenericMethods;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace TalmeDor.UK
{
    /// <summary>
    /// Uses the base page's _resourceData, resource and setting lookups, IsFormValid, SyncDataAsync
    /// and cancellation token source.
    /// </summary>
    public class UserProfilePage : BaseContentPage
    {
        #region Private Variables
        /// <summary>
        /// Holds null until OnAppearing assigns the service result, so the handlers that use it are
        /// subscribed only after that assignment.
        /// </summary>
        private UserModel _currentProfile;
        /// <summary>
        /// Read once from preferences and defaulting to 0 when the key is absent; it sizes the
        /// header column and the two outer overlay columns.
        /// </summary>
        private readonly double _screenWidth;
        private readonly CYVIVANImageView _userProfilePhoto;
        private readonly CYVIVANAdvanceNumericEntry _contactControl;
        private readonly CYVIVANAdvanceEntry _firstNameControl = null;
        private readonly CYVIVANAdvanceEntry _middleNameControl = null;
        private readonly CYVIVANAdvanceEntry _lastNameControl = null;
        private readonly AdvanceCYVIVANBindablePicker _genderPicker = null;
        private readonly CYVIVANAdvanceDateTimeControl _dobControl;
        private readonly CYVIVANLabel _ageGenderLabel;
        private readonly Grid _headerGrid;
        /// <summary>
        /// Created by AssignPhoto and placed in header row 1; OnValueChange writes the rebuilt full
        /// name into it.
        /// </summary>
        private CYVIVANLabel _headerGridLabel;
        /// <summary>
        /// Holds the remove/upload choices inside the overlay, and its children are rebuilt on
        /// every photo tap.
        /// </summary>
        private Grid _headerTabsGrid;
        private TapGestureRecognizer _uploadPhotoIconTapped;
        private TapGestureRecognizer _removePhotoIconTapped;
        /// <summary>
        /// Dismiss tap on the overlay background, with its handler attached only while the overlay
        /// is open.
        /// </summary>
        private TapGestureRecognizer _headerGridTap;
        private Xamarin.Forms.ContentView _overlayProfileImageSelectionView;
        private Xamarin.Forms.ContentView _removeProfileImageIcon;
        private Xamarin.Forms.ContentView _uploadProfileImageIcon;
        private readonly TapGestureRecognizer _profilePhotoTapped;
        private readonly CYVIVANLabel _removeImageLabel;
        private readonly CYVIVANLabel _uploadImageLabel;
        private readonly double _defaultSpacing;
        private BoxView _profileGridSeperator;
        private readonly CYVIVANLabel _headerLabel;
        /// <summary>
        /// True when the avatar shows real photo bytes; this decides whether the overlay offers
        /// remove as well as upload.
        /// </summary>
        private bool _isImagePresent;
        #endregion

        #region Constructor
        public UserProfilePage()
            : base(true)
        {
            _screenWidth = Preferences.Get("ScreenWidth", 0d);
            _defaultSpacing = Convert.ToDouble(Xamarin.Forms.Application.Current.Resources["MAIN_LAYOUT_PADDING"]);
            // Row 0 holds the photo, row 1 the name label added later by AssignPhoto, and row 2
            // the age/gender line; the single column is fixed to the stored screen width.
            _headerGrid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultGridStyle"],
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Padding = new Thickness(0),
                RowDefinitions = {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star}
                },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(_screenWidth, GridUnitType.Absolute) }
                }
            };

            _userProfilePhoto = new CYVIVANImageView(Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                                 Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                                 Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                                                 SVGImageSize.Large)
            {
                Padding = new Thickness(0, _defaultSpacing * 2.0, 0, 0)
            };

            _ageGenderLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                Margin = new Thickness(0, 0, 0, _defaultSpacing * 2.0)
            };

            // The recognizer is attached to the photo now, but its Tapped handler is only hooked
            // up in OnAppearing once the profile exists.
            _profilePhotoTapped = new TapGestureRecognizer();
            _userProfilePhoto.GestureRecognizers.Add(_profilePhotoTapped);

            _overlayProfileImageSelectionView = new Xamarin.Forms.ContentView
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["overlayContentViewStyle"],
                IsVisible = false
            };

            // The photo and the overlay share cell (0,0); the row span set below lets the overlay
            // cover all three header rows once it is raised.
            _headerGrid.Children.Add(_userProfilePhoto, 0, 0);
            _headerGrid.Children.Add(_overlayProfileImageSelectionView, 0, 0);
            _headerGrid.Children.Add(_ageGenderLabel, 0, 2);

            Grid.SetRowSpan(_overlayProfileImageSelectionView, 3);

            // CreateControl creates these name entries disabled and with a header.
            _firstNameControl = CreateControl("ProfilePageFirstNameTextKey");
            _middleNameControl = CreateControl("ProfilePageMiddleNameTextKey");
            _lastNameControl = CreateControl("ProfilePageLastNameTextKey");
            _contactControl = new CYVIVANAdvanceNumericEntry
            {
                HasHeader = true,
                IsVisible = false,
                ResourcesKey = "ProfilePageContactTextKey",
                IsMaskedFormate = true
            };
            _genderPicker = new AdvanceCYVIVANBindablePicker
            {
                ResourcesKey = "ProfilePageGenderTextKey"
            };
            _dobControl = new CYVIVANAdvanceDateTimeControl
            {
                HasHeader = true,
                ControlType = DateTimeType.Date,
                DateIsUnderLine = true,
                ResourcesKey = "ProfilePageDobTextKey"
            };

            // Negative spacing pulls the stacked fields closer together; a padding resource of 16
            // gives a spacing of -4.
            var profileDetailsLayout = new StackLayout
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultLayoutStyle"],
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Spacing = -_defaultSpacing * 0.25,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(_defaultSpacing),
                Children = { _firstNameControl, _middleNameControl, _lastNameControl, _genderPicker, _dobControl, _contactControl }
            };

            _removeImageLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["DarkBackgroundSmallLabelStyle"],
            };

            _uploadImageLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["DarkBackgroundSmallLabelStyle"]
            };

            _headerLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["listViewHeaderLabelStyle"],
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(_defaultSpacing, 0)
            };

            // This call must follow the creation of _removeImageLabel, _uploadImageLabel and the
            // overlay view, because it attaches recognizers to them and sets the overlay content.
            CreateOverlayLayout();

            this.Content = new ScrollView
            {
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)}
                    },
                    Children = {
                        { _headerGrid, 0, 0 },
                        { _headerLabel, 0, 1 },
                        { profileDetailsLayout, 0, 2 }
                    }
                }
            };
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns early while App.IsWorkingOnbackgroundMode is set, which InitializeMediaCapture
        /// does while the camera or gallery is open. This keeps a return from the picker from
        /// reloading the profile and subscribing the handlers a second time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (App.IsWorkingOnbackgroundMode)
            {
                return;
            }
            App.ShowBusyIndicator = true;
            //Service call
            var userService = new UserService();
            // The profile task starts without being awaited so that it runs alongside the two
            // group loads; reading Result below does not block because WhenAll has already
            // finished it.
            var userDetails = userService.GetUserProfileAsync(0);
            await Task.WhenAll(
                         GetResourceGroupsAsync(new string[] { "ProfileGroup", "GenderGroup", "CommonGroup" }),
                         GetSettingGroupsAsync(new string[] { "CommonGroup", "PhoneNumberMaskingGroup" }),
                         userDetails);
            _currentProfile = userDetails.Result;
            if (_currentProfile.ErrorCode == ErrorCodes.NoError)
            {
                // The save action stays hidden until ShowSaveButton is called after an edit or a
                // photo change.
                MasterPage.Instance.ShowRightHeader = false;
                _headerLabel.Text = GetResourceValueByKey("HeaderLabelTextKey").ToUpper();
                _removeImageLabel.Text = GetResourceValueByKey("RemoveProfilePhotoTextKey");
                _uploadImageLabel.Text = GetResourceValueByKey("UploadNewProfilePhotoTextKey");

                _dobControl.ControlResources = _resourceData;
                _firstNameControl.ControlResources = _resourceData;
                _middleNameControl.ControlResources = _resourceData;
                _lastNameControl.ControlResources = _resourceData;
                _contactControl.ControlResources = _resourceData;
                _genderPicker.ControlResources = _resourceData;
                // Gender options are built from the GenderGroup resources, and the current gender
                // is passed in.
                _genderPicker.ItemSource = Options(_resourceData.Resources.Where(x => x.ResourceGroup == "GenderGroup").ToList(), -1, _currentProfile.Gender);
                _dobControl.DateFormat = GetDateFormat("DOBDateFormatKey");

                AssignPhoto();
                AssignAge();

                _firstNameControl.Text = _currentProfile.UserFirstName;
                _middleNameControl.Text = _currentProfile.UserMiddleName;
                _lastNameControl.Text = _currentProfile.UserLastName;
                _contactControl.Text = _currentProfile.UserMobileNumber;
                // A default DOB is treated as unset. A stored value is shown as a local date, the
                // reverse of the ToUniversalTime conversion done on save.
                if (_currentProfile.DOB != default)
                {
                    _dobControl.SetDate = _currentProfile.DOB.ToLocalTime().Date;
                }
              
                // Subscribing after the fields are filled keeps the initial Text assignments above
                // from firing OnValueChange and showing the save action.
                _firstNameControl.OnCYVIVANTextChanged += OnValueChange;
                _middleNameControl.OnCYVIVANTextChanged += OnValueChange;
                _lastNameControl.OnCYVIVANTextChanged += OnValueChange;
                _dobControl.OnDateSelectedValueChanged += OnValueChange;
                _genderPicker.OnPickSelectedIndexChanged += OnValueChange;
                _contactControl.OnTextChanged += OnValueChange;

                //Changes reflect only on android
                AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), AndroidSpecific.WindowSoftInputModeAdjust.Resize);
                _profilePhotoTapped.Tapped += ProfilePhotoTapped_Tapped;
                MasterPage.Instance.OnActionButtonClicked += SaveButtonClicked;
                App.ShowBusyIndicator = false;
            }
            else
            {
                // On a service error the description is shown and the page is popped, and no
                // handlers are subscribed.
                await DisplayAlertMessageAsync(_currentProfile.ErrorDescription, true);
                await PopPageAsync();
            }
        }

        protected override void OnDisappearing()
        {
            // Skipped in background mode so the handlers stay attached while the native picker
            // covers the page.
            if (App.IsWorkingOnbackgroundMode)
            {
                return;
            }
            _profilePhotoTapped.Tapped -= ProfilePhotoTapped_Tapped;
            _removePhotoIconTapped.Tapped -= RemovePhotoIconTapped_Tapped;
            _uploadPhotoIconTapped.Tapped -= UploadPhotoIconTapped_Tapped;
            MasterPage.Instance.OnActionButtonClicked -= SaveButtonClicked;
            _firstNameControl.OnCYVIVANTextChanged -= OnValueChange;
            _middleNameControl.OnCYVIVANTextChanged -= OnValueChange;
            _lastNameControl.OnCYVIVANTextChanged -= OnValueChange;
            _dobControl.OnDateSelectedValueChanged -= OnValueChange;
            _genderPicker.OnPickSelectedIndexChanged -= OnValueChange;
            _contactControl.OnTextChanged -= OnValueChange;
            base.OnDisappearing();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Routes on the sender's type: entry edits rebuild the header name, a date change
        /// recomputes the age, and a picker change copies the selected gender key. Every branch
        /// then reveals the save action.
        /// </summary>
        private void OnValueChange(object sender, EventArgs e)
        {
            if (sender is CYVIVANEntry)
            {
                // The name is rebuilt from the trimmed control texts; first "Ann", an empty middle
                // and last "Lee" give "Ann Lee".
                _currentProfile.UserFullName = GetFullName(_firstNameControl.Text?.Trim(), _middleNameControl.Text?.Trim(), _lastNameControl.Text?.Trim());
                _headerGridLabel.Text = _currentProfile.UserFullName;
            }
            else if (sender is CYVIVANDatePicker)
            {
                // Whole days are divided by 365 with integer division, so 10,000 days gives "27".
                // Leap days are not counted.
                _currentProfile.UserAge = (DateTime.Now.Subtract(_dobControl.GetDate()).Days / 365).ToString();
                AssignAge();
            }
            else if (sender is CYVIVANBindablePicker)
            {
                _currentProfile.Gender = _genderPicker.Selectedkey;
                AssignAge();
            }
            ShowSaveButton();
        }

        /// <summary>
        /// With a photo present, the overlay shows remove, a separator and upload in columns 0, 1
        /// and 2 with labels beneath them; otherwise only upload appears, in the middle Auto
        /// column.
        /// </summary>
        private void ProfilePhotoTapped_Tapped(object sender, EventArgs e)
        {
            _headerTabsGrid.Children?.Clear();
            if (_isImagePresent)
            {
                _headerTabsGrid.Children.Add(_removeProfileImageIcon, 0, 0);
                _headerTabsGrid.Children.Add(_profileGridSeperator, 1, 0);
                Grid.SetRowSpan(_profileGridSeperator, 2);
                _headerTabsGrid.Children.Add(_uploadProfileImageIcon, 2, 0);
                _headerTabsGrid.Children.Add(_removeImageLabel, 0, 1);
                _headerTabsGrid.Children.Add(_uploadImageLabel, 2, 1);
            }
            else
            {
                _headerTabsGrid.Children.Add(_uploadProfileImageIcon, 1, 0);
                _headerTabsGrid.Children.Add(_uploadImageLabel, 1, 1);
            }
            // The overlay is raised above the photo, its dismiss tap is enabled, and this handler
            // is detached so repeated taps cannot rebuild the overlay while it is open. Whichever
            // choice closes the overlay reattaches the handler.
            _headerGrid.RaiseChild(_overlayProfileImageSelectionView);
            _overlayProfileImageSelectionView.IsVisible = true;
            _headerGridTap.Tapped += HeaderGridTapped_Tapped;
            _profilePhotoTapped.Tapped -= ProfilePhotoTapped_Tapped;
        }

        private void RemovePhotoIconTapped_Tapped(object sender, EventArgs e)
        {
            _currentProfile.UserPhoto = null;
            // The avatar falls back to the user's initials once the photo bytes are cleared.
            _userProfilePhoto.TitleText = _currentProfile.UserNameInitials;
            _userProfilePhoto.Source = null;
            _currentProfile.IsProfilePhotoUpdated = true;
            // Clearing the name together with the Delete operation and the updated flag tells
            // the save path to delete the server photo instead of uploading one.
            _currentProfile.UserPhotoFileName = string.Empty;
            _currentProfile.UserPhotoOperation = UserPhotoOperation.Delete;
            _overlayProfileImageSelectionView.IsVisible = false;
            _profilePhotoTapped.Tapped += ProfilePhotoTapped_Tapped;
            _isImagePresent = false;
            ShowSaveButton();
        }

        private void ShowSaveButton()
        {
            if (!MasterPage.Instance.ShowRightHeader)
            { MasterPage.Instance.ShowRightHeader = true; }
        }

        private void UploadPhotoIconTapped_Tapped(object sender, EventArgs e)
        {
            // Runs on the main thread so the action sheet and the image update touch the UI from
            // the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var _imageArray = await ImageSourceSelectionAsync();
                if (_imageArray != null)
                {
                    _currentProfile.UserPhoto = _imageArray;
                    // The factory creates a new MemoryStream over the same bytes each time the
                    // image source is read.
                    _userProfilePhoto.Source = ImageSource.FromStream(() => new MemoryStream(_currentProfile.UserPhoto));
                    _currentProfile.UserPhotoOperation = UserPhotoOperation.Upload;
                    _currentProfile.IsProfilePhotoUpdated = true;
                    // The upload gets a random ten-character name with a .jpg extension.
                    _currentProfile.UserPhotoFileName = new GenericMethods().RandomString(10) + ".jpg";
                    _isImagePresent = true;
                    ShowSaveButton();
                }
                // The overlay closes and the photo tap is restored whether or not an image was
                // chosen, so cancelling the sheet also returns the page to its normal state.
                _overlayProfileImageSelectionView.IsVisible = false;
                _profilePhotoTapped.Tapped += ProfilePhotoTapped_Tapped;
            });
        }

        private void HeaderGridTapped_Tapped(object sender, EventArgs e)
        {
            _overlayProfileImageSelectionView.IsVisible = false;
            _profilePhotoTapped.Tapped += ProfilePhotoTapped_Tapped;
            _headerGridTap.Tapped -= HeaderGridTapped_Tapped;
        }

        /// <summary>
        /// The avatar is chosen in order: non-empty photo bytes, then the initials text, then the
        /// bundled empty-avatar SVG. _isImagePresent is set to match for the overlay.
        /// </summary>
        private void AssignPhoto()
        {
            if (_currentProfile.UserPhoto != default && _currentProfile.UserPhoto.Length > 0)
            {
                _userProfilePhoto.Source = ImageSource.FromStream(() => new MemoryStream(_currentProfile.UserPhoto));
                _isImagePresent = true;
            }
            else if (!string.IsNullOrWhiteSpace(_currentProfile.UserNameInitials))
            {
                _userProfilePhoto.TitleText = _currentProfile.UserNameInitials;
                _isImagePresent = false;
            }
            else
            {
                _userProfilePhoto.SvgPath = "TalmeDor.UK.Images.Avatar-empty.svg";
                _isImagePresent = false;
            }
            // A new header label is created and added to row 1 each time this runs.
            _headerGridLabel = new CYVIVANLabel
            {
                Text = _currentProfile.UserFullName,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundPrimaryMediumLabelStyle"],
                Margin = new Thickness(0, _defaultSpacing, 0, 0)
            };
            _headerGrid.Children.Add(_headerGridLabel, 0, 1);
        }

        /// <summary>
        /// The age and gender are combined into one line. Age "34" and gender "Male" give "
        /// 34&lt;unit&gt; | Male", with the leading space coming from the age part; gender alone
        /// gives "Male", and neither gives an empty label.
        /// </summary>
        private void AssignAge()
        {
            string userAge = string.Empty;
            if (!string.IsNullOrWhiteSpace(_currentProfile.UserAge))
            {
                userAge = " " + _currentProfile.UserAge + GetResourceValueByKey("AgeUnitTextKey");
            }
            if (!string.IsNullOrWhiteSpace(_currentProfile.Gender))
            {
                userAge = string.IsNullOrWhiteSpace(userAge) ? _currentProfile.Gender : string.Format("{0} {1} {2}", userAge, '|', _currentProfile.Gender);
            }
            _ageGenderLabel.Text = userAge;
        }

        private CYVIVANAdvanceEntry CreateControl(string resourceKey)
        {
            return new CYVIVANAdvanceEntry
            {
                IsEnabled = false,
                HasHeader = true,
                ResourcesKey = resourceKey
            };
        }

        /// <summary>
        /// Each tap recognizer is shared by an icon and its label, so tapping either one runs the
        /// same handler. These handlers are attached once here rather than in OnAppearing.
        /// </summary>
        private void CreateOverlayLayout()
        {
            _profileGridSeperator = new BoxView
            {
                HeightRequest = 2,
                Color = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                WidthRequest = 0.5
            };

            _removeProfileImageIcon = CreateProfileImageIconView("TalmeDor.UK.Images.Icon_TrashCan.svg");
            _uploadProfileImageIcon = CreateProfileImageIconView("TalmeDor.UK.Images.Icon_UploadImage.svg");

            _removePhotoIconTapped = new TapGestureRecognizer();
            _removeProfileImageIcon.GestureRecognizers.Add(_removePhotoIconTapped);
            _removePhotoIconTapped.Tapped += RemovePhotoIconTapped_Tapped;
            _removeImageLabel.GestureRecognizers.Add(_removePhotoIconTapped);

            _uploadPhotoIconTapped = new TapGestureRecognizer();
            _uploadProfileImageIcon.GestureRecognizers.Add(_uploadPhotoIconTapped);
            _uploadPhotoIconTapped.Tapped += UploadPhotoIconTapped_Tapped;
            _uploadImageLabel.GestureRecognizers.Add(_uploadPhotoIconTapped);

            // The two outer columns take 40% of the screen width each and the middle column fits
            // the separator; a width of 400 gives 160, the separator width, and 160.
            _headerTabsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(_screenWidth * 0.4, GridUnitType.Absolute) },
                                      new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                      new ColumnDefinition { Width = new GridLength(_screenWidth * 0.4, GridUnitType.Absolute) }
                }
            };
            _headerGridTap = new TapGestureRecognizer();
            _overlayProfileImageSelectionView.GestureRecognizers.Add(_headerGridTap);
            _overlayProfileImageSelectionView.Content = _headerTabsGrid;
        }

        /// <summary>
        /// Copies the control values into the profile, converts the DOB to UTC and sets IsSynced to
        /// false before saving. On success it starts a sync without awaiting it, then pops the page
        /// unless the cancellation source has been cancelled; on failure it shows the error.
        /// </summary>
        private async void SaveButtonClicked(object sender, EventArgs e)
        {
            if (IsFormValid())
            {
                _currentProfile.UserFirstName = _firstNameControl.Text?.Trim();
                _currentProfile.UserMiddleName = _middleNameControl.Text?.Trim();
                _currentProfile.UserLastName = _lastNameControl.Text?.Trim();
                _currentProfile.UserFullName = GetFullName(_currentProfile.UserFirstName, _currentProfile.UserMiddleName, _currentProfile.UserLastName);
                _currentProfile.UserMobileNumber = _contactControl.Text;
                _currentProfile.Gender = _genderPicker.Selectedkey;
                // Stored as UTC; OnAppearing converts it back with ToLocalTime for display.
                _currentProfile.DOB = _dobControl.GetDate().ToUniversalTime();
                _currentProfile.IsSynced = false;

                var userService = new UserService();
                await userService.SaveUserProfileDataAsync(_currentProfile);
                App.ShowBusyIndicator = false;
                if (_currentProfile.ErrorCode == ErrorCodes.NoError)
                {
                    SyncDataAsync(DataSyncFor.Patient, Enums.Pages.UserProfilePage, ServiceSyncGroups.SyncToServerGroup, false);
                    if (_cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        return;
                    }
                    await MasterPage.Instance.PopPageAsync();
                }
                else
                {
                    await DisplayMessageAsync(_currentProfile.ErrorDescription, true, false);
                }
            }
            else
            {
                App.ShowBusyIndicator = false;
            }
        }

        /// <summary>
        /// Empty parts leave doubled spaces, and the single Replace pass collapses each pair; first
        /// "Ann", no middle and last "Lee" go from "Ann  Lee" to "Ann Lee".
        /// </summary>
        private string GetFullName(string firstName, string middleName, string lastName)
        {
            return $"{firstName?.Trim()} {middleName?.Trim()} {lastName?.Trim()}".Replace("  ", " ");
        }

        /// <summary>
        /// Builds a name from the path's last segment using its first and last dot-separated parts,
        /// so "IMG_1.edit.jpg" becomes "IMG_1.jpg". It copies the file's stream into memory and
        /// passes the bytes to the platform ICompression resizer. A null file yields null.
        /// </summary>
        private Tuple<byte[], byte[]> GetCompressedImageAsync(MediaFile mediaFile)
        {
            if (mediaFile != null)
            {
                var fileName = mediaFile.Path.Split('/').Last().Split('.');
                string imageName = fileName.First() + "." + fileName.Last();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    var helper = DependencyService.Get<ICompression>();
                    mediaFile.GetStream().CopyTo(memoryStream);
                    return helper.ResizeImage(memoryStream.ToArray(), 0.15, imageName, string.Empty, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Shows a sheet with camera and gallery choices. A dismissed sheet or Cancel returns null,
        /// and otherwise the first array of the capture result is returned.
        /// </summary>
        private async Task<byte[]> ImageSourceSelectionAsync()
        {
            byte[] imageArray = null;
            var action = await DisplayActionSheet(null, GetResourceValueByKey("CancelButtonTextKey"), null,
                                                        GetResourceValueByKey("ChooseFileFromCameraTextKey"),
                                                        GetResourceValueByKey("ChoosePhotoFromGalleryTextKey"));
            // The chosen button text is compared with the localized captions, so these resource
            // values must differ from one another.
            if (action != default && action != GetResourceValueByKey("CancelButtonTextKey"))
            {
                Tuple<byte[], byte[]> imageData = await InitializeMediaCapture(action.ToString());
                if (imageData != default && imageData.Item1 != default)
                {
                    imageArray = imageData.Item1;
                }
            }
            return imageArray;
        }

        /// <summary>
        /// Sets the background flag while the native picker UI covers the page and clears it
        /// afterwards, so the lifecycle handlers above skip their work in between.
        /// </summary>
        private async Task<Tuple<byte[], byte[]>> InitializeMediaCapture(string captureMethod)
        {
            Tuple<byte[], byte[]> imageOutput = null;
            App.IsWorkingOnbackgroundMode = true;
            if (captureMethod == GetResourceValueByKey("ChoosePhotoFromGalleryTextKey"))
            {
                // A denied gallery permission returns null without a message, while a denied
                // camera permission below shows an alert.
                if (await CheckPermissionStatusAsync(Permission.Photos))
                {
                    try
                    {
                        App.IsMediaOn = true;
                        imageOutput = GetCompressedImageAsync(await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()));
                    }
                    catch
                    {
                        // Any failure during picking or compression shows the same
                        // permission/storage alert and leaves the output null.
                        await DisplayAlertMessageAsync(GetResourceValueByKey("CameraStoragePermissionTextKey"), true);
                    }
                }
            }
            else if (captureMethod == GetResourceValueByKey("ChooseFileFromCameraTextKey"))
            {
                if (await CheckPermissionStatusAsync(Permission.Camera))
                {
                    try
                    {
                        App.IsMediaOn = true;
                        await CrossMedia.Current.Initialize();
                        var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            RotateImage = GetPlatformSpecificValue<bool>(false, true, false),
                            SaveMetaData = GetPlatformSpecificValue<bool>(false, true, false)
                        });
                        if (file != default)
                        {
                            imageOutput = GetCompressedImageAsync(file);
                        }
                    }
                    catch
                    {
                        await DisplayAlertMessageAsync(GetResourceValueByKey("CameraStoragePermissionTextKey"), true);
                    }
                }
                else
                {
                    await DisplayAlertMessageAsync(GetResourceValueByKey("CameraStoragePermissionTextKey"), true);
                }
            }
            // Both flags are reset on every path, including failed permissions and caught
            // exceptions.
            App.IsWorkingOnbackgroundMode = false;
            App.IsMediaOn = false;
            return imageOutput;
        }

        private Xamarin.Forms.ContentView CreateProfileImageIconView(string iconName)
        {
            // A fixed 90 by 45 box keeps the icons the same size and anchors each SVG to the
            // bottom, next to the label in the row beneath.
            var iconView = new Xamarin.Forms.ContentView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 90,
                HeightRequest = 45
            };
            iconView.Content = new CYVIVANSvgImageView(iconName, SVGImageSize.Medium, SVGImageSize.Medium, SvgImageColor.LightPrimaryPrimary)
            {
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            return iconView;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Ignores the x, y and width passed in and lays out from the stored anchor and screen
        /// width. Tablets use the stored height; phones take the given height minus the stored top
        /// safe-area inset, so 800 with an inset of 44 gives 756.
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
    }
}
