/*
 * Declares a control that renders a view from a ControlModel and reports its name with a single
 * value or with a list of values.
 */
using TalmeDor.UK.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public interface IDynamicPageControl
    {
        View RenderControl(ControlModel control);
        KeyValuePair<string, string> GetControlNameAndValue();
        KeyValuePair<string, List<string>> GetControlNameAndValues();
    }
}
