/*
 * Builds a page at runtime from a control description fetched by page key, then posts the values
 * the user enters and can navigate on. Each time the page appears it asks DynamicPageService for a
 * ControlDTO, clears the layout and renders one view per described control through
 * CreateControlInstance and RenderControl. Input controls are gathered into a dictionary that
 * every button's click handler closes over. A click runs ValidateForm and then, by the button's
 * command type, posts the gathered values, pushes another page by menu key, or does both. On
 * Android the soft-input mode is set to resize while the page is shown and back to pan when it
 * disappears.
 */
using Acr.UserDialogs;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace TalmeDor.UK
{
    public class DynamicPage : BaseContentPage
    {
        /// <summary>
        /// Stays null until a successful load in OnAppearing, and is sent as PageId with posted
        /// data.
        /// </summary>
        private string _pageId;
        private string _pageKey;

        private StackLayout _pageLayout;

        /// <summary>
        /// Only the empty scroll view and stack layout are built here; the controls are added in
        /// OnAppearing, so the page has no content until data arrives.
        /// </summary>
        public DynamicPage(string pageKey)
            : base(true)
        {
            this._pageKey = pageKey;

            this._pageLayout = new StackLayout()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultLayoutStyle"],
                Padding = new Thickness(5, 20, 5, 5)
            };

            this.Content = new ScrollView() { Content = this._pageLayout };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The page is hidden while it is fetched and rebuilt, and is shown again at the end
            // whether or not the load succeeded.
            this.IsVisible = false;

            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            App.ShowBusyIndicator = true;

            // This runs on every appearance, so coming back to the page rebuilds all controls and
            // drops values already entered.
            ControlDTO controlData = await new DynamicPageService().GetDynamicPageContentAsync(this._pageKey, App.HttpClientInstance);

            App.ShowBusyIndicator = false;

            // The layout is cleared even when the fetch reports an error, which leaves an empty
            // page in that case.
            this._pageLayout.Children.Clear();

            if (controlData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                this._pageId = controlData.PageId;

                await MasterPage.Instance.SetPageTitle(controlData.PageTitle);

                this.AddControlsInLayout(controlData);

                this._pageLayout.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["LightBackgroundHighlightColor"].ToString());
            }

            this.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }

        /// <summary>
        /// The x, y and width passed in are ignored in favour of stored preferences, and a missing
        /// key yields 0.0. On phones the height is the passed height minus the stored top inset,
        /// for example 800 - 44 = 756.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                base.LayoutChildren(Xamarin.Essentials.Preferences.Get("ScreenAnchorX", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenAnchorY", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                base.LayoutChildren(Xamarin.Essentials.Preferences.Get("ScreenAnchorX", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenAnchorY", 0.0),
                                    Xamarin.Essentials.Preferences.Get("ScreenWidth", 0.0),
                                    height - Xamarin.Essentials.Preferences.Get("SafeAreaTopInsetProp", 0.0));
            }
        }

        private void AddControlsInLayout(ControlDTO controls)
        {
            
            // Keyed by control instance. Each value is the parsed control type, which
            // ServiceButtonClickedAsync uses to tell Boolset controls apart.
            Dictionary<IDynamicPageControl, Enums.DynamicControls> dynamicControls = new Dictionary<IDynamicPageControl, Enums.DynamicControls>();

            foreach (ControlModel item in controls.Controls)
            {
                // The ControlType string is converted to the enum so the branches below can choose
                // how the control is handled.
                Enums.DynamicControls Control = item.ControlType.ToEnum<Enums.DynamicControls>(true);

                IDynamicPageControl dynamicControl = this.CreateControlInstance(item);

                // If CreateControlInstance returns null, the item is skipped entirely and nothing
                // is rendered for it.
                if (dynamicControl != null)
                {
                    View view = dynamicControl.RenderControl(item);

                    // Buttons are never added to dynamicControls, so no button contributes a value
                    // to posted data.
                    if (Control == Enums.DynamicControls.Button)
                    { 
                        // The cast assumes RenderControl returns a CYVIVANButton for this control
                        // type.
                        CYVIVANButton btn = (CYVIVANButton)view;
                        // The handler captures the dictionary by reference. Because the loop keeps
                        // filling it, a click sees every input control, including those placed
                        // after the button.
                        btn.Clicked += async (sender, args) =>
                        {
                            App.ShowBusyIndicator = true;

                            // When validation fails, nothing is posted and no navigation happens.
                            // The busy indicator is still cleared at the end of the handler.
                            if (this.ValidateForm())
                            {
                                switch (btn.CommandType)
                                {
                                    case Enums.DButtonCommandType.Service:
                                        // CreatedBy and LastModifiedBy fill the alertHeading and
                                        // alertOk parameters, so they become the heading and
                                        // button text of the alert shown after posting.
                                        await this.ServiceButtonClickedAsync(dynamicControls, 
                                            controls.CreatedBy, 
                                            controls.LastModifiedBy);

                                        break;

                                    case Enums.DButtonCommandType.Page:
                                        await PageButtonClickedAsync((string)btn.CommandParameter);

                                        break;

                                    // The post is awaited first and navigation follows, whatever
                                    // result the post reported, unless the post returned early on
                                    // cancellation.
                                    case Enums.DButtonCommandType.ServiceAndPage:
                                        await this.ServiceButtonClickedAsync(dynamicControls, 
                                            controls.CreatedBy, 
                                            controls.LastModifiedBy);

                                        await PageButtonClickedAsync((string)btn.CommandParameter);

                                        break;

                                    // Default behaves the same as ServiceAndPage.
                                    case Enums.DButtonCommandType.Default:
                                        await this.ServiceButtonClickedAsync(dynamicControls, 
                                            controls.CreatedBy, 
                                            controls.LastModifiedBy);

                                        await PageButtonClickedAsync((string)btn.CommandParameter);

                                        break;

                                    default:
                                        break;
                                }
                            }

                            App.ShowBusyIndicator = false;
                        };
                    }
                    else if (Control != Enums.DynamicControls.Label
                            && Control != Enums.DynamicControls.RichText)
                    {
                        // Labels and rich text are left out, so they never produce posted values.
                        dynamicControls.Add(dynamicControl, Control);
                    }

                    // Every rendered view, buttons included, is added in the order of the
                    // description.
                    this._pageLayout.Children.Add(view);
                }
            }
            
        }

        /// <summary>
        /// Checks each CYVIVANStackLayout wrapper in page order and stops at the first invalid
        /// one, focusing its first child; other child views are not checked.
        /// </summary>
        private bool ValidateForm()
        {
            bool isValid = true;
            foreach (View cyvivanStackLayout in this._pageLayout.Children)
            {
                if (cyvivanStackLayout as CYVIVANStackLayout != null)
                {
                    // isValid only reflects the current wrapper. Because the loop returns at the
                    // first invalid one, reaching the end means all wrappers were valid, or that
                    // there were none, which gives true.
                    isValid = !((CYVIVANStackLayout)cyvivanStackLayout).IsNotValid;
                    if (isValid == false)
                    {
                        // Radio-list and check-box-list children are focused through their own
                        // types, and any other first child through View.Focus.
                        if (((CYVIVANStackLayout)cyvivanStackLayout).Children[0] is CYVIVANRadioTextList)
                        {
                            (((CYVIVANStackLayout)cyvivanStackLayout).Children[0] as CYVIVANRadioTextList).Focus();
                        }
                        else if (((CYVIVANStackLayout)cyvivanStackLayout).Children[0] is CYVIVANCheckBoxList)
                        {
                            (((CYVIVANStackLayout)cyvivanStackLayout).Children[0] as CYVIVANCheckBoxList).Focus();
                        }
                        else
                        {
                            ((CYVIVANStackLayout)cyvivanStackLayout).Children[0].Focus();
                        }
                        return isValid;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// A null, empty or whitespace command parameter leads to no navigation; the busy indicator
        /// is only toggled.
        /// </summary>
        private async static Task PageButtonClickedAsync(string commandParam)
        {
            App.ShowBusyIndicator = true;

            if (!string.IsNullOrWhiteSpace(commandParam))
            {
                await MasterPage.Instance.PushPageByMenuKeyAsync(commandParam);
            }

            App.ShowBusyIndicator = false;
        }

        private async Task ServiceButtonClickedAsync(Dictionary<IDynamicPageControl, Enums.DynamicControls> dynamicControls, string alertHeading, string alertOk)
        {
            // Boolset controls report a name with a list of values, and all other collected
            // controls report one name/value pair.
            List<KeyValuePair<string, List<string>>> multicheckList = dynamicControls.Where(d => d.Value == Enums.DynamicControls.Boolset).Select(d => d.Key.GetControlNameAndValues()).ToList();
            List<KeyValuePair<string, string>> dataList = dynamicControls.Where(d => d.Value != Enums.DynamicControls.Boolset).Select(d => d.Key.GetControlNameAndValue()).ToList();

            if (multicheckList != null && multicheckList.Count > 0)
            {
                for (int i = 0; i < multicheckList.Count; i++)
                {
                    // The multiple values are joined with "|" into a single string, for example
                    // ["A","B"] becomes "A|B", so they fit the same string dictionary.
                    dataList.Add(new KeyValuePair<string, string>(multicheckList[i].Key.ToString(), string.Join("|", multicheckList[i].Value)));
                }
            }

            BaseDTO result = new BaseDTO();
            // ToDictionary throws ArgumentException if two controls report the same name.
            MobilePageDataModel saveData = new MobilePageDataModel
            {
                PageId = this._pageId,
                PageKey = this._pageKey,
                PageData = dataList.ToDictionary(x => x.Key, x => x.Value)
            };

            // With no values, nothing is posted and result is still the freshly created BaseDTO,
            // so its initial ErrorCode decides which alert follows.
            if (saveData.PageData.Count > 0)
            {
                App.ShowBusyIndicator = true;

                // The service writes its outcome into result in place rather than returning it.
                await new DynamicPageService().PostDynamicPageDataToServerAsync(result, saveData, App.HttpClientInstance, _cancellationTokenSourceInstance.Token);

                App.ShowBusyIndicator = false;

                if (result.ErrorCode != Enums.ErrorCodes.NoError)
                {
                    // Error results go through the base class's handling. If that cancels the
                    // page's token source, the method returns without showing any alert.
                    await base.ExecuteTaskResultAsync(result, Enums.Pages.DynamicPage, Enums.DataSyncFor.PostDynamicPageData, Enums.ServiceSyncGroups.Sync);

                    if (_cancellationTokenSourceInstance.IsCancellationRequested)
                    {
                        App.ShowBusyIndicator = false;

                        return;
                    }
                }
            }

            if (result.ErrorCode == Enums.ErrorCodes.NoError)
            {
                await base.DisplayAlert(alertHeading, "Data successfully sent to the server", alertOk);
            }
            else
            {
                // On failure the alert shows the error code's enum name as the message.
                await base.DisplayAlert(alertHeading, result.ErrorCode.ToString(), alertOk);
            }
        }

    }
}
