/*
 * Abstract base for content views whose texts come from a ResourceDTO looked up by a resource key.
 * Setting either ControlResources or ResourcesKey stores the value and calls InitialiseResoures.
 * That method acts only once the key is non-blank and the DTO holds resources; it then finds the
 * matching record and calls the subclass's ApplyResourceValue. Because both setters call it, the
 * two may be set in either order, and the second one applies. The class also offers layout helpers
 * for entries with icons and for a view with an overlaid image.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public abstract class CYVIVANBaseAdvanceContentView : ContentView
    {
        /// <summary>
        /// A public static field, so all controls share one IsValid property object that markup
        /// can find; TwoWay lets a bound view model read the result back.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CYVIVANBaseAdvanceContentView), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// The record matched by _resourceKey, which subclasses read in ApplyResourceValue; it is
        /// null when no record has that key.
        /// </summary>
        protected ResourceModel _resourceData;
        protected ResourceDTO _resourceDTO;
        protected string _resourceKey;

        #region Public Methods        
        public Grid CreateControlWithRightIcon(View cyvivanBindablePicker, Image dropDownImage = null)
        {
            Grid gridCotnrol = new Grid();
            gridCotnrol.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridCotnrol.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The view and the image share cell 0,0, so the image is drawn over the view rather
            // than beside it.
            gridCotnrol.Children.Add(cyvivanBindablePicker, 0, 0);

            if (dropDownImage != null)
                gridCotnrol.Children.Add(dropDownImage, 0, 0);

            return gridCotnrol;
        }
        public ResourceDTO ControlResources
        {
            set
            {
                _resourceDTO = value;
                InitialiseResoures();
            }
        }
        public string ResourcesKey
        {
            set
            {
                _resourceKey = value;
                InitialiseResoures();
            }
        }

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }
            set
            {
                SetValue(IsValidProperty, value);
            }
        }
        protected string GetResourceValueByKey(ResourceDTO _resourceData, string resourceKey)
        {
            if (_resourceData?.Resources?.Count > 0)
            {
                // Returns null when no record matches or its value is null, and an empty string
                // when there are no resources at all; a matched value is trimmed.
                return _resourceData.Resources.FirstOrDefault(x => x.ResourceKey == resourceKey)?.ResourceValue?.ToString().Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup, against the resources set through ControlResources.
        /// </summary>
        protected string GetResourceValueByKey(string resourceKey)
        {
            if (_resourceDTO?.Resources?.Count > 0)
            {
                return _resourceDTO.Resources.FirstOrDefault(x => x.ResourceKey == resourceKey)?.ResourceValue?.ToString().Trim();
            }
            return string.Empty;
        }

        protected StackLayout CreateEntryWithIconPlaceholder(CYVIVANEntry entry, string iconSource = null, Image validationImage = null, Image validationImage2 = null)
        {
            // The icon wrapper is built even without an icon, but it is added only when iconSource
            // is set. Otherwise the stack itself takes the 10-unit left padding, so the entry
            // keeps the same indent.
            ContentView view = new ContentView
            {
                Padding = new Thickness(10, 0, 0, 0),
                Content = new CYVIVANSvgImageView(iconSource, SVGImageSize.Small, SVGImageSize.Small, SvgImageColor.BlueColor)
            };

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                Spacing = GenericMethods.GetPlatformSpecificValue(0, 12, 0)
            };

            if (iconSource != null)
            {
                stackLayout.Children.Add(view);
                stackLayout.Children.Add(entry);
            }
            else
            {
                stackLayout.Padding = new Thickness(10, 0, 0, 0);
                stackLayout.Children.Add(entry);
            }

            // Validation images follow the entry on its right, in the order given.
            if (validationImage != null)
            {
                stackLayout.Children.Add(validationImage);
            }

            if (validationImage2 != null)
            {
                stackLayout.Children.Add(validationImage2);
            }

            return stackLayout;
        }

        #endregion

        #region Private Methods        
        protected ResourceModel GetResourceRecordByKey(ResourceDTO _resourceData, string resourceKey)
        {
            if (_resourceData?.Resources?.Count > 0)
            {
                return _resourceData.Resources.FirstOrDefault(x => x.ResourceKey == resourceKey);
            }
            return null;
        }
        /// <summary>
        /// Both setters call this. Nothing happens while the key is blank or the DTO has no
        /// resources, so a subclass's ApplyResourceValue runs only once both are in place.
        /// </summary>
        protected void InitialiseResoures()
        {
            if (!string.IsNullOrWhiteSpace(_resourceKey))
            {
                if (_resourceDTO?.Resources.Count > 0)
                {
                    _resourceData = GetResourceRecordByKey(_resourceDTO, _resourceKey);
                    ApplyResourceValue();
                }
            }
        }
        protected abstract void ApplyResourceValue();

        #endregion
    }
}
