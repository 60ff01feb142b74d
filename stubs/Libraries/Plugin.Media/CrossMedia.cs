// Replacement of Plugin.Media (not served): a stand-in camera and photo gallery. Taking or picking
// a photo returns the file whose path the env var TALMEDOR_PICK_FILE names; unset or missing = cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class PickMediaOptions
    {
        public bool SaveMetaData { get; set; } = true;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool? RotateImage { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public const string PickFileVariable = "TALMEDOR_PICK_FILE";

        public static IMedia Current { get; } = new GivenFileMedia();

        private sealed class GivenFileMedia : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(GivenFile());
            /// <summary>
            /// The options are ignored and the file comes back at its own size and orientation,
            /// unlike Plugin.Media, which resizes and rotates it by PhotoSize and RotateImage.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(GivenFile());

            private static MediaFile GivenFile()
            {
                var path = Environment.GetEnvironmentVariable(PickFileVariable);
                return !string.IsNullOrWhiteSpace(path) && File.Exists(path) ? new MediaFile(System.IO.Path.GetFullPath(path).Replace('\\', '/')) : null;
            }
        }
    }
}
