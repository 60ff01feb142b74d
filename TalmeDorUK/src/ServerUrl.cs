/*
 * Shows a setup page where the user enters a server URL, client id and client secret, each
 * prefilled from the values last saved in Preferences. Continue checks the three fields in order
 * and stops with an alert at the first blank one. It then saves the trimmed values through
 * UserPreferencesService. Only when the DTO comes back with NoError are the same values written to
 * Preferences and the app moved on to InitializationPage; otherwise the busy indicator is cleared
 * and a failure alert is shown. The optional message appears in red below the button.
 */
using System;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class ServerUrl : BaseContentPage
    {
        public ServerUrl(string message = "") : base(true)
        {
            // This page comes before any style is loaded, and the button colour below needs one.
            if (Application.Current.Resources == null || Application.Current.Resources.Count == 0)
            {
                Application.Current.Resources = new AppCustomStyle().LoadCustomStyle();
            }
            // Both credential fields mask their text. The Preferences keys read here are the same
            // ones written after a successful save, so a return visit shows the last accepted
            // values.
            Entry clientID = new CYVIVANEntry()
            {
                Text = Preferences.Get("ClientId", "YOUR_CLIENT_ID"),
                Placeholder = "Enter Client Id",
                IsPassword = true
            };
            Entry clientSecret = new CYVIVANEntry()
            {
                Text = Preferences.Get("ClientSecret", "YOUR_CLIENT_SECRET"),
                Placeholder = "Enter Client Secret",
                IsPassword = true
            };
            Entry baseUrlEntry = new CYVIVANEntry()
            {
                Text = Preferences.Get("TempUrl", "https://portal.example/"),
                Placeholder = "Enter server Url"
            };
            Button continueButton = new CYVIVANButton()
            {
                HeightRequest = GenericMethods.GetPlatformSpecificValue(45, 45, 78.75),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 2,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(CYVIVANLabel)),
                HorizontalContentAlignment = TextAlignment.Center,
                VerticalContentAlignment = TextAlignment.Center,
                BorderColor = Color.Transparent,
                TextColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                BackgroundColor = Color.FromHex("#0b9dc0"),
                Margin = new Thickness(0, 10),
                Text = "Continue"
            };

            // The handler closes over the three local entries, so it reads their current text at
            // click time rather than the prefilled values.
            continueButton.Clicked += async (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(baseUrlEntry.Text))
                {
                    await DisplayAlert("CHMix", "Server Url is required", "OK"); return;
                }

                if (string.IsNullOrWhiteSpace(clientID.Text))
                {
                    await DisplayAlert("CHMix", "Client Id is required", "OK"); return;
                }

                if (string.IsNullOrWhiteSpace(clientSecret.Text))
                {
                    await DisplayAlert("CHMix", "Client Secret is required", "OK"); return;
                }

                App.ShowBusyIndicator = true;
                UserPreferencesService userPreferencesService = new UserPreferencesService();
                // The three values are trimmed before saving, and the same trimmed text is written
                // to Preferences below, so both stores hold identical values.
                UserPreferencesDTO userPreferencesDTO = new UserPreferencesDTO()
                {
                    Preferences = new System.Collections.Generic.List<UserPreferencesModel> { new UserPreferencesModel {
                    Key = "TempUrl",
                    Value = baseUrlEntry.Text.Trim()
                    },new UserPreferencesModel {
                    Key = "ClientId",
                    Value = clientID.Text.Trim()
                    },new UserPreferencesModel {
                    Key = "ClientSecret",
                    Value = clientSecret.Text.Trim()
                } }
                };

                new UserPreferencesService().SaveUserPreferences(userPreferencesDTO);
                // SaveUserPreferences reports its outcome through ErrorCode on the DTO passed in,
                // so this check must come after that call.
                if (userPreferencesDTO.ErrorCode == ErrorCodes.NoError)
                {
                    Preferences.Set("TempUrl", baseUrlEntry.Text.Trim());
                    Preferences.Set("ClientId", clientID.Text.Trim());
                    Preferences.Set("ClientSecret", clientSecret.Text.Trim());
                    // The page swap is queued onto the main thread. The busy indicator is left on
                    // here because the whole page is replaced.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new InitializationPage(false);
                    });
                }
                else
                {
                    // Clearing the busy indicator on failure leaves the user on this page with the
                    // entered values intact, so they can retry.
                    App.ShowBusyIndicator = false; await DisplayAlert("CHMix", "Could not save.", "OK");
                }
            };

            Content = new ScrollView
            {
                Padding = new Thickness(0, 30, 0, 0),
                Content = new StackLayout { Padding = new Thickness(10, GenericMethods.GetPlatformSpecificValue(20, 00, 0), 10, 0), Children = { new ContentView { Padding = new Thickness(0, 20), Content = new Image { Source = "Login_Logo.png" } }, new Label { Text = "Enter server Url" }, baseUrlEntry, new Label { Text = "Enter Client Id" }, clientID, new Label { Text = "Enter Client Secret" }, clientSecret, continueButton, new Label { Text = message , TextColor = Color.Red , HorizontalOptions = LayoutOptions.CenterAndExpand , HorizontalTextAlignment = TextAlignment.Center} } }
            };
        }
    }
}
