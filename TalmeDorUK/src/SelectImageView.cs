/*
 * Lets the user view, add or remove a single photo attachment for a diary entry, shown inside
 * DiaryPage while the master page headers are hidden. The constructor fills a three-row grid: row
 * 0 holds either a no-results placeholder or a list bound to _uploadedFiles, and rows 1 and 2 hold
 * the upload and done buttons. Upload opens an action sheet, then picks or captures a photo
 * through the media plugin. The result is converted by DiaryService, shown as the only list item
 * and passed back to the page. Removing the item resets the page's attachment, and Done returns to
 * the page's main view.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;

namespace TalmeDor.UK
{
    public class SelectImageView : ContentView
    {
        /// <summary>
        /// The collection that would be used to display uploaded files.
        /// </summary>
        readonly ObservableCollection<AttachmentModel> _uploadedFiles = new ObservableCollection<AttachmentModel>();
        /// <summary>
        /// The food diary page.
        /// </summary>
        readonly DiaryPage _foodDiaryPage;
        /// <summary>
        /// The done button.
        /// </summary>
        readonly CustomControls.CYVIVANButton _doneButton;
        /// <summary>
        /// The upload button.
        /// </summary>
        readonly CustomControls.CYVIVANButton _uploadButton;
        /// <summary>
        /// The attached file view.
        /// </summary>
        readonly CustomControls.CYVIVANListView _attachedFileView;
        /// <summary>
        /// The no records view.
        /// </summary>
        ContentView _noRecordsView;
        /// <summary>
        /// The body layout.
        /// </summary>
        readonly Grid _bodyLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TalmeDor.UK.SelectImageView" /> class.
        /// </summary>
        /// <param name="foodDiaryPage">The food diary page.</param>
        public SelectImageView(DiaryPage foodDiaryPage)
        {
            // The headers stay hidden until OnDoneButton_Clicked turns them back on.
            MasterPage.Instance.ShowLeftHeader = false;
            MasterPage.Instance.ShowRightHeader = false;

            BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString());
            _foodDiaryPage = foodDiaryPage;
            // Setting the title is queued to the main thread and not awaited, so the constructor
            // finishes before the title changes.
            Device.BeginInvokeOnMainThread(async () =>
                await MasterPage.Instance.SetPageTitle(_foodDiaryPage.GetResourceValueByKey("PhotoFileTextKey")));

            _bodyLayout = new Grid { Padding = new Thickness(0, 15) };

            // Row 0 takes the remaining height for the placeholder or the attachment list; rows 1
            // and 2 size to the upload and done buttons.
            _bodyLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            _bodyLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _bodyLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _uploadButton = CreateButtonView("UploadButtonTextKey");
            _uploadButton.Clicked += OnUploadButton_Clicked;

            _doneButton = CreateButtonView("DoneButtonTextKey");
            _doneButton.Clicked += OnDoneButton_Clicked;

            _attachedFileView = new CustomControls.CYVIVANListView
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemsSource = _uploadedFiles,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Every generated cell wires its first context action to removal, so
                    // UploadImageListViewCell must provide at least one.
                    var cell = new UploadImageListViewCell(_foodDiaryPage.GetResourceValueByKey("DeleteAttachmentTextKey"));
                    cell.ContextActions[0].Clicked += RemoveImageView_Clicked;
                    return cell;
                }),
                Footer = new CustomControls.CYVIVANLabel
                {
                    Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLeftLabelStyle"],
                    Margin = new Thickness(10, 0, 0, 0),
                    Text = GenericMethods.GetPlatformSpecificValue(_foodDiaryPage.GetResourceValueByKey("DeleteAttachmentInstructioniOSKey"),
                        _foodDiaryPage.GetResourceValueByKey("DeleteAttachmentInstructionAndroidKey"), string.Empty)
                }
            };

            _attachedFileView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
            _attachedFileView.ItemTapped += OnAttachedFile_ItemTapped;

            _bodyLayout.Children.Add(_uploadButton, 0, 1);
            _bodyLayout.Children.Add(_doneButton, 0, 2);

            // A blank or missing attachment name means there is no saved attachment: the
            // placeholder goes in row 0 and the list is not added to the grid here, so
            // RenderAttachedFileDetailsAsync adds it later.
            if (string.IsNullOrWhiteSpace(_foodDiaryPage._diaryModel.DiaryAttachmentName))
            {
                RenderEmptyState();
                _attachedFileView.IsVisible = false;
                _uploadButton.IsVisible = true;
            }
            else
            {
                // An existing attachment is rebuilt from the diary model; FromStream takes a
                // factory, so a fresh MemoryStream over the compressed bytes is made whenever the
                // image is loaded.
                _uploadedFiles.Add(
                    new AttachmentModel
                    {
                        FileSource =
                            ImageSource.FromStream(
                                () => new System.IO.MemoryStream(_foodDiaryPage._diaryModel.DiaryCompressedAttachment)),
                        FileName = _foodDiaryPage._diaryModel.DiaryAttachmentName,
                        OriginalFile = _foodDiaryPage._diaryModel.DiaryAttachment,
                        CreatedBy = _foodDiaryPage._diaryModel.DateTime.ToString(foodDiaryPage._dateFormat)
                    });
                _bodyLayout.Children.Add(_attachedFileView, 0, 0);
                _uploadButton.IsVisible = false;
            }

            Content = _bodyLayout;
        }

        void OnAttachedFile_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The flag is set before the viewer opens; in this view it is cleared only by
            // OnDoneButton_Clicked or at the end of InitializeMediaCapture.
            App.IsWorkingOnbackgroundMode = true;
            // The tapped row's model is read from SelectedItem, which is then reset to null so the
            // row does not stay selected.
            DependencyService.Get<IDataViewer>().ShowAttachment(((CustomControls.CYVIVANListView)sender).SelectedItem as AttachmentModel);
            ((CustomControls.CYVIVANListView)sender).SelectedItem = null;
        }

        void RemoveImageView_Clicked(object sender, EventArgs e)
        {
            // The context action's CommandParameter is taken as the attachment to drop; the page
            // then clears its attachment fields and the view returns to the empty layout.
            var contextActionSender = sender as MenuItem;
            _uploadedFiles.Remove(contextActionSender.CommandParameter as AttachmentModel);
            _foodDiaryPage.ResetAttachmentDetails();

            RenderEmptyState();

            _attachedFileView.IsVisible = false;
            _uploadButton.IsVisible = true;
        }

        void RenderEmptyState()
        {
            // Each call creates a new NoResultView in row 0 and keeps it in _noRecordsView, which
            // RenderAttachedFileDetailsAsync removes when a file arrives.
            _bodyLayout.Children.Add(_noRecordsView = new NoResultView(null, _foodDiaryPage.GetResourceValueByKey("NoUploadFilesTextKey")), 0, 0);
        }

        void OnDoneButton_Clicked(object sender, EventArgs e)
        {
            // The button is disabled while the page switches back to its main view, then the
            // headers hidden in the constructor are shown again.
            _doneButton.IsEnabled = false;
            _foodDiaryPage.SetMainView();
            MasterPage.Instance.ShowLeftHeader = true;
            MasterPage.Instance.ShowRightHeader = true;
            _doneButton.IsEnabled = true;
            App.IsWorkingOnbackgroundMode = false;
        }

        async void OnUploadButton_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled while the action sheet is open; the sheet returns the text
            // of the tapped option, which InitializeMediaCapture matches against the same resource
            // strings.
            _uploadButton.IsEnabled = false;
            var cancelResource = _foodDiaryPage.GetResourceValueByKey("CancelButtonTextKey");
            var uploadResource = _foodDiaryPage.GetResourceValueByKey("UploadImageTextKey");
            var takePictureResource = _foodDiaryPage.GetResourceValueByKey("TakePictureTextKey");
            var resource = await _foodDiaryPage.DisplayActionSheet(null, cancelResource, null, uploadResource, takePictureResource);
            // InitializeMediaCapture is async void and not awaited, so this call returns at its
            // first pending await and the button is re-enabled while picking or capture may still
            // be under way.
            InitializeMediaCapture(resource);
            _uploadButton.IsEnabled = true;
        }

        async void InitializeMediaCapture(string captureMethod)
        {
            App.IsWorkingOnbackgroundMode = true;

            // Only the two option texts lead to media work; cancel or any other result just sets
            // and clears the background flag.
            if (captureMethod == _foodDiaryPage.GetResourceValueByKey("UploadImageTextKey"))
            {
                // On Android the busy indicator is shown before the picker opens; on iOS,
                // PicPhotoAsync shows it only after the picker returns, and only once Photos
                // permission is granted.
                if (Device.RuntimePlatform == Device.Android)
                    App.ShowBusyIndicator = true;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (await _foodDiaryPage.CheckPermissionStatusAsync(Permission.Photos))
                    {
                        await PicPhotoAsync();
                    }
                }
                else
                    await PicPhotoAsync();

                // The indicator is cleared once the attempt ends, whether it succeeded, was
                // cancelled, failed or was refused permission.
                App.ShowBusyIndicator = false;
            }
            else if (captureMethod == _foodDiaryPage.GetResourceValueByKey("TakePictureTextKey"))
            {
                if (Device.RuntimePlatform == Device.Android)
                    App.ShowBusyIndicator = true;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The iOS camera path checks Camera permission and initializes CrossMedia
                    // before capturing; the Android path calls TakePhotoAsync directly.
                    if (await _foodDiaryPage.CheckPermissionStatusAsync(Permission.Camera))
                    {
                        await CrossMedia.Current.Initialize();
                        await TakePhotoAsync();
                    }
                }
                else
                    await TakePhotoAsync();

                App.ShowBusyIndicator = false;
            }

            App.IsWorkingOnbackgroundMode = false;
        }

        async Task TakePhotoAsync()
        {
            try
            {
                // IsMediaOn marks the camera as open and is reset in finally on every path,
                // including cancel and errors.
                App.IsMediaOn = true;

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    RotateImage = GenericMethods.GetPlatformSpecificValue(false, true, false),
                    SaveMetaData = GenericMethods.GetPlatformSpecificValue(false, true, false)
                });

                if (Device.RuntimePlatform == Device.iOS)
                    App.ShowBusyIndicator = true;

                // A null file means no photo was taken, so the indicator set just above is hidden
                // and nothing changes.
                if (file == null)
                {
                    App.ShowBusyIndicator = false;
                    return;
                }

                await RenderAttachedFileDetailsAsync(file);
            }
            catch
            {
                // Any failure in capture or in RenderAttachedFileDetailsAsync lands here; Android
                // shows the camera permission alert, and other platforms ignore it.
                if (Device.RuntimePlatform == Device.Android)
                    await
                        _foodDiaryPage.DisplayAlertMessageAsync(
                            _foodDiaryPage.GetResourceValueByKey("CameraPermissionTextKey"), true);
            }
            finally
            {
                App.IsMediaOn = false;
            }
        }

        async Task PicPhotoAsync()
        {
            try
            {
                // This follows the same flow as TakePhotoAsync but picks from the library with
                // default options; IsMediaOn covers the picker and is reset in finally.
                App.IsMediaOn = true;

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

                if (Device.RuntimePlatform == Device.iOS)
                    App.ShowBusyIndicator = true;

                if (file == null)
                {
                    App.ShowBusyIndicator = false;
                    return;
                }

                await RenderAttachedFileDetailsAsync(file);
            }
            catch
            {
                // Errors from picking or rendering show the storage permission alert on Android
                // and are ignored elsewhere.
                if (Device.RuntimePlatform == Device.Android)
                    await
                        _foodDiaryPage.DisplayAlertMessageAsync(
                            _foodDiaryPage.GetResourceValueByKey("StoragePermissionTextKey"), true);
            }
            finally
            {
                App.IsMediaOn = false;
            }
        }
        /// <summary>
        /// Renders the attached file details asynchronous.
        /// </summary>
        /// <param name="file">The file.</param>
        async Task RenderAttachedFileDetailsAsync(MediaFile file)
        {
            // DiaryService turns the media file into an AttachmentModel; its CreatedBy is then
            // overwritten with the current time in local time, formatted with the page's date
            // format.
            var attachmentData = await new DiaryService().GetFileDetailsAsync(file);
            attachmentData.CreatedBy = GenericMethods.GetUTCDateTime().ToLocalTime()
                .ToString(_foodDiaryPage._dateFormat);
            attachmentData.FileSource = ImageSource.FromStream(
                () => new System.IO.MemoryStream(attachmentData.CompressedFile));
            // Clearing before adding keeps at most one attachment in the list, so a new photo
            // replaces the old one.
            _uploadedFiles.Clear();
            _uploadedFiles.Add(attachmentData);

            // A hidden list means the empty layout is showing: the placeholder is removed, and the
            // list is added to row 0 only if it is not already in the grid.
            if (!_attachedFileView.IsVisible)
            {
                _bodyLayout.Children.Remove(_noRecordsView);
                _attachedFileView.IsVisible = true;
                _uploadButton.IsVisible = false;

                if (!_bodyLayout.Children.Contains(_attachedFileView))
                {
                    _bodyLayout.Children.Add(_attachedFileView, 0, 0);
                }
            }
            _foodDiaryPage.SetAttachedFileDetails(attachmentData);
        }
        /// <summary>
        /// Creates the button view.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>The <see cref="CustomControls.CYVIVANButton"/>.</returns>
        CustomControls.CYVIVANButton CreateButtonView(string resourceKey)
        {
            // Both buttons share the secondary style and 10-unit side margins; the label is looked
            // up by resource key on the page.
            return new CustomControls.CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                Text = _foodDiaryPage.GetResourceValueByKey(resourceKey),
                Margin = new Thickness(10, 0)
            };
        }
    }
}
