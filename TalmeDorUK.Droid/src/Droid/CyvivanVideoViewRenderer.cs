using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AndroidX.Core.Content;
using Xamarin.Forms.Platform.Android;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Droid;
using TalmeDor.UK.Utilities;

using Android.Content;
using Android.Views;
using Android.Util;
using Android.Webkit;
using TwilioVideo;
using Xamarin.Forms;
using LocalVideoTrack = TwilioVideo.LocalVideoTrack;
using LocalAudioTrack = TwilioVideo.LocalAudioTrack;
using Android.Media;
using Android;
using Android.Content.PM;

[assembly: ExportRenderer(typeof(CYVIVANVideoView), typeof(CyvivanVideoViewRenderer))]

namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Hosts the two-way call: the local camera starts in the primary view and moves to the
    /// thumbnail once a remote video track is shown there.
    /// </summary>
    public class CyvivanVideoViewRenderer : ViewRenderer<CYVIVANVideoView, Android.Views.View>,
                                        Room.IListener,
                                        RemoteParticipant.IListener,
                                        IVidyoController
    {
        #region Variables & Properties
        const string _FILE_NAME = "CyvivanVideoViewRenderer.Android";
        VideoView _primaryVideoView;
        VideoView _thumbnailVideoView;
        LocalVideoTrack _localVideoTrack;
        LocalAudioTrack _localAudioTrack;
        Room _room;
        CameraCapturer _cameraCapturer;
        LocalParticipant _localParticipant;
        IVideoRenderer _localVideoView;
        string _remoteParticipantIdentity;
        private CYVIVANVideoView FormsControl => Element;
        /// <summary>
        /// Holds the most recently constructed renderer, since the constructor overwrites it.
        /// </summary>
        private static IVidyoController _videoCallInstance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static IVidyoController Instance
        {
            get
            {
                if (_videoCallInstance == null)
                {
                    // Built with the application context when no renderer exists yet; AddVideoView
                    // casts Context to Activity, so that one cannot inflate the layout.
                    _videoCallInstance = new CyvivanVideoViewRenderer(Android.App.Application.Context.ApplicationContext);
                }
                return _videoCallInstance;
            }
        }
        #endregion

        #region Constructor
        public CyvivanVideoViewRenderer(Context context) : base(context) 
        {
            // Each new renderer replaces the shared instance, so Instance points to the latest
            // one.
            _videoCallInstance = this;
        }
        #endregion

        #region  Override Methods
        /// <summary>
        /// Elements the changed.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<CYVIVANVideoView> e)
        {
            base.OnElementChanged(e);
            // The view is built only once per renderer, when no native control exists yet.
            if (Control == null)
            {
                AddVideoView();
            }
        }

        /// <summary>
        /// Elements the property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The cast gives null when the sender is not a CYVIVANVideoView, and the property checks
            // then dereference it.
            if (sender != null)
            {
                var videoView = sender as CYVIVANVideoView;

                if (e.PropertyName == CYVIVANVideoView.IsCallJoinButtonClickedProperty.PropertyName)
                {
                    // True joins the room with the view's room name and token; false disconnects.
                    if (videoView.IsCallJoinButtonClicked)
                        ConnectToRoom(videoView.Room,videoView.Token);
                    else
                        DisconnectToRoom();
                }
                if (e.PropertyName == CYVIVANVideoView.IsMuteButtonClickedProperty.PropertyName)
                {
                    // The flag is passed straight to Enable, so true turns the microphone track
                    // on.
                    MuteUnmuteAudio(videoView.IsMuteButtonClicked);
                }
                if (e.PropertyName == CYVIVANVideoView.IsVideoEnabledProperty.PropertyName)
                {
                    EnableDisableVideo(videoView);
                }
                if (e.PropertyName == CYVIVANVideoView.IsSpearkerOnProperty.PropertyName)
                {
                    SpeakerOn(videoView.IsSpearkerOn);
                }
            }
        }

        /// <summary>
        /// Called when [application sleep].
        /// </summary>
        public void OnAppSleep()
        {
            // Unpublishing is skipped when no local participant exists yet, meaning the room has
            // not connected.
            if (_localVideoTrack != null)
            {
                if (_localParticipant != null)
                    _localParticipant.UnpublishTrack(_localVideoTrack);
                _localVideoTrack.RemoveRenderer(_localVideoView);
                _localVideoTrack.Release();
                _localVideoTrack = null;
            }
        }

        /// <summary>
        /// Called when [application resume].
        /// </summary>
        public void OnAppResume()
        {
            if (_localVideoTrack == null && _cameraCapturer != null)
            {
                // A new track is created from the same capturer, on or off as the view asks; the
                // previous one was released when the app went to sleep.
                _localVideoTrack = LocalVideoTrack.Create(Android.App.Application.Context, Element?.IsVideoEnabled ?? true, _cameraCapturer);
                // Draws into whichever view currently shows local video, primary or thumbnail.
                _localVideoTrack.AddRenderer(_localVideoView);

                if (_localParticipant != null)
                {
                    _localParticipant.PublishTrack(_localVideoTrack);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the video view.
        /// </summary>
        private void AddVideoView()
        {
            try
            {
                //Create Video View
                Android.Views.View view = ((Android.App.Activity)Context).LayoutInflater.Inflate(TalmeDor.UK.Droid.Resource.Layout.CallView, this,false);
                _primaryVideoView = view.FindViewById<VideoView>(TalmeDor.UK.Droid.Resource.Id.primary_video_view);
                // Mirrored at first because the front camera is used.
                _primaryVideoView.SetMirror(true);
                _thumbnailVideoView = view.FindViewById<VideoView>(TalmeDor.UK.Droid.Resource.Id.thumbnail_video_view);
                // The inflated layout becomes the native control, so Control is non-null from here
                // on.
                SetNativeControl(view);

                // Track creation is queued, so right after AddVideoView returns the tracks may
                // still be null.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _cameraCapturer = new CameraCapturer(Android.App.Application.Context, CameraCapturer.CameraSource.FrontCamera, null);

                    _localVideoTrack = LocalVideoTrack.Create(Android.App.Application.Context, true, _cameraCapturer);
                    _localVideoTrack.AddRenderer(_primaryVideoView);
                    _localVideoView = _primaryVideoView;

                    _localAudioTrack = LocalAudioTrack.Create(Android.App.Application.Context, true);
                    // Starts on the speaker unless a headset is plugged in, as SpeakerOn checks.
                    SpeakerOn(true);
                });

            }
            catch (Exception ex)
            {
                // Only inflation errors land here; failures inside the queued action are not
                // caught by this block.
                new BaseService().LogErrors($"{_FILE_NAME}.AddVideoView()",ex);
            }
        }

        /// <summary>
        /// Invokes method when Join button Clicked.
        /// </summary>
        /// <param name="roomName">Room Name</param>
        /// <param name="accessToken">Access token</param>
        private void ConnectToRoom(string roomName, string accessToken)
        {
            // Create Connect Options for room and tracks
            ConnectOptions connectOptions = new ConnectOptions
                 .Builder(accessToken)
                 .RoomName(roomName)
                 .AudioTracks(new List<LocalAudioTrack> { _localAudioTrack })
                 .VideoTracks(new List<LocalVideoTrack> { _localVideoTrack })
                 .Build();
            // Room events arrive on this renderer through Room.IListener.
            _room = Video.Connect(Android.App.Application.Context, connectOptions, this);
        }

        /// <summary>
        /// Disconnects room. 
        /// </summary>
        private void DisconnectToRoom()
        {
            if (_room != null)
            {
                _room?.Disconnect();
            }
        }

        /// <summary>
        /// Dispose all resources.
        /// </summary>
        /// <param name="disposing">Disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The local tracks and camera capturer are released when the renderer is disposed.
            if (disposing)
            {
                if (_localVideoTrack != null)
                {
                    _localVideoTrack?.RemoveRenderer(_primaryVideoView);
                    _localVideoTrack?.Release();
                    _localVideoTrack = null;
                }
                _localAudioTrack?.Release();
                _localAudioTrack = null;
                _cameraCapturer?.Dispose();
                _cameraCapturer = null;
                _localParticipant = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns on speaker for audio.
        /// </summary>
        /// <param name="speakerOnOff">Speaker on off.</param>
        private void SpeakerOn(bool speakerOnOff)
        {
            AudioManager am = (AudioManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.AudioService);
            if (am != null)
            {
                IntentFilter filter = new IntentFilter(Intent.ActionHeadsetPlug);
                // Registering with a null receiver only returns the last sticky headset broadcast,
                // without subscribing.
                Intent result = Android.App.Application.Context.ApplicationContext.RegisterReceiver(null, filter);

                // Checks if headset is connected to the device.
                if (result != null && result.GetIntExtra("state", 0) == 1)
                {
                    am.SpeakerphoneOn = false;
                    return;
                }

                am.SpeakerphoneOn = speakerOnOff;
            }
        }

        /// <summary>
        /// Mutes/Unmutes audio.
        /// </summary>
        /// <param name="muteUnmute">Mute unmute.</param>
        private void MuteUnmuteAudio(bool muteUnmute)
        {
            _localAudioTrack?.Enable(muteUnmute);
        }

        /// <summary>
        /// Enables/Disables video.
        /// </summary>
        private void EnableDisableVideo(CYVIVANVideoView videoView)
        {
            _localVideoTrack?.Enable(videoView.IsVideoEnabled);
        }

        /// <summary>
        /// When call fails to connect to room.
        /// </summary>
        /// <param name="room">Room.</param>
        /// <param name="twilioException">Twilio exception.</param>
        public void OnConnectFailure(Room room, TwilioException twilioException)
        {
            // Reports failure to the Forms control, which informs its listeners through
            // InvokeStatusChanged.
            FormsControl.VideoCallState = Utilities.Enums.VidyoConnectorState.VidyoConnectorStateConnectionFailure;
            Element.InvokeStatusChanged(FormsControl);
        }

        /// <summary>
        /// When call connects.
        /// </summary>
        /// <param name="room">Room.</param>
        public void OnConnected(Room room)
        {
            FormsControl.VideoCallState = Utilities.Enums.VidyoConnectorState.VidyoConnectorStateConnected;
            Element.InvokeStatusChanged(FormsControl);
            // Stored so OnAppSleep and OnAppResume can republish the local video track.
            this._localParticipant = room.LocalParticipant;
            // Add remote participants
            if (room.RemoteParticipants?.Count > 0)
            {
                // Only the first remote participant already in the room is shown.
                AddRemoteParticipant(room.RemoteParticipants[0]);
            }
        }

        /// <summary>
        /// When call disconnects.
        /// </summary>
        /// <param name="room">Room.</param>
        /// <param name="twilioException">Twilio exception.</param>
        public void OnDisconnected(Room room, TwilioException twilioException)
        {
            // Disables the microphone track so it does not stay open after the call.
            MuteUnmuteAudio(false);
            // Checked because the element may already be gone when the disconnect arrives late.
            if (FormsControl != null)
            {
                FormsControl.VideoCallState = Utilities.Enums.VidyoConnectorState.VidyoConnectorStateDisconnected;
                Element.InvokeStatusChanged(FormsControl);
            }
            _localParticipant = null;
            _room = null;
        }

        /// <summary>
        /// When the dominant speaker changes.
        /// </summary>
        /// <param name="remoteParticipant">Remote participant.</param>
        /// <param name="room">Room.</param>
        public void OnDominantSpeakerChanged(Room room, TwilioVideo.RemoteParticipant remoteParticipant){ }

        /// <summary>
        /// Adds the remote participant.
        /// </summary>
        /// <param name="remoteParticipant">Remote participant.</param>
        private void AddRemoteParticipant(RemoteParticipant remoteParticipant)
        {
            // A visible thumbnail means a remote video is already in the primary view, so further
            // participants are not rendered.
            if (_thumbnailVideoView.Visibility == ViewStates.Visible)
                return;

            // Add participant renderer
            _remoteParticipantIdentity = remoteParticipant.Identity;
            if (remoteParticipant.RemoteVideoTracks?.Count > 0)
            {
                RemoteVideoTrackPublication remoteVideoTrackPublication =
                        remoteParticipant.RemoteVideoTracks[0];

                // Start Rendering
                if (remoteVideoTrackPublication.IsTrackSubscribed)
                {
                    AddRemoteParticipantVideo(remoteVideoTrackPublication.RemoteVideoTrack);
                }
            }

            // Start listening for events from remote participant
            remoteParticipant.SetListener(this);
        }
        private void RemoveParticipant(RemoteParticipant remoteParticipant)
        {
            // Leaving participants other than the shown one are ignored.
            if (!remoteParticipant.Identity.Equals(_remoteParticipantIdentity))
            {
                return;
            }

            // Remove participant renderer
            if (remoteParticipant.RemoteVideoTracks.Count > 0)
            {
                RemoteVideoTrackPublication remoteVideoTrackPublication =
                        remoteParticipant.RemoteVideoTracks[0];

                // Remove video renderer
                if (remoteVideoTrackPublication.IsTrackSubscribed)
                {
                    RemoveParticipantVideo(remoteVideoTrackPublication.RemoteVideoTrack);
                }
            }

            // Returns local video to the primary view once the shown participant leaves.
            MoveLocalVideoToPrimaryView();
        }

        /// <summary>
        /// Moves the local video to primary view.
        /// </summary>
        private void MoveLocalVideoToPrimaryView()
        {
            if (_thumbnailVideoView.Visibility == ViewStates.Visible)
            {
                _localVideoTrack?.RemoveRenderer(_thumbnailVideoView);
                _thumbnailVideoView.Visibility = ViewStates.Gone;
                _localVideoTrack?.AddRenderer(_primaryVideoView);
                _localVideoView = _primaryVideoView;
                // Mirroring follows the active camera, applied only to local video.
                _primaryVideoView.SetMirror(_cameraCapturer.GetCameraSource() ==
                        CameraCapturer.CameraSource.FrontCamera);
            }
        }

        private void RemoveParticipantVideo(VideoTrack videoTrack)
        {
            videoTrack.RemoveRenderer(_primaryVideoView);
        }


        /// <summary>
        /// When participant connects.
        /// </summary>
        /// <param name="room">Room.</param>
        /// <param name="remoteParticipant">Remote participant.</param>
        public void OnParticipantConnected(Room room, TwilioVideo.RemoteParticipant remoteParticipant)
        {
            // When a remote user attaches to a room, display the remote user's participant to the
            // primary renderer.
            AddRemoteParticipant(remoteParticipant);
        }

        /// <summary>
        /// Adds the remote participant video.
        /// </summary>
        /// <param name="remoteVideoTrack">Remote video track.</param>
        private void AddRemoteParticipantVideo(VideoTrack remoteVideoTrack)
        {
            // Shrink the local participant's renderer to the thumbnail video view and
            // use the remote participant's renderer for the primary video view.
            // When the remote participant leaves the primary renderer will be set
            // back to the local participant's renderer.
            MoveLocalVideoToThumbnailView();
            // Remote video is not mirrored.
            _primaryVideoView.SetMirror(false);
            remoteVideoTrack.AddRenderer(_primaryVideoView);
        }

        /// <summary>
        /// Moves the local video to thumbnail view.
        /// </summary>
        private void MoveLocalVideoToThumbnailView()
        {
            // Only moves when the thumbnail is hidden, so repeated calls for the same call are
            // harmless.
            if (_thumbnailVideoView.Visibility == ViewStates.Gone)
            {
                _thumbnailVideoView.Visibility = ViewStates.Visible;
                if (_localVideoTrack != null)
                {
                    _localVideoTrack.RemoveRenderer(_primaryVideoView);
                    _localVideoTrack.AddRenderer(_thumbnailVideoView);
                }
                _localVideoView = _thumbnailVideoView;
                // _cameraCapturer is used here without a check.
                _thumbnailVideoView.SetMirror(_cameraCapturer.GetCameraSource() ==
                        CameraCapturer.CameraSource.FrontCamera);
            }
        }

        /// <summary>
        /// When participatio disconnects.
        /// </summary>
        /// <param name="room">Room.</param>
        /// <param name="remoteParticipant">Remote participant.</param>
        public void OnParticipantDisconnected(Room room, TwilioVideo.RemoteParticipant remoteParticipant)
        {
            RemoveParticipant(remoteParticipant);
        }

        /// <summary>
        /// When call reconnects.
        /// </summary>
        /// <param name="room">Room.</param>
        public void OnReconnected(Room room)
        {
            // A reconnect reports the same Connected state as the first connection.
            FormsControl.VideoCallState = Utilities.Enums.VidyoConnectorState.VidyoConnectorStateConnected;
            Element.InvokeStatusChanged(FormsControl);
        }

        /// <summary>
        /// When session is reconnecting.
        /// </summary>
        /// <param name="room">Room.</param>
        /// <param name="twilioException">Twilio exception.</param>
        public void OnReconnecting(Room room, TwilioException twilioException) { }

        /// <summary>
        /// When recording starts.
        /// </summary>
        /// <param name="room">Room.</param>
        public void OnRecordingStarted(Room room) { }

        /// <summary>
        /// When recording stops.
        /// </summary>
        /// <param name="room">Room.</param>
        public void OnRecordingStopped(Room room) { }
        public void OnAudioTrackDisabled(RemoteParticipant p0, RemoteAudioTrackPublication p1) { }
        public void OnAudioTrackEnabled(RemoteParticipant p0, RemoteAudioTrackPublication p1) { }
        public void OnAudioTrackPublished(RemoteParticipant p0, RemoteAudioTrackPublication p1) { }
        public void OnAudioTrackSubscribed(RemoteParticipant p0, RemoteAudioTrackPublication p1, RemoteAudioTrack p2) { }
        public void OnAudioTrackSubscriptionFailed(RemoteParticipant p0, RemoteAudioTrackPublication p1, TwilioException p2) { }
        public void OnAudioTrackUnpublished(RemoteParticipant p0, RemoteAudioTrackPublication p1) { }
        public void OnAudioTrackUnsubscribed(RemoteParticipant p0, RemoteAudioTrackPublication p1, RemoteAudioTrack p2) { }
        public void OnDataTrackPublished(RemoteParticipant p0, RemoteDataTrackPublication p1) { }
        public void OnDataTrackSubscribed(RemoteParticipant p0, RemoteDataTrackPublication p1, RemoteDataTrack p2) { }
        public void OnDataTrackSubscriptionFailed(RemoteParticipant p0, RemoteDataTrackPublication p1, TwilioException p2) { }
        public void OnDataTrackUnpublished(RemoteParticipant p0, RemoteDataTrackPublication p1) { }
        public void OnDataTrackUnsubscribed(RemoteParticipant p0, RemoteDataTrackPublication p1, RemoteDataTrack p2) { }
        public void OnVideoTrackDisabled(RemoteParticipant p0, RemoteVideoTrackPublication p1) { }
        public void OnVideoTrackEnabled(RemoteParticipant p0, RemoteVideoTrackPublication p1) { }
        public void OnVideoTrackPublished(RemoteParticipant p0, RemoteVideoTrackPublication p1) { }
        public void OnVideoTrackSubscribed(RemoteParticipant p0, RemoteVideoTrackPublication p1, RemoteVideoTrack p2)
        {
            // Shows a remote track once it is subscribed, for tracks not yet subscribed when the
            // participant was added.
            AddRemoteParticipantVideo(p2);
        }
        public void OnVideoTrackSubscriptionFailed(RemoteParticipant p0, RemoteVideoTrackPublication p1, TwilioException p2) { }
        public void OnVideoTrackUnpublished(RemoteParticipant p0, RemoteVideoTrackPublication p1) { }
        public void OnVideoTrackUnsubscribed(RemoteParticipant p0, RemoteVideoTrackPublication p1, RemoteVideoTrack p2)
        {
            RemoveParticipantVideo(p2);
        }

        #endregion
    }


    /// <summary>
    /// Switch speaker to headphones when listening through them. 
    /// </summary>
    public class CallIntentReceiver : BroadcastReceiver
    {
        #region Public methods
       
        /// <summary>
        /// Receives message when headset is plugged in/out.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            AudioManager _audioManager = (AudioManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Context.AudioService);
            {
                // Only headset-plug broadcasts change the speaker.
                if (intent.Action.Equals(Intent.ActionHeadsetPlug))
                {
                    // A missing state extra gives -1 and falls to the default, which turns the
                    // speaker on.
                    switch (intent.GetIntExtra("state", -1))
                    {
                        case 0: // Speaker
                            _audioManager.SpeakerphoneOn = true;
                            break;
                        case 1: // Headset
                            _audioManager.SpeakerphoneOn = false;
                            break;
                        default:
                            _audioManager.SpeakerphoneOn = true;
                            break;
                    }
                }
            }

        } 
        #endregion
    }
}
