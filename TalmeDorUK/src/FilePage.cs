/*
 * Shows one file record in two parts: a details section with a document header, description, type
 * and files header, and a list of attachments under it. The constructor builds this layout hidden.
 * OnAppearing fetches the record through FileService into FilePageData. It then fills the labels
 * on the main thread and shows the page, or reports an error and pops the page. Tapping an
 * attachment decodes its Base64 data and passes it to the platform IDataViewer. While that viewer
 * is open, App.IsWorkingOnbackgroundMode makes the appear and disappear handlers skip reloading
 * and unhooking. DownloadImageAsync refreshes the attachments from the server.
 */
using System;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class FilePage : BaseContentPage
    {
        /// <summary>
        /// This object is shared with FileService. The constructor puts the id in it, and the
        /// service calls fill ErrorCode, File and Attachments, which the page then reads.
        /// </summary>
        public FilesDTO FilePageData { get; set; } = new FilesDTO();
        private readonly FileService         _service = new FileService();

        public FilePage(string fileId) : base(true)
        {
            // The id is carried to the service in RecordCount. A non-numeric string throws
            // FormatException here, and a null string becomes 0.
            FilePageData.RecordCount = Convert.ToInt32(fileId);

            // create layout
            _padding = (double)Application.Current.Resources["MAIN_LAYOUT_PADDING"];
            // Row 0 holds the detail section and row 1 holds the attachment list. Rows are Auto,
            // so each takes its content's height.
            var mainLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["defaultGridStyle"],
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = 0
            };
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // two large sections
            // first large section
            _documentHeaderLabel = InitializeNewHeaderLabel();

            var _fileHeaderContentView = CreateHeaderControl(_documentHeaderLabel);

            // The seven Auto rows are, in order: document header, description label, description
            // value, separator, type label, type value, and the files header.
            var detailSectionLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["defaultGridStyle"],
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Padding = new Thickness(0)
            };

            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailSectionLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _descriptionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["fieldHeaderStyle"],
                Margin = new Thickness(_padding,_padding,_padding,5)
            };
            _descriptionValue = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["primaryLabelFieldStyle "],
                Margin = new Thickness(_padding, 0, _padding, _padding * 0.5)
            };

            _typeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["fieldHeaderStyle"],
                Margin = new Thickness(_padding, _padding * 0.5,_padding,5)
            };
            _typeValue  = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["primaryLabelFieldStyle "],
                Margin = new Thickness(_padding,0,_padding,_padding)
            };

            // second large section
            _fileHeaderLabel = InitializeNewHeaderLabel();

            // This wrapper holds the label that later shows the "Files" text. It goes in the last
            // detail row, just above the attachment list.
            var _docHeaderContentView = CreateHeaderControl(_fileHeaderLabel);
            
            // connect the content to relevant section
            detailSectionLayout.Children.Add(_fileHeaderContentView, 0, 0);
            detailSectionLayout.Children.Add(_descriptionLabel, 0, 1);
            detailSectionLayout.Children.Add(_descriptionValue, 0, 2);
            detailSectionLayout.Children.Add(new BoxView
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSeparatorStyle"],
                Margin = new Thickness(0, _padding * 0.5)
            }, 0, 3);
            detailSectionLayout.Children.Add(_typeLabel, 0,4);
            detailSectionLayout.Children.Add(_typeValue, 0, 5);
            detailSectionLayout.Children.Add(_docHeaderContentView, 0, 6);
            
            // create files section
            _attachedFileView = new CYVIVANListView
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                HasUnevenRows = true,
                Footer = GenericMethods.GetPlatformSpecificValue(string.Empty, null, null),
                ItemTemplate = new
                DataTemplate(() =>
                {
                    return new FileAttachmentViewCell(this);
                })
            };

            // Only affects iOS: there, separators run the full row width. On other platforms this
            // setting has no effect.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetSeparatorStyle(_attachedFileView.On<Xamarin.Forms.PlatformConfiguration.iOS>(), Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);

            // connect main layout to the sections
            mainLayout.Children.Add(detailSectionLayout, 0, 0);
            mainLayout.Children.Add(_attachedFileView, 0, 1);

            // The page stays hidden until a successful fetch fills it. After a failed fetch it is
            // popped without ever becoming visible.
            IsVisible = false;
            this.BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString());
            this.Content = mainLayout;
        }

        protected override async void OnAppearing()
        {
            // Coming back from the attachment viewer sets this flag. That appearance only clears
            // it and returns, so there is no refetch, the labels are not rebuilt and the tap
            // handler is not added twice.
            if (App.IsWorkingOnbackgroundMode)
            {
                App.IsWorkingOnbackgroundMode = false;

                return;
            }
            base.OnAppearing();

            // ConfigureAwait(false) lets the code after the await run off the UI thread. That is
            // why the label and list updates go through BeginInvokeOnMainThread.
            await _service.GetFileAsync(FilePageData).ConfigureAwait(false);

            App.ShowBusyIndicator = false;

            // The service's page resources are taken here, before the labels below look up their
            // texts by key.
            _resourceData = _service._pageResources;
            

            if(FilePageData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                MainThread.BeginInvokeOnMainThread(async() =>
                {
                    await MasterPage.Instance.SetPageTitle(FilePageData.File.ReportSubject); // setting page header title

                    // updating the labels with the values
                    _descriptionLabel.Text = GetResourceValueByKey("Description");
                    _descriptionValue.Text = FilePageData.File.ReportDescription;
                    _typeLabel.Text = GetResourceValueByKey("Type");
                    _typeValue.Text  = FilePageData.File.FileType;

                    _attachedFileView.ItemsSource = FilePageData.Attachments;
                    // Attached only after a successful load. OnDisappearing detaches it, which
                    // keeps one subscription across normal visits.
                    _attachedFileView.ItemTapped += OpenFileAction_Tapped;

                    (_documentHeaderLabel).Text = GetResourceValueByKey("Document");
                    (_fileHeaderLabel).Text = GetResourceValueByKey("Files");

                    this.IsVisible = true;
                });
            }
            else
            {
                // The message is given as a resource key. The page is then popped, so the user
                // returns to the previous screen.
                await DisplayMessageAsync("ErrorWhileRetrvingRecordsKey");
                await PopPageAsync();
            }
        }

        protected override void OnDisappearing()
        {
            // While the viewer is open the handler stays attached. The following OnAppearing skips
            // re-adding it, so taps still work when the page returns.
            if (!App.IsWorkingOnbackgroundMode)
            {
                _attachedFileView.ItemTapped -= OpenFileAction_Tapped;
            }
            base.OnDisappearing();
        }

        private void OpenFileAction_Tapped(object sender, ItemTappedEventArgs e)
        {
            // Detached while the tap is handled and re-attached at the end. This blocks nested tap
            // handling and leaves exactly one subscription afterwards.
            _attachedFileView.ItemTapped -= OpenFileAction_Tapped;

            var selectedItem = (FileAttachmentModel)e.Item;

            // Items with empty or whitespace Base64 data are skipped, but the handler is still
            // re-attached below.
            if (!string.IsNullOrWhiteSpace(selectedItem.Base64Data))
            {
                // Set before the viewer opens, so the disappear and appear it causes do not unhook
                // the handler or refetch the record.
                App.IsWorkingOnbackgroundMode = true;
                // The decoded bytes go to the viewer with spaces in the name replaced. For
                // example, "my report.pdf" becomes "my_report.pdf".
                DependencyService.Get<IDataViewer>().ShowAttachment(new AttachmentModel
                {
                    OriginalFile = System.Convert.FromBase64String(selectedItem.Base64Data),
                    FileName = selectedItem.FileName.Replace(" ","_")
                });
            }
            _attachedFileView.ItemTapped += OpenFileAction_Tapped;
        }

        /// <summary>
        /// Fetches attachments from the server into FilePageData only when a connection is
        /// reported. On success the list is rebound on the main thread. With no connection, a keyed
        /// no-internet message is shown through MasterPage.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadImageAsync()
        {
            var isConnected =  Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
            if (isConnected)
            {
                await _service.GetFilesFromServerAsync(App.HttpClientInstance, FilePageData).ConfigureAwait(false);

                if (FilePageData.ErrorCode == Enums.ErrorCodes.NoError)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Clearing first makes the ListView rebind. Assigning the same collection
                        // reference again would not count as a property change.
                        _attachedFileView.ItemsSource = null;

                        _attachedFileView.ItemsSource = FilePageData.Attachments;
                    });
                }
            }
            else
            {
                await MasterPage.Instance.DisplayMessageAsync("NoInternetConectivityKey", false, false);
            }
        }

        /// <summary>
        /// Same rule as the other pages. Tablets use the stored screen height; phones use the
        /// passed height minus the stored top safe-area inset. Missing preferences count as 0.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                Preferences.Get("ScreenAnchorY", 0d),
                                Preferences.Get("ScreenWidth", 0d),
                                Preferences.Get("ScreenHeight", 0d));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0d),
                                    Preferences.Get("ScreenAnchorY", 0d),
                                    Preferences.Get("ScreenWidth", 0d),
                                    height - Preferences.Get("SafeAreaTopInsetProp", 0d));
            }
        }

        /// <summary>
        /// Wraps a header label with top padding equal to _padding and the primary background. This
        /// sets the header bands apart from the secondary background of the detail section.
        /// </summary>
        ContentView CreateHeaderControl(Label headerLabel)
        {
            var contentView = new ContentView()
            {
                Content = headerLabel,
                Padding = new Thickness(0, _padding, 0, 0),
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString())
            };
            return contentView;
        }

        /// <summary>
        /// Header labels have a fixed height of 45 and a horizontal margin of _padding. _padding
        /// must be set before this is called.
        /// </summary>
        CYVIVANLabel InitializeNewHeaderLabel()
        {
            var headerLabel = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["listViewHeaderLabelStyle"],
                Margin = new Thickness(_padding,0),
                HeightRequest = 45
            };
            return headerLabel;
        }
        
        /// <summary>
        /// These fields are readonly, so they can be assigned only in the constructor, where every
        /// one is created.
        /// </summary>
        private readonly CYVIVANLabel   _documentHeaderLabel,
                                    _fileHeaderLabel;


        private readonly double _padding;

        private readonly CYVIVANLabel       _descriptionLabel,
                                        _descriptionValue,
                                        _typeLabel,
                                        _typeValue;

        private readonly CYVIVANListView    _attachedFileView;
    }
}
