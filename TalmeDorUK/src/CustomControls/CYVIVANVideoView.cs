/*
 * Carries a video call's inputs and state between a page and the code that runs the call. Room and
 * Token are plain values, four bindable flags carry the user's choices, and VideoCallState is
 * changed directly. Subscribers then learn of the change only when InvokeStatusChanged is called.
 */
using System;
using Xamarin.Forms;
using static TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Video call surface: the page sets the room and token and flips the join, mute, video and
    /// speaker flags; the platform renderer acts on them and reports the call state back through
    /// OnVideoCallStatusChanged.
    /// </summary>
    public class CYVIVANVideoView : View
    {
        #region Bindable Properties
        /// <summary>
        /// Join and mute start false, while the video and speaker flags on the next lines start
        /// true.
        /// </summary>
        public static readonly BindableProperty IsCallJoinButtonClickedProperty = BindableProperty.Create(nameof(IsCallJoinButtonClicked), typeof(bool), typeof(CYVIVANVideoView), false);
        public static readonly BindableProperty IsMuteButtonClickedProperty = BindableProperty.Create(nameof(IsMuteButtonClicked), typeof(bool), typeof(CYVIVANVideoView), false);
        public static readonly BindableProperty IsVideoEnabledProperty = BindableProperty.Create(nameof(IsVideoEnabled), typeof(bool), typeof(CYVIVANVideoView), true);
        public static readonly BindableProperty IsSpearkerOnProperty = BindableProperty.Create(nameof(IsSpearkerOn), typeof(bool), typeof(CYVIVANVideoView), true);
        #endregion

        /// <summary>
        /// Raised by the renderer after VideoCallState changes.
        /// </summary>
        public event EventHandler OnVideoCallStatusChanged;

        #region Properties
        /// <summary>
        /// Room, Token and VideoCallState are not bindable, so setting them raises no property
        /// change.
        /// </summary>
        public string Room { get; set; }

        public string Token { get; set; }

        public VidyoConnectorState VideoCallState { get; set; }

        public bool IsCallJoinButtonClicked
        {
            get { return (bool)GetValue(IsCallJoinButtonClickedProperty); }
            set { SetValue(IsCallJoinButtonClickedProperty, value); }
        }

        public bool IsMuteButtonClicked
        {
            get { return (bool)GetValue(IsMuteButtonClickedProperty); }
            set { SetValue(IsMuteButtonClickedProperty, value); }
        }

        public bool IsVideoEnabled
        {
            get { return (bool)GetValue(IsVideoEnabledProperty); }
            set { SetValue(IsVideoEnabledProperty, value); }
        }

        public bool IsSpearkerOn
        {
            get { return (bool)GetValue(IsSpearkerOnProperty); }
            set { SetValue(IsSpearkerOnProperty, value); }
        }
        #endregion

        /// <summary>
        /// The event's sender is the videoView argument rather than this instance, so subscribers
        /// see whichever view the caller passes. With no subscribers, the null-conditional invoke
        /// does nothing.
        /// </summary>
        public void InvokeStatusChanged(CYVIVANVideoView videoView)
        {
            OnVideoCallStatusChanged?.Invoke(videoView, EventArgs.Empty);
        }
    }
}
