/*
 * Resizes images through GDI+ thumbnail generation and converts icons to bitmaps.
 */
using System;
using System.Drawing;

namespace Zaltenor.Toys
{
    public static class ImageHelper
    {
        /// <summary>
        /// Fast adapt to new size
        /// </summary>
        public static Image AdaptToSize(Image source, int width, int height)
        {
            Image result;
            // A null source gives null, and a source that already has the requested size is
            // returned as the same instance. A caller that disposes the result therefore also
            // disposes the source in that case.
            if (null == source)
                result = source;
            else if (source.Width == width && source.Height == height)
                result = source;
            else
            {
                Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(_ThumbnailImageAbortDelegate);
                result = source.GetThumbnailImage(width, height, callback, IntPtr.Zero);
            }
            return result;
        }

        public static Image ConvertIconToImage(Icon icon)
        {
            return icon.ToBitmap();
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false never aborts.
        /// </summary>
        private static bool _ThumbnailImageAbortDelegate() { return false; }
    }
}
