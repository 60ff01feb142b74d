/*
 * Builds one diary list row in code: a fixed 70-unit-high grid whose narrow left column stacks the
 * entry's date, weekday and time, and whose wide right column shows the note above a strip of
 * icons. Every displayed value comes from a binding against DiaryModel, so the cell holds no state
 * of its own and refills whenever the list gives it a new row's binding context. Styles and
 * padding are read from Application.Current.Resources during construction, so those keys must
 * exist before the first row is created.
 */
using System;
using System.Globalization;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DiaryViewCell : ViewCell
    {
        public DiaryViewCell()
        {
            #region Labels

            // The date is drawn at 1.3 times the platform's Large named size; if Large resolves to
            // 20, the label gets 26.
            Label diaryDateLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLeftLabelStyle"],
                Margin = 0,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(CYVIVANLabel)) * 1.3
            };

            // Bindings resolve against the row's binding context, so each property name must exist
            // on DiaryModel or the label stays empty.
            diaryDateLabel.SetBinding(Label.TextProperty, nameof(DiaryModel.DiaryDateString));

            Label diaryTimeLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLeftLabelStyle"]
            };

            diaryTimeLabel.SetBinding(Label.TextProperty, nameof(DiaryModel.DiaryTimeString));

            Label diaryDayLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondaryMicroLeftLabelStyle"],
                VerticalOptions = LayoutOptions.Start
            };

            diaryDayLabel.SetBinding(Label.TextProperty, nameof(DiaryModel.DayString));

            Label notesLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listItemLeftTitle2RowStyle"],
                Margin = new Thickness(0, 0, 0, 15)
            };

            notesLabel.SetBinding(Label.TextProperty, nameof(DiaryModel.EntryNote));

            #endregion

            #region Icons

            // Starts on Blank.svg with a white tint; the MoodIcon and IconColor bindings below
            // then replace the path and tint for each row.
            CYVIVANSvgImageView moodImage = new CYVIVANSvgImageView("Blank.svg", Utilities.Enums.SVGImageSize.XXXLarge, Utilities.Enums.SVGImageSize.XXXLarge, Utilities.Enums.SvgImageColor.WhiteColor, null);

            moodImage.SetBinding(CYVIVANSvgImage.SvgPathProperty, nameof(DiaryModel.MoodIcon));
            moodImage.SetBinding(CYVIVANSvgImage.TintColorProperty, nameof(DiaryModel.IconColor));

            CYVIVANSvgImageView camera = new CYVIVANSvgImageView("TalmeDor.UK.Images.CameraFile.svg", Utilities.Enums.SVGImageSize.Medium, Utilities.Enums.SVGImageSize.Medium);
            // Whether the camera icon shows depends on whatever the converter returns for the
            // row's DiaryAttachmentName.
            camera.SetBinding(VisualElement.IsVisibleProperty, nameof(DiaryModel.DiaryAttachmentName), converter: new ConversationTextVisibilityConverter());

            // Created hidden and given no binding, so no code in this cell ever shows it.
            CYVIVANSvgImageView shareIcon = new CYVIVANSvgImageView("TalmeDor.UK.Images.share.svg", Utilities.Enums.SVGImageSize.XXXLarge, Utilities.Enums.SVGImageSize.XXXLarge)
            {
                IsVisible = false
            };

            #endregion

            // Parsing with en-US culture keeps a resource value such as "12.5" reading as 12.5
            // even on devices whose culture uses a comma as the decimal separator; the same value
            // pads the row's left and right edges.
            double padding = Convert.ToDouble(Application.Current.Resources["MAIN_LAYOUT_PADDING"], System.Globalization.CultureInfo.GetCultureInfo("en-US"));

            #region Grid

            // The 70-unit first column matches the 70-unit row, so the date block gets a fixed
            // square, while the star column takes all remaining width for the notes.
            Grid grid = new Grid
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                Padding = new Thickness(padding, 17, padding, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(70, GridUnitType.Absolute) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                },
                ColumnSpacing = 10
            };

            Grid dateGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // The weekday sits beside the date on row 0, and the time goes underneath and spans
            // both columns, so it is not limited to the date's width.
            dateGrid.Children.Add(diaryDateLabel, 0, 0);
            dateGrid.Children.Add(diaryDayLabel, 1, 0);
            dateGrid.Children.Add(diaryTimeLabel, 0, 1);
            Grid.SetColumnSpan(diaryTimeLabel, 2);

            Grid notesGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 15,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // The note spans all four columns on the first row, and the icons take one Auto column
            // each on the second; the trailing star column absorbs leftover width so the icons
            // stay packed to the left.
            notesGrid.Children.Add(notesLabel, 0, 0);
            Grid.SetColumnSpan(notesLabel, 4);

            notesGrid.Children.Add(moodImage, 0, 1);
            notesGrid.Children.Add(camera, 1, 1);
            notesGrid.Children.Add(shareIcon, 2, 1);

            grid.Children.Add(dateGrid, 0, 0);
            grid.Children.Add(notesGrid, 1, 0);

            #endregion

            View = grid;
        }
    }
}
