using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// List view whose scrolling can be switched off, for short lists shown inside a scrolling
    /// page (such as the dashboard tiles).
    /// </summary>
    public class CYVIVANListView : ListView
    {
        public static readonly BindableProperty IsScrollEnabledProperty = BindableProperty.Create(nameof(IsScrollEnabled), typeof(bool), typeof(CYVIVANListView), true);

        public CYVIVANListView()
        {
        }

        public CYVIVANListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }

        public bool IsScrollEnabled
        {
            get { return (bool)GetValue(IsScrollEnabledProperty); }
            set { SetValue(IsScrollEnabledProperty, value); }
        }
    }
}
