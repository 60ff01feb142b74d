/*
 * Defines the row templates used by several lists: file attachments, tasks, group headers, menu
 * entries and languages. Each template builds a grid of custom labels and SVG images, takes its
 * styles from application resources by key, and binds each visible value to a named property of
 * the row's binding context. The attachment row is the only one with behaviour beyond layout: a
 * tap on its icon calls back into the page that created it to start a download, and a spinner
 * covers the icon until that call finishes.
 */
using System;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Row for one attachment. The download icon and the busy spinner share the left cell, and the
    /// file name and creation time are stacked to its right.
    /// </summary>
    public class FileAttachmentViewCell : ViewCell
    {
        /// <summary>
        /// Page that performs the download. The tap handler calls its DownloadImageAsync but does
        /// not pass it the tapped item.
        /// </summary>
        private readonly FilePage _filePage;
        private readonly CYVIVANActivityIndicator _busyIndicator;
        /// <summary>
        /// Kept as a field so the tap handler can detach itself while a download runs and reattach
        /// afterwards.
        /// </summary>
        private readonly TapGestureRecognizer _tapGestureRecognizer;

        public FileAttachmentViewCell(FilePage filePage)
        {
            _filePage = filePage;
            // Starts with an empty model as the binding context; when the cell is used as a list
            // item template, the list replaces it with the item for that row.
            BindingContext = new Models.FileAttachmentModel();

            Grid gridLayout = new Grid
            {
                Style = (Style) Application.Current.Resources["ListItemGridStyle"],
                VerticalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    }
                }
            };

            var downloadImagesFile = new CYVIVANSvgImageView("TalmeDor.UK.Images.Download_Icon.svg", 40, 40);
            // The constructor path is the initial image, and the binding then sets the SVG path
            // from the model's Image property.
            downloadImagesFile.SetBinding(CYVIVANSvgImage.SvgPathProperty, "Image");
            _tapGestureRecognizer = new TapGestureRecognizer();
            _tapGestureRecognizer.Tapped += OnImagetap_Tapped;
            downloadImagesFile.GestureRecognizers.Add(_tapGestureRecognizer);

            CYVIVANLabel uploadfileName = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"]
            };
            uploadfileName.SetBinding(Label.TextProperty, "FileName");

            CYVIVANLabel uploadTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"]
            };
            uploadTimeLabel.SetBinding(Label.TextProperty, "FormattedCreatedTime");

            _busyIndicator = new CYVIVANActivityIndicator(40, 40)
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0)
            };

            gridLayout.Children.Add(downloadImagesFile, 0, 0);
            Grid.SetRowSpan(downloadImagesFile, 2);
            // Added after the icon in the same cell and spanning the same two rows, so the spinner
            // is drawn on top of the icon.
            gridLayout.Children.Add(_busyIndicator, 0, 0);
            Grid.SetRowSpan(_busyIndicator, 2);
            gridLayout.Children.Add(uploadfileName, 1, 0);
            gridLayout.Children.Add(uploadTimeLabel, 1, 1);

            View = gridLayout;
        }

        private async void OnImagetap_Tapped(object sender, EventArgs e)
        {
            // Detaching first means further taps during the await do not reach this handler, so
            // one cell starts at most one download at a time.
            _tapGestureRecognizer.Tapped -= OnImagetap_Tapped;
            var context = ((CYVIVANSvgImageView) sender).BindingContext as FileAttachmentModel;

            // Downloads only when the model has no Base64Data yet. A null context, or data that is
            // already loaded, skips straight to reattaching the handler.
            if (context != null && string.IsNullOrWhiteSpace(context.Base64Data))
            {
                // The spinner is visible only for the duration of the awaited download.
                _busyIndicator.IsVisible = true;
                await _filePage.DownloadImageAsync();
                _busyIndicator.IsVisible = false;
            }
            _tapGestureRecognizer.Tapped += OnImagetap_Tapped;
        }
    }
    /// <summary>
    /// Single-row task entry: a status icon, a stacked description and due date, and an optional
    /// score on the right.
    /// </summary>
    public class TaskViewCell : ViewCell
    {
        public TaskViewCell()
        {
            CYVIVANSvgImageView taskStatusIcon = new CYVIVANSvgImageView("Blank.svg", Utilities.Enums.SVGImageSize.Large, Utilities.Enums.SVGImageSize.Large, Utilities.Enums.SvgImageColor.Dark);
            // Starts with a blank image; the TaskIcon binding supplies the actual status icon path
            // for each item.
            taskStatusIcon.SetBinding(CYVIVANSvgImage.SvgPathProperty, "TaskIcon");

            CYVIVANLabel descriptionLable = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"],
            };
            descriptionLable.SetBinding(Label.TextProperty, "Description");

            CYVIVANLabel EndDateStringLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftSubTitle2RowStyle"],
            };
            EndDateStringLabel.SetBinding(Label.TextProperty, "EndDateString");

            CYVIVANLabel QuestionnaireScoreLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
            };
            QuestionnaireScoreLabel.SetBinding(Label.TextProperty, "QuestionnaireScore");
            // The score label is shown only when IsScorePresent is true, so rows without a score
            // show nothing in the third column.
            QuestionnaireScoreLabel.SetBinding(VisualElement.IsVisibleProperty, "IsScorePresent");

            Grid gridLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],

                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Auto)
                    }
                }
            };

            gridLayout.Children.Add(taskStatusIcon, 0, 0);

            // Nested grid holds description and end date on two lines inside the middle star
            // column. Zero row spacing keeps the two lines tight together.
            var taskNameAndDueDateGridSection = new Grid { RowSpacing = 0 };
            taskNameAndDueDateGridSection.Children.Add(descriptionLable, 0, 0);
            taskNameAndDueDateGridSection.Children.Add(EndDateStringLabel, 0, 1);
            gridLayout.Children.Add(taskNameAndDueDateGridSection, 1, 0);
            gridLayout.Children.Add(QuestionnaireScoreLabel, 2, 0);

            View = gridLayout;
        }
    }

    /// <summary>
    /// Group header row. Its label is bound to the group's Title, and a tap recognizer is attached
    /// to the whole header grid so that taps anywhere on it are routed to OnHeaderTapAsync.
    /// </summary>
    public class GroupViewCell : ViewCell
    {
        public GroupViewCell()
        {
            CYVIVANLabel ListviewHeader = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listViewHeaderLabelStyle"]
            };
            ListviewHeader.SetBinding(Label.TextProperty, "Title");

            Grid gridLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["listViewHeaderGridStyle"],
                RowDefinitions = {
                    new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Auto)
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                }
            };
            gridLayout.Children.Add(ListviewHeader, 0, 0);
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnHeaderTapAsync;
            gridLayout.GestureRecognizers.Add(tapGestureRecognizer);
            View = gridLayout;
        }
        void OnHeaderTapAsync(object sender, EventArgs e)
        {
        }
    }

    public class MenuViewCell : ViewCell
    {
        public MenuViewCell()
        {
            // Colours are read from resources with ToString and parsed by Color.FromHex, so these
            // resource entries must hold hex colour strings. The image has three bindings: source,
            // initials text and SVG path.
            CYVIVANImageView initialTextImageView = new CYVIVANImageView(Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()), Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()), Color.FromHex(Application.Current.Resources["LightBackgroundHighlightColor"].ToString()), Utilities.Enums.SVGImageSize.Default, null, "", "Blank.svg", true);
            initialTextImageView.SetBinding(CYVIVANImageView.SourceProperty, "Base64Icon");
            initialTextImageView.SetBinding(CYVIVANImageView.TitleTextProperty, "NameInitials");
            initialTextImageView.SetBinding(CYVIVANImageView.SvgPathProperty, "Icon");

            CYVIVANLabel titleLable = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemTitle1RowStyle"],
            };
            titleLable.SetBinding(Label.TextProperty, "Title");
            // Title colour and font size come from each item, so individual menu entries can be
            // styled differently.
            titleLable.SetBinding(CYVIVANLabel.TextColorProperty, "TitleColor");
            titleLable.SetBinding(Label.FontSizeProperty, "TitleFontSize");

            // Small trailing chevron. The right margin keeps it away from the row edge inside its
            // fixed-width column.
            Image imageView = new CYVIVANSvgImageView("TalmeDor.UK.Images.MoreNav.svg", Utilities.Enums.SVGImageSize.Micro, Utilities.Enums.SVGImageSize.Micro, Utilities.Enums.SvgImageColor.Dark)
            {
                Margin = new Thickness(0, 0, 10, 0)
            };

            // Row height uses the two-row height resource, while the side columns use the one-row
            // height as a fixed width. Convert.ToInt32 rounds a fractional double to the nearest
            // integer, with ties to even, so 44.5 becomes 44 and 45.5 becomes 46.
            Grid gridLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                HeightRequest = Convert.ToInt32(Application.Current.Resources["ListView2RowHeightStyle"]),
                Padding = new Thickness(0),

                RowDefinitions = {
                    new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength(Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]), GridUnitType.Absolute)
                    },
                    new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition {
                        Width = new GridLength(Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]), GridUnitType.Absolute)
                    }
                }
            };

            gridLayout.Children.Add(initialTextImageView, 0, 0);
            gridLayout.Children.Add(titleLable, 1, 0);
            gridLayout.Children.Add(imageView, 2, 0);
            View = gridLayout;

        }
    }

    /// <summary>
    /// One-column row showing a language name, where the item supplies the text colour and the row
    /// background.
    /// </summary>
    public class LanguageViewCell : ViewCell
    {
        public LanguageViewCell()
        {
            CYVIVANLabel titleLable = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundListItemTitle1RowStyle"],
            };
            titleLable.SetBinding(Label.TextProperty, "Language");
            titleLable.SetBinding(Label.TextColorProperty, "TextColor");


            Grid gridLayout = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                HeightRequest = Convert.ToInt32(Application.Current.Resources["DarkBackgroundListView1RowHeightStyle"]),
                RowDefinitions = {
                    new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                }
            };
            gridLayout.Children.Add(titleLable, 0, 0);
            // The background is bound on the grid rather than the label, so the item's
            // CellBackgroundColor fills the whole row and not just the text.
            gridLayout.SetBinding(VisualElement.BackgroundColorProperty, "CellBackgroundColor");

            View = gridLayout;

        }
    }
}
