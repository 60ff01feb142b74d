/*
 * Builds one row of a chat list. A circular profile image spans two rows on the left, the provider
 * name sits above the latest message in the middle, and the message time sits above an
 * unread-count badge on the right. Every displayed value is bound by property name to the row's
 * binding context. Styles and colours are read from application resources when the cell is
 * constructed.
 */
using Xamarin.Forms;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using TalmeDor.UK.CustomControls;

namespace TalmeDor.UK
{
    public class ChatListViewCell : ViewCell
    {
        public ChatListViewCell()
        {
            // Both background colours come from the same resource key. The last argument is the
            // default SVG, which the SvgPath binding below can replace along with the image source
            // and initials.
            var profileCircle = new CYVIVANImageView(Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                                Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                                                Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundHighlightColor"].ToString()),
                                                            SVGImageSize.XXLarge, null, string.Empty, "Blank.svg");

            profileCircle.SetBinding(CYVIVANImageView.SourceProperty, new Binding("ProviderImage"));
            profileCircle.SetBinding(CYVIVANImageView.TitleTextProperty, new Binding("UserNameInitials"));
            profileCircle.SetBinding(CYVIVANImageView.SvgPathProperty, new Binding("DefaultProviderImage"));

            CYVIVANLabel newsTitleLabel = new CustomControls.CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftTitle2RowStyle"] };
            newsTitleLabel.SetBinding(Label.TextProperty, "ProviderName");

            CYVIVANLabel latestMessageLabel = new CustomControls.CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftSubTitle2RowStyle"], HorizontalTextAlignment = TextAlignment.Start };
            latestMessageLabel.SetBinding(Label.TextProperty, "LatestMessage");

            // FontSize is set as a local value, which takes precedence over any size in the
            // right-title style.
            CYVIVANLabel latestMessageTimeLabel = new CustomControls.CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemRightTitle2RowStyle"], FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(CYVIVANLabel)) };
            latestMessageTimeLabel.SetBinding(Label.TextProperty, "LatestMessageTime");

            CYVIVANLabel countLabel = new CustomControls.CYVIVANLabel { Style = (Style)Xamarin.Forms.Application.Current.Resources["badgeLabelStyle"] };
            countLabel.SetBinding(Label.TextProperty, "UnreadMessageCount");

            Frame frame = new Frame() { Style = (Style)Xamarin.Forms.Application.Current.Resources["badgeCountStyle"], HorizontalOptions = LayoutOptions.End, Content = countLabel };

            // The badge frame itself, not only its label, is shown or hidden through the
            // UnreadMessageCount binding.
            frame.SetBinding(Frame.IsVisibleProperty, new Binding("UnreadMessageCount"));

            // Two equal star rows and three columns (auto, star, auto). The middle column takes
            // the extra width, so the image column and the time/badge column size to their
            // content.
            var chatGrid = new Grid { Style = (Style)Xamarin.Forms.Application.Current.Resources["ListItemGridStyle"], RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            chatGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            chatGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            chatGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            chatGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            chatGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            chatGrid.Children.Add(profileCircle, 0, 0);
            // Spans both rows so the image sits beside both text lines.
            Grid.SetRowSpan(profileCircle, 2);
            chatGrid.Children.Add(newsTitleLabel, 1, 0);
            chatGrid.Children.Add(latestMessageLabel, 1, 1);
            chatGrid.Children.Add(latestMessageTimeLabel, 2, 0);
            chatGrid.Children.Add(frame, 2, 1);

            View = chatGrid;
        }
    }
}
