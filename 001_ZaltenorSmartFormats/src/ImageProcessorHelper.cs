using System;
using System.Runtime.InteropServices;
using Zaltenor.Toys;
using System.Drawing;
using System.Drawing.Imaging;

namespace Zaltenor.SmartFormats
{
	internal static class ImageProcessorHelper
    {
        [DllImport("Kernel32.dll")]
        private static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);

        /// <summary>
        /// Copies the image so the returned bitmap no longer depends on the source file.
        /// Image.FromFile keeps the file locked until the image is disposed.
        /// </summary>
        public static Image CreateNonIndexedImage(string path)
        {
            using (Image src = Image.FromFile(path))
            {
                Bitmap dst = new Bitmap(src.Width, src.Height, src.PixelFormat);

                using (Graphics gfx = Graphics.FromImage(dst))
                {
                    gfx.DrawImageUnscaled(src, 0, 0);
                }
                return dst;
            }
        }

        /// <summary>
        /// Indexed formats cannot be drawn into with Graphics.FromImage, so the pixel buffer is
        /// block-copied instead.
        /// </summary>
        public static Image CreateIndexedImage(string path)
        {
            using (Bitmap src = (Bitmap)Bitmap.FromFile(path))
            {
                // Create a new Bitmap using the same dimensions and pixel format as the source image
                Bitmap dst = new Bitmap(src.Width, src.Height, src.PixelFormat);

                // Lock the source image's bits so they can be copied
                BitmapData srcData = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);

                // Lock the destination image's bits for writing
                BitmapData dstData = dst.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, dst.PixelFormat);

                // Because the destination's pixel format was copied from the source image, we don't need to 
                // check the Scan0 properties. We can simply get the pointers and block-copy the data.
                CopyMemory(dstData.Scan0, srcData.Scan0, (uint)(srcData.Stride * srcData.Height));

                // Release our locks
                src.UnlockBits(srcData);
                // The palette must be copied too. Otherwise the copied indices would map to the
                // default palette colours.
                dst.UnlockBits(dstData);

                // Use the source image's palette for the destination bitmap.
                dst.Palette = src.Palette;

                return dst;

            }
        }
    }
}
