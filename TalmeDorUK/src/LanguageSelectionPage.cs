using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Resx;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    /// <summary>
    /// Language Selection page.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BaseContentPage" />
    public class LanguageSelectionPage : BaseContentPage
    {
        // For Next Button text keep a separate record without the dynamic values.

        /// <summary>
        /// The next button text
        /// </summary>
        private const string NEXT_BUTTON_TEXT = "Next";

        /// <summary>
        /// The color text
        /// </summary>
        private const string COLOR_TEXT = "TextColor";

        /// <summary>
        /// The select language text
        /// </summary>
        private const string SELECT_LANGUAGE_TEXT = "Select Language";

        #region Class Members

        /// <summary>
        /// The languages ListView.
        /// </summary>
        private ListView _languagesListView;

        /// <summary>
        /// The save button.
        /// </summary>
        private CYVIVANButton _actionButton;

        /// <summary>
        /// The languages data.
        /// </summary>
        private LanguageDTO _languagesData = new LanguageDTO();

        /// <summary>
        /// The instruction label.
        /// </summary>
        private CYVIVANLabel _instructionLabel;

        /// <summary>
        /// The selected language code
        /// </summary>
        private string _languageSelected = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageSelectionPage"/> class.
        /// </summary>
        public LanguageSelectionPage() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageSelectionPage"/> class.
        /// </summary>
        /// <param name="userLanguageList">The user language list.</param>
        public LanguageSelectionPage(LanguageDTO userLanguageList = null) : base(true, null)
        {
            // A null list means the page was opened from settings; a passed list means first-run
            // selection, and OnAppearing branches on whether Languages is null.
            this._languagesData = userLanguageList != null ? userLanguageList : new LanguageDTO(); 

            this._languagesListView = new ListView
            {
                Style = (Style)Application.Current.Resources["DarkBackgroundListView1RowStyle"],
                BackgroundColor = Color.Transparent
            };
            // Each row is a LanguageViewCell; the highlight is driven by LanguageModel.SetColors
            // rather than by the ListView's own selection.
            this._languagesListView.ItemTemplate = new DataTemplate(typeof(LanguageViewCell));

            double _mainLayouOutPadding = (double)Application.Current.Resources["MAIN_LAYOUT_PADDING"];
            this._actionButton = new CYVIVANButton
            {
                Style = (Style)Application.Current.Resources["primaryButtonStyle"],
                IsEnabled = false,
                Margin = new Thickness(_mainLayouOutPadding, 0, _mainLayouOutPadding, _mainLayouOutPadding)
            };

            this._instructionLabel = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["DarkBackgorundHeaderLabelStyle"],
                HeightRequest = Utilities.Constants.NUMBER_SIXTY
            };

            // check to see if we need to load the gradient background

            if (this._languagesData.Languages == null)
            {
                this.Content = LoadContent();

            }
            else {

                this.Content = SetGradientBackground(this.LoadContent(), Enums.GradientPosition.Start);
            }


        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected async override void OnAppearing()
        {
            // The page stays hidden behind the busy indicator until the list and button text are
            // ready, so empty controls are never shown.
            App.ShowBusyIndicator = true;

            this.IsVisible = false;

            base.OnAppearing();

            // Check to see if no languages data so we need to add the master page

            if (this._languagesData.Languages == null)
            {
                MasterPage.Instance.AddPageGradient();

                // Languages must be non-null before the service call fills it. If the load fails
                // and leaves it empty, the restart screen is shown before the Count read below.
                _languagesData.Languages = new List<LanguageModel>();

                this.BackgroundColor = Color.Transparent;

                // Load page resources

                Task[] loadPageTasks =
                {
                    GetResourceGroupsAsync(ResourceSectionGroup.LanguageSelectionGroup),
                    new LanguageService().GetSupportedLanguagesAsync(_languagesData)
                 };

                // Resource texts and the language list load in parallel; both must finish before
                // GetResourceValueByKey and the language count are used.
                await Task.WhenAll(loadPageTasks);

                await MasterPage.Instance.SetPageTitle(GetResourceValueByKey("ChangeLanguageTextKey"), null);

                // The "?." guards against the service setting Languages to null. A null count
                // makes the comparison false, so that case falls through to the restart screen.
                if (this._languagesData.ErrorCode == ErrorCodes.NoError && (this._languagesData.Languages?.Count > 0))
                {
                    this._instructionLabel.Text = GetResourceValueByKey("ChangeLanguageTextKey");
                    this._instructionLabel.IsVisible = false;

                    this._actionButton.Text = GetResourceValueByKey("UpdateButtonTextKey");
                }
                else
                {
                    
                    // A VHSRESOURCE_ERROR shows its own error group; any other failure, including
                    // an empty list, shows the restart group.
                    Application.Current.MainPage = new AppStaticPage(this._languagesData.ErrorCode == ErrorCodes.VHSRESOURCE_ERROR ? ErrorCodes.VHSRESOURCE_ERROR.ToString() : ResourceSectionGroup.RestartAppGroup, StringResources.Icon_Restart);
                    // Returning here leaves the busy indicator on and the page hidden, because
                    // MainPage has already been replaced.
                    return;
                }

            }
            else
            {
                // On first run the resource texts are not loaded yet, so fixed English strings are
                // used.
                this._actionButton.Text = LanguageSelectionPage.NEXT_BUTTON_TEXT;
                this._instructionLabel.IsVisible = true;
                this._instructionLabel.Text = LanguageSelectionPage.SELECT_LANGUAGE_TEXT;
            }
         
            // The list is sized to fit its rows exactly, for example 4 languages at a row height
            // of 60 gives 240. Convert.ToInt32 truncates a fractional row height.
            this._languagesListView.HeightRequest = this._languagesData.Languages.Count * Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]);

           // A fresh collection is built on every appearance because OnDisappearing clears
           // ItemsSource.
           this._languagesListView.ItemsSource = new ObservableCollection<LanguageModel>(this._languagesData.Languages);

            // Handlers are attached on every appearance and detached in OnDisappearing, so each
            // one fires once per tap.
            this._actionButton.Clicked += this.SaveButtonClicked;

            this._languagesListView.ItemTapped += OnSelect;

            this.IsVisible = true;

            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this._languagesListView.ItemsSource = null;
            this._actionButton.Clicked -= this.SaveButtonClicked;
            this._languagesListView.ItemTapped -= OnSelect;

        }

        /// <summary>
        /// Lays out children using the <paramref name="x" />, <paramref name="y" />, <paramref name="width" />, and <paramref name="height" /> parameters.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the stored screen rectangle is used whole, and the given bounds are
                // ignored. A missing preference falls back to NUMBER_ZERO.
                base.LayoutChildren(Preferences.Get(Constants.SCREEN_ANCHOR_X, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_ANCHOR_Y, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_WIDTH, Constants.NUMBER_ZERO),
                                    Preferences.Get(Constants.SCREEN_HEIGHT, Constants.NUMBER_ZERO));
            }
            else
            {
                // On phones the height comes from the layout pass, reduced by the stored top
                // safe-area inset.
                base.LayoutChildren(Preferences.Get(Constants.SCREEN_ANCHOR_X, Constants.NUMBER_ZERO),
                                                 Preferences.Get(Constants.SCREEN_ANCHOR_Y, Constants.NUMBER_ZERO),
                                                 Preferences.Get(Constants.SCREEN_WIDTH, Constants.NUMBER_ZERO),
                                                 height - Preferences.Get(Constants.SAFE_AREA_TOP_INSETS_PROPERTY_NAME, Constants.NUMBER_ZERO));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <returns></returns>
        Grid LoadContent()
        {
            // Row order is label, list, then button. The star row lets the list take the space
            // left between the two auto-sized rows.
            return new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},

                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height=GridLength.Auto}

                },
                Children = {
                    { this._instructionLabel, 0, 0 },
                    { this._languagesListView, 0, 1 },
                    { this._actionButton, 0, 2 }
                }
            };
        }

        /// <summary>
        /// Ons the select.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ItemTappedEventArgs"/> instance containing the event data.</param>
        void OnSelect(object sender, ItemTappedEventArgs e)
        {
            LanguageModel languageItem = e.Item as LanguageModel;

            // Earlier highlights are cleared only when the ListView already holds a selection; the
            // first tap has nothing to clear.
            if (_languagesListView.SelectedItem != null)
            {
                this._languagesData.Languages.ForEach(list =>
                {

                    list?.SetColors(false);


                });
            }
            
            // e.Item is cast with "as", so a tapped item that is not a LanguageModel would be null
            // here.
            languageItem.SetColors(true);
            // The save button stays disabled until this code is set, so SaveButtonClicked is never
            // reached with a null language.
            _languageSelected = languageItem.LanguageCode;
            // Enabled the Save button

            this._actionButton.IsEnabled = true;

        }


        /// <summary>
        /// Handles the Clicked event of the SaveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void SaveButtonClicked(object sender, EventArgs e)
        {
            // The count of stored texts for the chosen language decides whether a switch can go
            // ahead offline.
            // The button is disabled before checking and saving so repeated taps cannot start a
            // second save.
            this._actionButton.IsEnabled = false;
            var recordCount = await new ResourceService().CheckResourcesBasedOnLanguage(this._languageSelected);
            if (CheckInternetConnection() || recordCount > 0)
            { 
                BaseDTO _savePreferenceDTO = new BaseDTO();
                await new UserPreferencesService().SaveSelectedLanguageAsync(this._languageSelected, _savePreferenceDTO);
                if (_savePreferenceDTO.ErrorCode == ErrorCodes.NoError)
                {
                    // If the app resumed onto initialization, InitializationPage does a full sync,
                    // so no extra sync is started here.
                    if (App.LastPageBeforeSleep == StringResources.UrlInitializationPage)
                    {
                        // Don't synch during resume and preferences were changed because initilization will do full sync
                        Application.Current.MainPage = new InitializationPage(true);
                    }
                    else
                    {
                        if (CheckInternetConnection())
                        {
                            App.ShowBusyIndicator = true;
                            // The chosen language's resources and text translations are pulled
                            // before the pages show them.
                            _savePreferenceDTO = await SyncDataAsync(Enums.DataSyncFor.LocalizationResource, Pages.DashboardPage, Enums.ServiceSyncGroups.SyncFromServerGroup, true, null);
                            if (_savePreferenceDTO.ErrorCode == ErrorCodes.NoError)
                            {
                                _savePreferenceDTO = await SyncDataAsync(Enums.DataSyncFor.TextTranslations, Pages.DashboardPage, Enums.ServiceSyncGroups.SyncFromServerGroup, true, null);
                            }
                            App.ShowBusyIndicator = false;
                            if (_savePreferenceDTO.ErrorCode == ErrorCodes.NoError)
                            {
                                // The page record is removed from NavigationStack before the
                                // visible page is popped, keeping the two in step.
                                MasterPage.Instance.NavigationStack.Pop();
                                await MasterPage.Instance.PopPageAsync();
                                await MasterPage.Instance.RefreshMasterPageAsync();
                            }
                            else
                            {
                                // because HomePage refresh basic sync need to be done to get medication etc. 
                                //   so because of service down for application it exit application
                                Application.Current.MainPage = new AppStaticPage(ResourceSectionGroup.RestartAppGroup, StringResources.Icon_Restart);
                            }
                        }
                        else
                        {
                            // Changed language but no internet connection to sync so we use the resources that are in the database
                            //   This is because we check the resource records for that langauge during page load and it will incldue
                            //   default langauge resources from the invitation 2.0 
                            if (recordCount > 0)
                            {   
                                // When offline, the page is closed only if stored texts exist.
                                // recordCount is always above 0 here, because the outer check
                                // required either a connection or stored texts.
                                MasterPage.Instance.PopContentPage();
                                await MasterPage.Instance.RefreshMasterPageAsync();
                            }
                        }
                    }
                }
                else
                {
                    // If saving the preference fails, the restart screen is shown rather than
                    // continuing with the old language.
                    Application.Current.MainPage = new AppStaticPage(ResourceSectionGroup.RestartAppGroup, StringResources.Icon_Restart);
                }
            }
            else
            {
                // No preferences service updates as no internnet connection.
                if (App.LastPageBeforeSleep == StringResources.UrlInitializationPage)
                {
                    // If no internnet connection on app startup
                    Application.Current.MainPage = new AppStaticPage(ResourceSectionGroup.NoNetworkGroup, StringResources.Icon_NoInternetConnection);

                }
                else
                {
                    // An offline message is shown, and the page stays open so another language can
                    // be chosen.
                    await DisplayMessageAsync(StringResources.ARG_ERROR_NO_INTERNET_CONNECTION, true);
                    this._actionButton.IsEnabled = true;
                }
            }

        }


        #endregion

    }
}
