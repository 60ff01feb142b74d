/*
 * Declares async calls to build a dashboard view from a setting model and to refresh a given view
 * for a Pages value, returning a bool.
 */
using TalmeDor.UK.Models;
using static TalmeDor.UK.Utilities.Enums;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public interface IDashboardViewManager
    {
        Task<View> RenderViewAsync(DashboardSettingModel setting);
        Task<bool> RefreshViewAsync(View viewToBeRefreshed, Pages syncFrom);
    }
}
