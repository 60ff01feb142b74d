/*
 * Native Android checkbox whose button image is a state list of two SVG icons, one for checked and
 * one for unchecked, with padding scaled to screen density. Every constructor ends in
 * DrawCheckBox. Dispose raises a flag that makes any later DrawCheckBox call return at once.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Util;
using Android.Views;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Droid;

namespace TalmeDor.UK.Droid
{
    public class CYVIVANCheckbox : CheckBox
    {
        const string _FILE_NAME = "CYVIVANCheckbox";
        /// <summary>
        /// Set by Dispose; DrawCheckBox checks it before touching any resources.
        /// </summary>
        bool _isDispose = false;

        public CYVIVANCheckbox(Context context) : base(context)
        {
            Init(null);
        }
        public CYVIVANCheckbox(Context context, IAttributeSet attrs, Xamarin.Forms.Color color, int defaultRadius, int border, int defaultSize) : base(context, attrs)
        {
            Init(attrs, defaultRadius, border, defaultSize);
        }
        public CYVIVANCheckbox(Context context, IAttributeSet attrs, CYVIVANCheckBox element) : base(context, attrs)
        {
            this.Init(attrs, element.DefaultRadius, element.DefaultBorder, element.DefaultSize);
        }
        void Init(IAttributeSet attrs, int defaultRadius, int border, int defaultSize)
        {
            this.DrawCheckBox();
        }
        void Init(IAttributeSet attrs)
        {
            this.DrawCheckBox();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the state list drawable on managed disposal.
                this.SetButtonDrawable(null);

            }
            this._isDispose = true;
            base.Dispose(disposing);
        }
        void DrawCheckBox()
        {
            try
            {
                if (this._isDispose)
                {
                    return;
                }
                var imageHelper = new SVGImageHelper();
                var density = imageHelper.GetDisplayDensity();
                // Both icons are requested at 150 by 150, with the display density taken from the
                // helper.
                var btnChecked = imageHelper.GetImageDrawable("TalmeDor.UK.Images.CheckBox_Checked_Icon.svg", (int)150, (int)150, density);
                var btnUnChecked = imageHelper.GetImageDrawable("TalmeDor.UK.Images.CheckBox_Unchecked_Icon.svg", (int)150, (int)150, density);
                var states = new StateListDrawable();
                // A negated attribute id matches when that state is absent. So this entry serves
                // every unchecked state, and the next one serves every checked state.
                states.AddState(new[] { -Android.Resource.Attribute.StateChecked }, btnUnChecked);
                states.AddState(new[] { Android.Resource.Attribute.StateChecked }, btnChecked);
                this.SetButtonDrawable(states);

                float px = this.Resources.DisplayMetrics.Density;
                // Converts dp to pixels with rounding. At density 2.625, 18 dp gives (int)47.75 =
                // 47 px and 13.33 dp gives (int)35.49 = 35 px, so the left padding is the largest.
                int dp18_px = (int)(18 * px + 0.5f);
                int dp13_20_px = (int)(13.33f * px + 0.5f);
                this.SetPadding(dp18_px, dp13_20_px, dp13_20_px, dp13_20_px);
                this.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;


            }
            catch (Exception ex)
            {
                // Failures are logged under this file name and method, and then the view is
                // invalidated.
                var _baseService = new BaseService();
                _baseService.LogErrors(_FILE_NAME + ".DrawCheckBox()", ex);
                this.Invalidate();
            }
        }
    }
}
