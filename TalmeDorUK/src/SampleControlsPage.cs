/*
 * Builds a sample form from the custom entry, numeric, picker and date controls, plus a Save
 * button, stacked in a scrolling layout. The constructor only creates and places the controls.
 * Their text arrives later: OnAppearing loads four resource groups and assigns the same
 * _resourceData to every control, so no localised text shows before the page appears. Save runs
 * the inherited form check.
 */
using System;
using System.Linq;
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class SampleControlsPage : BaseContentPage
    {
        private readonly CYVIVANAdvanceEntry _nameEntryControl;
        private readonly CYVIVANAdvanceEntry _loginEntryControl;
        private readonly CYVIVANAdvanceNumericEntry _phoneNumberNumericControl;
        private readonly CYVIVANAdvanceEntry _emailEntryControl;
        private readonly AdvanceCYVIVANBindablePicker _genderPicker;
        private readonly Button _saveButton;
        private readonly CYVIVANAdvanceDateTimeControl _datePicker;

        public SampleControlsPage() : base(true)
        {
            // Each control gets only a resource key here; that key is looked up in
            // ControlResources, which is assigned in OnAppearing.
            _nameEntryControl = new CYVIVANAdvanceEntry { ResourcesKey = "NameKey" };
            _loginEntryControl = new CYVIVANAdvanceEntry { ResourcesKey = "NameKey", IsBoxEntryWithIcon = true };
            _phoneNumberNumericControl = new CYVIVANAdvanceNumericEntry { ResourcesKey = "PhoneNumberKey", IsMaskedFormate = true };
            _emailEntryControl = new CYVIVANAdvanceEntry { ResourcesKey = "EmailKey" };
            _genderPicker = new AdvanceCYVIVANBindablePicker { ResourcesKey = "GenderKey" };
            _datePicker = new CYVIVANAdvanceDateTimeControl { ResourcesKey = "DateOfBirthKey", ControlType = DateTimeType.Date };
            _saveButton = new Button { Text = "Save", VerticalOptions = LayoutOptions.End };

            this.Content = new ScrollView { Content = new StackLayout { Margin = new Thickness(15), VerticalOptions = LayoutOptions.StartAndExpand, Children = { _nameEntryControl, _loginEntryControl, _phoneNumberNumericControl, _emailEntryControl, _genderPicker, _datePicker, _saveButton } } };
            _saveButton.Clicked += _saveButton_Clicked;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This await must finish before the assignments below, because they read _resourceData
            // as filled by this call; GenderGroup is loaded here so the picker items can be found.
            await GetResourceGroupsAsync(new[] { "SampleControlsGroup", "ProfileGroup", "GenderGroup", "CommonGroup" });
            _nameEntryControl.ControlResources = _resourceData;
            _phoneNumberNumericControl.ControlResources = _resourceData;
            _emailEntryControl.ControlResources = _resourceData;
            _loginEntryControl.ControlResources = _resourceData;
            _genderPicker.ControlResources = _resourceData;
            _datePicker.ControlResources = _resourceData;
            // Picker items are built from the loaded resources whose group is GenderGroup, so an
            // empty group gives an empty picker.
            _genderPicker.ItemSource = Options(_resourceData.Resources.Where(x => x.ResourceGroup == "GenderGroup").ToList(), 0L, "", true);

            App.ShowBusyIndicator = false;
        }

        private async void _saveButton_Clicked(object sender, EventArgs e)
        {
            IsFormValid();
        }
    }
}
