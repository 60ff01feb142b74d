using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// List of the messages of one conversation.
    /// </summary>
    public class CYVIVANChatListView : CYVIVANListView
    {
        public CYVIVANChatListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
