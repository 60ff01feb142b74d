// Replacement of Xamarin.Essentials.FileSystem (its netstandard build throws): the app's private
// data folder is the app-data folder (Stubs.Common.AppData).
using Stubs.Common;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => AppData.Folder;
    }
}
