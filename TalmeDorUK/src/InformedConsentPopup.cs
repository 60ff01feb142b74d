/*
 * Shows a modal popup where the user enters or edits the reason text for one informed consent
 * record and saves it. The constructor builds a three-row grid and prefills the editor from the
 * consent's granted or revoked reason, chosen by its status. Handlers are attached in OnAppearing
 * and detached in OnDisappearing, so they act only while the page is shown. Saving writes the
 * trimmed text back into the consent object, marks it unsynced and passes it to the consent
 * service, then closes all popups only if the consent's error code reads no error. Tapping the
 * close icon raises the static close event and pops this popup.
 */
using System;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class InformedConsentPopup : PopupPage
    {
        /// <summary>
        /// Raised with a null argument when the close icon is tapped; it is invoked directly, so a
        /// subscriber must be attached before that tap happens.
        /// </summary>
        public static event EventHandler ClosePopUpEventHandler;

        private CYVIVANLabel _titleLabel;
        private CYVIVANEditor _reasonTextEditor;
        private CYVIVANButton _saveButton;
        /// <summary>
        /// Save writes the new reason text and IsSynced flag into this object.
        /// </summary>
        private InformedConsentModel _consent;
        private ContentView _closeView;
        private TapGestureRecognizer _tapGesture;
        private string _editorPlaceholder;

        public InformedConsentPopup(InformedConsentModel consent, string title, string saveText, string editorPlaceholder)
        {
            _editorPlaceholder = editorPlaceholder;
            _consent = consent;

            // Tapping the background does not dismiss the popup; only the close icon or a
            // successful save does.
            CloseWhenBackgroundIsClicked = false;

            var _closeButton = new CYVIVANSvgImageView("Close_Dark.svg", SVGImageSize.Medium, SVGImageSize.Medium, SvgImageColor.DarkGaryColor, null)
            {
                Margin = new Thickness(20, 0, 0, 0)
            };
            _closeView = new ContentView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Content = _closeButton
            };

            _titleLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryLargeLabelStyle"],
                Text = title
            };

            _reasonTextEditor = new CYVIVANEditor
            {
                Style = (Style)Application.Current.Resources["primaryEditorFieldStyle"],
                Margin = new Thickness(4, 0, 0, 0),
                Text = consent.Status == ConsentStatus.Granted ? consent.ReasonTextGranted : consent.ReasonTextRevoked,
                Placeholder = _editorPlaceholder
            };

            var _TermsContentFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["dynamicFrameStyle"],
                Margin = new Thickness(0, 20),
                Padding = 0,
                CornerRadius = 0,
                Content = _reasonTextEditor
            };

            _saveButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["secondaryButtonStyle"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Text = saveText
            };

            Grid _outerGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["ConsentPopupGridStyle"],
                RowDefinitions = {
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) } ,
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) } ,
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) }
                }
            };

            _outerGrid.Children.Add(_titleLabel, 0, 0);
            _outerGrid.Children.Add(_closeView, 1, 0);
            // The title spans columns 0 and 1, so the close view in column 1 of the same row sits
            // over the right end of the title row.
            Grid.SetColumnSpan(_titleLabel, 2);
            _outerGrid.Children.Add(_TermsContentFrame, 0, 1);
            Grid.SetColumnSpan(_TermsContentFrame, 2);
            _outerGrid.Children.Add(_saveButton, 0, 2);
            Grid.SetColumnSpan(_saveButton, 2);


            Content = _outerGrid;
        }

        protected override void OnAppearing()
        {
            _saveButton.Clicked += OkButtonClicked;
            _reasonTextEditor.TextChanged += ReasonTextTextChanged;
            _reasonTextEditor.HeightRequest = 500;


            // Kept in a field so OnDisappearing can detach the same Tapped handler.
            _tapGesture = new TapGestureRecognizer();
            _closeView.GestureRecognizers.Add(_tapGesture);
            _tapGesture.Tapped += TapGestureTapped;

            base.OnAppearing();

            // Sets the starting save state from the prefilled text; for example, a consent with no
            // stored reason leaves the button disabled.
            EnableDisableSaveButton();

            App.ShowBusyIndicator = false;
        }

        protected override void OnDisappearing()
        {
            _saveButton.Clicked -= OkButtonClicked;
            _reasonTextEditor.TextChanged -= ReasonTextTextChanged;
            _tapGesture.Tapped -= TapGestureTapped;

            base.OnDisappearing();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Tablets take the whole layout rectangle from stored preferences. Phones take the
            // stored anchor and width but use the given height minus the stored top safe-area
            // inset, so a height of 800 with an inset of 44 gives 756. Missing preferences read as
            // 0.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }

        private void ReasonTextTextChanged(object sender, TextChangedEventArgs e)
        {
            EnableDisableSaveButton();
        }

        private void EnableDisableSaveButton()
        {
            // Enabled only for text with a non-whitespace character that differs from the
            // placeholder; "   " or text equal to the placeholder disables it.
            _saveButton.IsEnabled = !string.IsNullOrWhiteSpace(_reasonTextEditor.Text) && !_reasonTextEditor.Text.Equals(_editorPlaceholder);
        }

        private async void TapGestureTapped(object sender, EventArgs e)
        {
            // Disabled first so a second tap during the pop does not raise the event again.
            _closeView.IsEnabled = false;
            ClosePopUpEventHandler.Invoke(this, null);
            await Navigation.PopPopupAsync();
        }

        private async void OkButtonClicked(object sender, EventArgs e)
        {
            // Disabled for the whole save to block repeat clicks; it is enabled again only on the
            // paths that do not close the popup.
            _saveButton.IsEnabled = false;

            if (!string.IsNullOrWhiteSpace(_reasonTextEditor.Text))
            {
                if (_consent.Status == ConsentStatus.Granted)
                {
                    // Trimmed, so leading and trailing spaces are never stored.
                    _consent.ReasonTextGranted = _reasonTextEditor.Text.Trim();
                }
                else
                {
                    _consent.ReasonTextRevoked = _reasonTextEditor.Text.Trim();
                }

                // Marked unsynced before the save call.
                _consent.IsSynced = false;

                PatientConsentService service = new PatientConsentService();
                await service.SaveInformationConsent(_consent);

                // The service's result is read from the consent's ErrorCode; on success every
                // popup closes and the button stays disabled.
                if (_consent.ErrorCode == ErrorCodes.NoError)
                {
                    await Navigation.PopAllPopupAsync();
                    return;
                }
            }
            // Reached when the text is whitespace only or the save reported an error, so the user
            // can try again.
            _saveButton.IsEnabled = true;
        }
    }
}
