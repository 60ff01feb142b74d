/*
 * Shows one medical record's care network as a scrolling page with four sections: a tappable row
 * that opens the medical record, an info block with the record name and last sync date, and a care
 * team list, each with a header where needed. The constructor builds an empty shell, and
 * OnAppearing fills it every time the page appears. OnAppearing hands the shared careNetworksModel
 * to the care network service. Afterwards it reads CareNetwork and CareTeamList from that same
 * object, so the render helpers must run after that call finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using TalmeDor.UK.Models;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ScrollView = Xamarin.Forms.ScrollView;
using TalmeDor.UK.Views.ViewCells;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.BusinessLogic;
using Xamarin.Forms.PlatformConfiguration;

namespace TalmeDor.UK
{
    public class CareNetworkPage : BaseContentPage
    {

        /// <summary>
        /// Root of the layout; its five rows are filled in OnAppearing, not in the constructor.
        /// </summary>
        private Grid _mainGrid;
        private CYVIVANListView _careTeamListView;
        /// <summary>
        /// Parsed once from the constructor argument and reused as the parameter when opening the
        /// medical record page.
        /// </summary>
        private int _medicalRecordId;

        private CareNetworksDTO careNetworksModel;


        public CareNetworkPage(string MedicalRecordId): base(true)
        {
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for text that
            // is not an integer.
            _medicalRecordId = Convert.ToInt32(MedicalRecordId);

            // Only the record id is set here; OnAppearing later reads CareNetwork and CareTeamList
            // back from this same object.
            careNetworksModel = new CareNetworksDTO()
            {
                CareNetwork = new CareNetworkModel
                {
                    MedicalRecordId = _medicalRecordId
                }
            };

       

            // The five auto-height rows take, in order, the record header, the medical record row,
            // the info block, the care team header and the list.
            this._mainGrid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["defaultGridStyle"],

                RowDefinitions =
                {
                    new RowDefinition {Height=GridLength.Auto},
                    new RowDefinition {Height=GridLength.Auto},
                    new RowDefinition {Height=GridLength.Auto},
                    new RowDefinition {Height=GridLength.Auto},
                    new RowDefinition {Height=GridLength.Auto}

                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }

            };

 
            // RecycleElement reuses cells while scrolling, so CareTeamViewCell has to refresh its
            // contents from each new binding context.
            this._careTeamListView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["ListView2RowStyle"],
                ItemTemplate = new Xamarin.Forms.DataTemplate(typeof(CareTeamViewCell)),

            };

            _careTeamListView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);


            // The grid sits in a ScrollView so the stacked sections can scroll together when they
            // are taller than the screen.
            base.Content = new ScrollView
            {
                Content = this._mainGrid
            };



        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var baseService = new BaseService();
            var cultureInfoTask = baseService.GetCultureInfoAsync();

            // The three loads run at the same time, and all must finish before any view is built,
            // because the views need both the resource texts and the record data.
            await Task.WhenAll(
                GetResourceGroupsAsync(new string[] { "CareNetworksGroup"}),
                cultureInfoTask,
                new CareNetworksService().GetCareNetworkAsync(careNetworksModel)

                );

            if(careNetworksModel.CareNetwork != null)
            {
                // The title changes only when CareNetwork is present; otherwise the previous title
                // stays.
                await MasterPage.Instance.SetPageTitle(careNetworksModel.CareNetwork.MedicalRecordHeader);
            }

            // An empty list is treated like a missing one, so ItemsSource becomes null rather than
            // an empty collection.
            if(careNetworksModel.CareTeamList != null && careNetworksModel.CareTeamList.Any())
            {
                _careTeamListView.ItemsSource = careNetworksModel.CareTeamList;
            }
            else
            {
                _careTeamListView.ItemsSource = null;
            }

            

            // Medical Records
            var medicalRecordsView = RenderMedicalRecordView();

            // Info
            var infoView = RenderInfoView();

            // OnAppearing runs again whenever the page reappears. Clearing first lets each run
            // rebuild the layout instead of stacking duplicate children; the same list view is
            // then added again.
            _mainGrid.Children.Clear();

            _mainGrid.Children.Add(
                new DashboardListHeaderView(GetResourceValueByKey("CareNetworkMedicalRecordHeaderKey")),
                0, 0
                );

            _mainGrid.Children.Add(medicalRecordsView, 0, 1);

            _mainGrid.Children.Add(infoView, 0, 2);

            _mainGrid.Children.Add(
                new DashboardListHeaderView(GetResourceValueByKey("CareNetworkCareTeamListHeaderKey")),
                0, 3
                );


            _mainGrid.Children.Add(_careTeamListView, 0, 4);


            // This method clears the busy indicator but never sets it. The tap handler below sets
            // it before pushing the next page.
            App.ShowBusyIndicator = false;



        }


        

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        private View RenderInfoView()
        {
            // The auto first column gives the icon only its own width, and the star column gives
            // the first text the rest. The background colour is read from the app resources as a
            // hex string.
            var infoGrid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["ListItemGridStyle"],
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                RowDefinitions =
                {
                    new RowDefinition { Height= new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height=new GridLength(1, GridUnitType.Auto)},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width=new GridLength(1,GridUnitType.Auto)},
                    new ColumnDefinition {Width=new GridLength(1, GridUnitType.Star)},
                }
            };

            var infoImg = new CYVIVANSvgImageView("info_icon.svg", Utilities.Enums.SVGImageSize.Small, Utilities.Enums.SVGImageSize.Small, Utilities.Enums.SvgImageColor.PrimaryText)
            {
                Margin = new Thickness(0,5,5,5),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            // The resource text is a format string. Its {0} receives the record header here, and
            // the formatted sync date in the next label.
            var infoLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundPrimarySmallLeftLabelStyle"],
                Text = String.Format(GetResourceValueByKey("CareNetworkInfoText1key"), careNetworksModel.CareNetwork.MedicalRecordHeader),
            };


            var syncInfoLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["LightBackgroundPrimarySmallLeftLabelStyle"],
                Text = String.Format(GetResourceValueByKey("CareNetworkInfoText2key"), careNetworksModel.CareNetwork.FormattedDate),
            };

            infoGrid.Children.Add(infoImg, 0, 0);
            infoGrid.Children.Add(infoLabel, 1, 0);
            // The sync line starts in column 0 of row 1 and spans both columns below, so it also
            // runs under the icon.
            infoGrid.Children.Add(syncInfoLabel, 0, 1);

            Grid.SetColumnSpan(syncInfoLabel, 2);

            return infoGrid;

        }


        private View RenderMedicalRecordView()
        {

            // Star sizing splits the width 1:2. For example, a 300-point-wide grid gives the
            // labels 100 and the arrow column 200. The two star rows share the height equally.
            var medicalRecordsViewGrid = new Grid
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["ListItemGridStyle"],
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
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(2, GridUnitType.Star)
                    }
                }
            };

            var medicalRecordHeaderLabel = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftTitle2RowStyle"],
                 Text = GetResourceValueByKey("CareNetworkViewMedicalRecordLabelKey"),
            };
            medicalRecordsViewGrid.Children.Add(medicalRecordHeaderLabel, 0, 0);

            var medicalRecordSubHeader = new CYVIVANLabel
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["listItemLeftSubTitle2RowStyle"],
                Text = String.Format(GetResourceValueByKey("CareNetworkLastSyncedLabelKey"), careNetworksModel.CareNetwork.FormattedDate),
            };
            medicalRecordsViewGrid.Children.Add(medicalRecordSubHeader, 0, 1);

            // End alignment on both axes puts the arrow in the bottom-right corner of the right
            // column, which spans both rows.
            var nextArrowImage = new CYVIVANSvgImageView(
                                               "TalmeDor.UK.Images.MoreNav_WhiteBack.svg",
                                                Utilities.Enums.SVGImageSize.Small, 
                                                Utilities.Enums.SVGImageSize.Small,
                                                Utilities.Enums.SvgImageColor.PrimaryText)
                                             {
                                                Margin = new Thickness(0, 10, 10, 10),
                                                HorizontalOptions = LayoutOptions.End,
                                                VerticalOptions = LayoutOptions.End
                                             };

            medicalRecordsViewGrid.Children.Add(nextArrowImage, 1, 0);
            Grid.SetRowSpan(nextArrowImage, 2);

            // The tap is attached to the whole grid, so tapping a label or the arrow both open the
            // record. Each render makes a new grid and recognizer, so handlers never pile up on
            // one view.
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += RenderMedicalRecordViewClicked;
            medicalRecordsViewGrid.GestureRecognizers.Add(gestureRecognizer);



            return medicalRecordsViewGrid;

        }

        private async void RenderMedicalRecordViewClicked(object sender, EventArgs e)
        {
            // The indicator stays on here; every page in these files turns it off at the end of
            // its OnAppearing.
            App.ShowBusyIndicator = true;

            var masterPage = MasterPage.Instance;
            // The record id is turned back into a string, and GenerateParamAsync wraps it into the
            // navigation parameter for menu key M48.
            var param = await new Utilities.GenericMethods().GenerateParamAsync(new string[] { Convert.ToString(_medicalRecordId) });
            await masterPage.PushPageByMenuKeyAsync("M48", param);
        }






    }
}
