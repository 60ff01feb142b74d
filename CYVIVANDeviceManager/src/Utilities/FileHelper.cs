/*
 * Loads a resource embedded in this assembly under the FirmwareFiles name prefix and returns its
 * raw bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace CYVIVAN.DeviceManager.Utilities
{
    public class FileHelper
    {
        /// <summary>
        /// Returns null when no resource matches or any exception occurs; the failure only reaches
        /// debug output. Bytes are copied from the reader's BaseStream, so the StreamReader never
        /// decodes them as text.
        /// </summary>
        public static byte[] FileToByteArray(string fileName)
        {
            byte[] bytes = null;

            try
            {
                var assembly = typeof(FileHelper).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream($"CYVIVAN.DeviceManager.FirmwareFiles.{fileName}");

                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            reader.BaseStream.CopyTo(memoryStream);
                            bytes = memoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"FileToByteArray | Failed: {ex.Message}");
            }

            return bytes;
        }
    }
}
