/*
 * Builds one chat message bubble: an optional attachment thumbnail, the attachment name, the
 * message text and a timestamp, stacked in a frame. Converters working from MessageDetails choose
 * the frame style, the text style and the timestamp alignment. Tapping the thumbnail either opens
 * an attachment already held on the ChatModel through the IDataViewer dependency service, or
 * downloads it first. Downloads are gated by the owning ChatPage's _syncTaskCompletion and the
 * App.IsDownloading flag, and the busy indicator is shown while the server call runs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
namespace TalmeDor.UK
{
    public class ChatViewCell : ViewCell
    {
        /// <summary>
        /// Shared by the constructor, which places it over the thumbnail rows, and DownloadImage,
        /// which shows it before the server call and hides it afterwards.
        /// </summary>
        private CYVIVANActivityIndicator _busyIndicator;
        /// <summary>
        /// Kept so the cell can reach the page's _syncTaskCompletion, which gates downloads across
        /// every cell built for the same page.
        /// </summary>
        private readonly ChatPage _page = null;
        public ChatViewCell(ChatPage page)
        {
            _page = page;
            CYVIVANLabel sourceLabel = new CYVIVANLabel { HorizontalOptions = LayoutOptions.StartAndExpand, HorizontalTextAlignment = TextAlignment.Start, LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(0, 0, 0, 5) };
            sourceLabel.SetBinding(Label.TextProperty, new Binding("MessageBody", BindingMode.Default));
            sourceLabel.SetBinding(CYVIVANLabel.IsVisibleProperty, new Binding("MessageDetails", BindingMode.Default, new ConversationTextVisibilityConverter()));
            // The converter parameter selects which value ChatTypeStyleConverter returns. The same
            // converter also feeds the timestamp alignment and the frame style below, each with
            // its own parameter.
            sourceLabel.SetBinding(CYVIVANLabel.StyleProperty, new Binding("MessageDetails", BindingMode.Default, new ChatTypeStyleConverter(), "ZenlaFenLabel"));

            CYVIVANLabel dateTimeLabel = new CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemSubTitle1RowStyle"] };
            dateTimeLabel.SetBinding(Label.TextProperty, new Binding("ConvertedMessageDateTime", BindingMode.Default));
            dateTimeLabel.SetBinding(CYVIVANLabel.HorizontalOptionsProperty, new Binding("MessageDetails", BindingMode.Default, new ChatTypeStyleConverter(), "Stack"));

            _busyIndicator = new CYVIVANActivityIndicator(35, 35);

            CYVIVANImageView imageView = new CYVIVANImageView(Color.Transparent,
                                            Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                            Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundTertiaryHighlightColorString"].ToString()), Utilities.Enums.SVGImageSize.XXLarge, null, string.Empty, "Blank.svg", isRectangle: false);
            // Thumbnail visibility depends on AttachmentType. The image and its container are
            // bound the same way, so the 70x100 box is hidden along with the image.
            imageView.SetBinding(CYVIVANImageView.IsVisibleProperty, new Binding("AttachmentType", Xamarin.Forms.BindingMode.Default, new ImageThumbnailVisibilityConverter(), "AttachmentType"));
            imageView.SetBinding(CYVIVANImageView.SourceProperty, new Binding("AttachmentDetails", Xamarin.Forms.BindingMode.Default, new ChatImageSourceConverter()));
            imageView.SetBinding(CYVIVANImageView.SvgPathProperty, new Binding("CreatedBy", BindingMode.Default));

            TapGestureRecognizer imgTapGesture = new TapGestureRecognizer();
            imgTapGesture.Tapped += OnImagetap_Tapped;
            imageView.GestureRecognizers.Add(imgTapGesture);

            ContentView imageContentView = new ContentView
            {
                HeightRequest = 70,
                WidthRequest = 100,
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Content = imageView,
                Margin = new Thickness(0, 0, 0, 5)
            };
            imageContentView.SetBinding(CYVIVANLabel.IsVisibleProperty, new Binding("AttachmentType", BindingMode.Default, new ImageThumbnailVisibilityConverter(), "AttachmentType"));

            CYVIVANLabel attachmentNameLabel = new CYVIVANLabel() { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemTitle1RowStyle"], LineBreakMode = LineBreakMode.MiddleTruncation };
            attachmentNameLabel.SetBinding(Label.TextProperty, new Binding("AttachmentName", BindingMode.Default));
            attachmentNameLabel.SetBinding(CYVIVANLabel.IsVisibleProperty, new Binding("AttachmentType", BindingMode.Default, new AttachmentNameVisibility()));

            // Four auto rows in a single column: thumbnail, attachment name, message text,
            // timestamp.
            Grid grid = new Grid { Padding = new Thickness(5), RowSpacing = 0, ColumnSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(imageContentView, 0, 0);
            grid.Children.Add(attachmentNameLabel, 0, 1);
            grid.Children.Add(sourceLabel, 0, 2);
            grid.Children.Add(dateTimeLabel, 0, 3);
            // Placed in row 0 with a two-row span, so the spinner overlays the thumbnail and
            // attachment name instead of taking a row of its own.
            grid.Children.Add(_busyIndicator, 0, 0);
            Grid.SetRowSpan(_busyIndicator, 2);

            Frame frame = new Frame();
            frame.SetBinding(Frame.StyleProperty, new Binding("MessageDetails", BindingMode.Default, new ChatTypeStyleConverter(), "View"));
            frame.Content = grid;

            ContentView contentView = new ContentView
            {
                Padding = new Thickness(12, 10, 12, 5),
                Content = frame
            };

            View = contentView;
        }

        /// <summary>
        /// Taps are ignored while App.IsDownloading is set. With no local attachment, the tap waits
        /// for the page's previous sync task. If that task finished with true, a fresh
        /// TaskCompletionSource is installed before the download starts, so other waiters block
        /// until this download ends; it is then completed with the download's result. If the
        /// previous task finished with false, no download starts.
        /// </summary>
        private async void OnImagetap_Tapped(object sender, EventArgs e)
        {
            if (!App.IsDownloading)
            {
                var s = sender as CYVIVANImageView;
                var item = s.BindingContext as ChatModel;
                if (item.MessageAttachment == null)
                {
                    if (await _page._syncTaskCompletion.Task)
                    {
                        App.IsDownloading = true;
                        _page._syncTaskCompletion = new TaskCompletionSource<bool>();
                        _page._syncTaskCompletion.SetResult(await DownloadImage(s, item));
                        App.IsDownloading = false;
                    }
                }
                else
                {
                    App.IsWorkingOnbackgroundMode = true;
                    // An attachment already on the model is passed with its name straight to the
                    // platform viewer, with no download.
                    DependencyService.Get<BusinessLogic.IDataViewer>().ShowAttachment(new AttachmentModel { OriginalFile = item.MessageAttachment, FileName = item.AttachmentName });
                }
            }
        }

        /// <summary>
        /// Returns true on every path that returns, including no connectivity and a server error,
        /// so the caller's sync task completes with true and later taps can go ahead. The results
        /// of the server call are read back from item afterwards to update the image view.
        /// </summary>
        private async Task<bool> DownloadImage(CYVIVANImageView s, ChatModel item)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                _busyIndicator.IsVisible = true;
                await new BusinessLogic.ChatService().GetAttachmentFromServerAsync(item, App.HttpClientInstance, System.Threading.CancellationToken.None);
                _busyIndicator.IsVisible = false;
                // The view is left unchanged unless the call reported NoError and an attachment
                // name is present.
                if (item.ErrorCode == ErrorCodes.NoError
                        && !string.IsNullOrWhiteSpace(item.AttachmentName))
                {
                    if (item.AttachmentType == AttachmentExtensions.jpeg.ToString() ||
                                    item.AttachmentType == AttachmentExtensions.jpg.ToString() ||
                                    item.AttachmentType == AttachmentExtensions.png.ToString())
                    {
                        s.SvgPath = item.CreatedBy;

                    }
                    else
                    {
                        s.Source =
                                           ImageSource.FromStream(() => new MemoryStream(item.CompressedAttachment));
                    }
                }
            }
            else
            {
                await MasterPage.Instance.DisplayMessageAsync("NoInternetConectivityKey", false);
            }

            return true;
        }
    }
}
