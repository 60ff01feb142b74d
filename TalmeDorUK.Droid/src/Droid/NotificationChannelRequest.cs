/*
 * Holds the settings for creating an Android notification channel. Its defaults are
 * NotificationCenter's default channel id, the name "General", default importance and secret
 * lock-screen visibility; the other properties start unset.
 */
using Android.App;
using Android.Graphics;

namespace TalmeDor.UK.Droid
{
    public class NotificationChannelRequest
    {
        public string Id { get; set; } = NotificationCenter.DefaultChannelId;
        public string Name { get; set; } = "General";
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; } = NotificationImportance.Default;
        public string Group { get; set; }
        public Color LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; } = NotificationVisibility.Secret;
        public string Sound { get; set; }
    }
}
