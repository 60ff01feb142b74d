// Replacement of Plugin.FilePicker (not served): a stand-in file picker that returns the file whose
// path the env var TALMEDOR_PICK_FILE names; unset or missing = cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray) { FileName = fileName; DataArray = dataArray; }
        public string FileName { get; }
        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new GivenFilePicker();

        private sealed class GivenFilePicker : IFilePicker
        {
            public Task<FileData> PickFile(string[] allowedTypes = null)
            {
                var path = Environment.GetEnvironmentVariable(Plugin.Media.CrossMedia.PickFileVariable);
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return Task.FromResult<FileData>(null);
                return Task.FromResult(new FileData(Path.GetFileName(path), File.ReadAllBytes(path)));
            }
        }
    }
}
