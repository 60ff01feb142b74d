/*
 * Decodes a JPEG byte array, turns it upright using its EXIF orientation, and returns a Tuple of
 * the full-size image bytes and a small thumbnail. ResizeImage reads the orientation into the
 * _orientation field and then calls CompressAndResizeImage, which rotates both bitmaps by that
 * field, so calling CompressAndResizeImage directly reuses whatever orientation was stored last.
 * The full image is either re-encoded at a given JPEG quality or pushed toward a byte limit by
 * CompressToFileSize. Any exception in the two public resize methods yields null.
 */
using System;
using Android.Graphics;
using System.IO;
using Xamarin.Essentials;
using Android.Media;
using TalmeDor.UK.BusinessLogic;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.ImageCompression))]
namespace TalmeDor.UK.Droid
{
    public class ImageCompression : ICompression
    {
        int _orientation;

        /// <summary>
        /// resizeValue is multiplied by 100 to become a JPEG quality and maxImageSize by 1000 to
        /// become a byte limit, e.g. 0.8 and 200 give quality 80 and 200000 bytes.
        /// </summary>
        public Tuple<byte[], byte[]> ResizeImage(byte[] imageData, double resizeValue, string filename, string orientation, double maxImageSize = 0)
        {
            try
            {
                int orientationValue = 0;
                // When the stored "AppVersion" preference is above 23, Android's ExifInterface
                // reads the stream and returns the raw EXIF code, defaulting to Normal if the tag
                // is absent; otherwise the Exif helper returns degrees instead.
                if (Preferences.Get("AppVersion", 0) > 23)
                {
                    using (System.IO.Stream stream = new MemoryStream(imageData))
                    {
                        ExifInterface exifInterface = new ExifInterface(stream);
                        orientationValue = exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
                    }
                }
                else
                {
                    orientationValue = Exif.GetOrientation(imageData);
                }
                _orientation = orientationValue;

                var res = CompressAndResizeImage(imageData, resizeValue * 100, maxImageSize * 1000);
                return res;
            }
            catch
            {
                return null;
            }
        }

        public Tuple<byte[], byte[]> CompressAndResizeImage(byte[] imageData, double resizeValue, double maxImageSize)
        {
            try
            {
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);                                
                // The thumbnail is 20% of each side, so a 4000x3000 photo gives 800x600.
                int width = Convert.ToInt32(0.2 * bitmap.Width);
                int height = Convert.ToInt32(0.2 * bitmap.Height);

                if (bitmap != null)
                {
                    Bitmap mutableBitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, false);
                    byte[] data, thumbnailData;

                    Matrix matrix = new Matrix();
                    // Handles both forms _orientation may hold: raw EXIF codes 6, 3 and 8 and
                    // degrees 90, 180 and 270 each select the matching rotation for both bitmaps.
                    switch (_orientation)
                    {
                        case 6:
                        case 90:
                            matrix.PreRotate(90);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            mutableBitmap = Bitmap.CreateBitmap(mutableBitmap, 0, 0, mutableBitmap.Width, mutableBitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        case 3:
                        case 180:
                            matrix.PreRotate(180);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            mutableBitmap = Bitmap.CreateBitmap(mutableBitmap, 0, 0, mutableBitmap.Width, mutableBitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        case 8:
                        case 270:
                            matrix.PreRotate(270);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            mutableBitmap = Bitmap.CreateBitmap(mutableBitmap, 0, 0, mutableBitmap.Width, mutableBitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        // Code 1, degree 0 or any unknown value keeps the identity matrix, so both
                        // bitmaps stay unrotated.
                        default:
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            mutableBitmap = Bitmap.CreateBitmap(mutableBitmap, 0, 0, mutableBitmap.Width, mutableBitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                    }
                                                            
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // With a byte limit, an original already under it is returned as its own
                        // bytes, untouched by rotation or re-encoding; only larger images go
                        // through CompressToFileSize.
                        if (maxImageSize > 0)
                        {
                            // Comparison is in byte not KB
                            if (imageData.Length < maxImageSize)
                            {
                                data = imageData;
                            }
                            else
                            {
                                data = CompressToFileSize(maxImageSize, bitmap, ms);
                            }
                        }
                        else
                        {
                            // Without a limit, resizeValue is the JPEG quality directly, and 0
                            // means 100.
                            int quelity = resizeValue == 0 ? 100 : Convert.ToInt32(resizeValue);
                            bitmap.Compress(Bitmap.CompressFormat.Jpeg, quelity, ms);
                            data = ms.ToArray();
                        }
                    }

                    bitmap.Dispose();
                    
                    using (MemoryStream ms1 = new MemoryStream())
                    {
                        // The thumbnail is always encoded at JPEG quality 10, whatever settings
                        // the full image used.
                        mutableBitmap.Compress(Bitmap.CompressFormat.Jpeg, 10, ms1);
                        thumbnailData = ms1.ToArray();
                    }
                    
                    mutableBitmap.Dispose();
                    return new Tuple<byte[], byte[]>(data, thumbnailData);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
                
        /// <summary>
        /// Makes one trial encode at quality 50 into the caller's stream and at most one corrective
        /// encode; the corrected result is not checked against the limit again.
        /// </summary>
        private static byte[] CompressToFileSize(double maxImageSize, Bitmap originalImage, MemoryStream ms)
        {
            byte[] data;
            int quelity = 50;

            originalImage.Compress(Bitmap.CompressFormat.Jpeg, quelity, ms);
            double loweredLimit = maxImageSize * 0.8;
            double currentImageSize = ms.Length;

            // A trial between 80% and 100% of the limit is kept as it is, e.g. 160000 to 200000
            // bytes for a 200000-byte limit.
            if (!(currentImageSize <= maxImageSize && currentImageSize >= loweredLimit))
            {
                // Figure out what percent we need to adjust the image by.
                int adj = (int)(quelity * maxImageSize / currentImageSize) - 10;

                // adj scales quality 50 by limit over trial size and subtracts 10: a 400000-byte
                // trial against 200000 gives 25 - 10 = 15. Small trials give large values, which
                // are capped: a 20000-byte trial gives 490, mapped to 85 + 4 = 89; anything above
                // 1000 becomes 98, and anything below 1 becomes 1.
                if (adj > 1000)
                {
                    adj = 98;
                }
                else if (adj > 100)
                {
                    adj = 85 + (int)Math.Floor(adj / 100d);
                }
                else if (adj < 1)
                {
                    adj = 1;
                }

                using (MemoryStream fileSizeCompressStream = new MemoryStream())
                {
                    originalImage.Compress(Bitmap.CompressFormat.Jpeg, adj, fileSizeCompressStream);
                    data = fileSizeCompressStream.ToArray();
                }                
            }
            else
            {
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Re-encodes the image as JPEG at quality 60, with no resizing, no rotation and no
        /// exception handling.
        /// </summary>
        public byte[] CompressImage(byte[] imageData)
        {
            Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, ms);
                byte[] compressedData = ms.ToArray();
                return compressedData;
            }
        }
    }
}
