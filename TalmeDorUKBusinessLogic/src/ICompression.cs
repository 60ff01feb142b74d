/*
 * Contract for resizing and compressing image bytes; resizing yields two byte arrays, compression
 * yields one.
 */
using System;

namespace TalmeDor.UK.BusinessLogic
{
    public interface ICompression
    {
        Tuple<byte[], byte[]> ResizeImage(byte[] imageData, double resizeValue, string filename, string orientation, double maxImageSize = 0.0);
        byte[] CompressImage(byte[] imageData);
    }
}
