// Stand-in of the Twilio Video Android binding (namespace TwilioVideo) TalmeDorUK.Droid uses. There is no video
// service here: Connect joins a room in which nobody else is, telling the listener on the main
// thread, and Disconnect leaves it; tracks keep whether they are enabled.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace TwilioVideo
{
    public static class Video
    {
        public static Room Connect(Context context, ConnectOptions connectOptions, Room.IListener roomListener)
        {
            var room = new Room(connectOptions.Name, roomListener);
            // Always reports success on the main thread and never calls OnConnectFailure. No
            // service is contacted and the context is ignored, whereas the Twilio SDK connects
            // over the network and can report a failure.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => roomListener.OnConnected(room));
            return room;
        }
    }

    public class ConnectOptions : Java.Lang.Object
    {
        private ConnectOptions(string name) { Name = name; }

        internal string Name { get; }

        public class Builder : Java.Lang.Object
        {
            private string _roomName;

            /// <summary>
            /// The access token is dropped here, while the Twilio builder sends it to authorize the
            /// connection.
            /// </summary>
            public Builder(string accessToken) { }

            public Builder RoomName(string roomName) { _roomName = roomName; return this; }
            /// <summary>
            /// Tracks given here and to VideoTracks are not kept, so nothing is published on
            /// connect, unlike with the Twilio builder.
            /// </summary>
            public Builder AudioTracks(IList<LocalAudioTrack> audioTracks) => this;
            public Builder VideoTracks(IList<LocalVideoTrack> videoTracks) => this;
            public ConnectOptions Build() => new ConnectOptions(_roomName);
        }
    }

    public class Room : Java.Lang.Object
    {
        private readonly IListener _listener;

        internal Room(string name, IListener listener) { Name = name; _listener = listener; }

        public string Name { get; }
        public LocalParticipant LocalParticipant { get; } = new LocalParticipant();
        public IList<RemoteParticipant> RemoteParticipants { get; } = new List<RemoteParticipant>();

        public void Disconnect() => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _listener.OnDisconnected(this, null));

        public interface IListener : IJavaObject
        {
            void OnConnectFailure(Room room, TwilioException twilioException);
            void OnConnected(Room room);
            void OnDisconnected(Room room, TwilioException twilioException);
            void OnDominantSpeakerChanged(Room room, RemoteParticipant remoteParticipant);
            void OnParticipantConnected(Room room, RemoteParticipant remoteParticipant);
            void OnParticipantDisconnected(Room room, RemoteParticipant remoteParticipant);
            void OnReconnected(Room room);
            void OnReconnecting(Room room, TwilioException twilioException);
            void OnRecordingStarted(Room room);
            void OnRecordingStopped(Room room);
        }
    }

    public class LocalParticipant : Java.Lang.Object
    {
        /// <summary>
        /// Returns true without publishing anything.
        /// </summary>
        public bool PublishTrack(LocalVideoTrack localVideoTrack) => true;
        public bool UnpublishTrack(LocalVideoTrack localVideoTrack) => true;
    }

    public class RemoteParticipant : Java.Lang.Object
    {
        public string Identity { get; }
        public IList<RemoteVideoTrackPublication> RemoteVideoTracks { get; } = new List<RemoteVideoTrackPublication>();

        /// <summary>
        /// The listener is never kept or called here.
        /// </summary>
        public bool SetListener(IListener listener) => true;

        public interface IListener : IJavaObject
        {
            void OnAudioTrackDisabled(RemoteParticipant p0, RemoteAudioTrackPublication p1);
            void OnAudioTrackEnabled(RemoteParticipant p0, RemoteAudioTrackPublication p1);
            void OnAudioTrackPublished(RemoteParticipant p0, RemoteAudioTrackPublication p1);
            void OnAudioTrackSubscribed(RemoteParticipant p0, RemoteAudioTrackPublication p1, RemoteAudioTrack p2);
            void OnAudioTrackSubscriptionFailed(RemoteParticipant p0, RemoteAudioTrackPublication p1, TwilioException p2);
            void OnAudioTrackUnpublished(RemoteParticipant p0, RemoteAudioTrackPublication p1);
            void OnAudioTrackUnsubscribed(RemoteParticipant p0, RemoteAudioTrackPublication p1, RemoteAudioTrack p2);
            void OnDataTrackPublished(RemoteParticipant p0, RemoteDataTrackPublication p1);
            void OnDataTrackSubscribed(RemoteParticipant p0, RemoteDataTrackPublication p1, RemoteDataTrack p2);
            void OnDataTrackSubscriptionFailed(RemoteParticipant p0, RemoteDataTrackPublication p1, TwilioException p2);
            void OnDataTrackUnpublished(RemoteParticipant p0, RemoteDataTrackPublication p1);
            void OnDataTrackUnsubscribed(RemoteParticipant p0, RemoteDataTrackPublication p1, RemoteDataTrack p2);
            void OnVideoTrackDisabled(RemoteParticipant p0, RemoteVideoTrackPublication p1);
            void OnVideoTrackEnabled(RemoteParticipant p0, RemoteVideoTrackPublication p1);
            void OnVideoTrackPublished(RemoteParticipant p0, RemoteVideoTrackPublication p1);
            void OnVideoTrackSubscribed(RemoteParticipant p0, RemoteVideoTrackPublication p1, RemoteVideoTrack p2);
            void OnVideoTrackSubscriptionFailed(RemoteParticipant p0, RemoteVideoTrackPublication p1, TwilioException p2);
            void OnVideoTrackUnpublished(RemoteParticipant p0, RemoteVideoTrackPublication p1);
            void OnVideoTrackUnsubscribed(RemoteParticipant p0, RemoteVideoTrackPublication p1, RemoteVideoTrack p2);
        }
    }

    public interface IVideoRenderer : IJavaObject { }

    public class VideoTrack : Java.Lang.Object
    {
        /// <summary>
        /// No frames reach the renderer in this stub, while the Twilio track draws into each added
        /// renderer.
        /// </summary>
        public void AddRenderer(IVideoRenderer renderer) { }
        public void RemoveRenderer(IVideoRenderer renderer) { }
    }

    public class LocalVideoTrack : VideoTrack
    {
        private LocalVideoTrack(bool enabled) { IsEnabled = enabled; }

        public bool IsEnabled { get; private set; }

        /// <summary>
        /// The capturer is not used, so no camera frames are produced.
        /// </summary>
        public static LocalVideoTrack Create(Context context, bool enabled, CameraCapturer videoCapturer) => new LocalVideoTrack(enabled);

        public void Enable(bool enabled) { IsEnabled = enabled; }
        public void Release() { }
    }

    public class LocalAudioTrack : Java.Lang.Object
    {
        private LocalAudioTrack(bool enabled) { IsEnabled = enabled; }

        public bool IsEnabled { get; private set; }

        public static LocalAudioTrack Create(Context context, bool enabled) => new LocalAudioTrack(enabled);

        public void Enable(bool enabled) { IsEnabled = enabled; }
        public void Release() { }
    }

    public class RemoteVideoTrack : VideoTrack { }
    public class RemoteAudioTrack : Java.Lang.Object { }
    public class RemoteDataTrack : Java.Lang.Object { }
    public class RemoteAudioTrackPublication : Java.Lang.Object { }
    public class RemoteDataTrackPublication : Java.Lang.Object { }

    public class RemoteVideoTrackPublication : Java.Lang.Object
    {
        public bool IsTrackSubscribed { get; }
        public RemoteVideoTrack RemoteVideoTrack { get; }
    }

    public class TwilioException : Java.Lang.Exception
    {
        public TwilioException(string message) : base(message) { }
    }

    public class VideoView : Android.Views.View, IVideoRenderer
    {
        public VideoView(Context context) : base(context) { }

        public bool Mirror { get; private set; }

        public void SetMirror(bool mirror) { Mirror = mirror; }
    }

    public class CameraCapturer : Java.Lang.Object
    {
        private readonly CameraSource _source;

        public CameraCapturer(Context context, CameraSource cameraSource, IListener listener) { _source = cameraSource; }

        public CameraSource GetCameraSource() => _source;

        public sealed class CameraSource : Java.Lang.Object
        {
            private CameraSource() { }
            /// <summary>
            /// Only the front camera exists here, while the Twilio class also offers the back
            /// camera.
            /// </summary>
            public static readonly CameraSource FrontCamera = new CameraSource();
        }

        public interface IListener : IJavaObject { }
    }
}

// Imported by TalmeDorUK.Droid files that use nothing of it; a namespace exists in an assembly only with a type in it.
namespace Com.Twilio.Video
{
    public sealed class BuildConfig : Java.Lang.Object { }
}
