using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Zaltenor.SmartFormats
{
    public static class Win32NativeMethods
    {
        /// <summary>
        /// Field order must match the native RECT layout, because it is passed by reference to GDI.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public enum EmfToWmfBitsFlags
        {
            /// Use the default conversion.
            EmfToWmfBitsFlagsDefault    = 0x00000000,

            /// This flag embeds the source EMF into the destination WMF as a comment.
            EmfToWmfBitsFlagsEmbedEmf   = 0x00000001,

            /// This flag indicates that the default conversion should include placeable header.
            EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,

            /// This flag causes GDI to use the maximum intersection of the source rectangle and the frame rectangle.
            EmfToWmfBitsFlagsNoXORClip      = 0x00000004
        };

        public const int MM_TEXT = 1;
        public const int MM_LOMETRIC = 2;
        public const int MM_HIMETRIC = 3;
        public const int MM_LOENGLISH = 4;
        public const int MM_HIENGLISH = 5;
        public const int MM_TWIPS = 6;
        public const int MM_ISOTROPIC = 7;
        public const int MM_ANISOTROPIC = 8;

        /// <summary>
        /// Hundredths of a millimetre per inch: 25.4 mm × 100.
        /// </summary>
        public const int HMM_PER_INCH = 2540;
        /// <summary>
        /// A twip is 1/20 point, so 72 × 20 = 1440 per inch.
        /// </summary>
        public const int TWIPS_PER_INCH = 1440;

        public const int WM_USER = 0x0400;

        /// <summary>
        /// Both message IDs are offsets from WM_USER: 0x0400 + 57 = 0x0439 and 0x0400 + 72 =
        /// 0x0448.
        /// </summary>
        public const int EM_FORMATRANGE = WM_USER + 57;
        public const int EM_SETTARGETDEVICE = WM_USER + 72;

        public struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        /// <summary>
        /// Field order mirrors the native FORMATRANGE structure sent with EM_FORMATRANGE.
        /// Reordering breaks the message.
        /// </summary>
        public struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        public const int WS_EX_TRANSPARENT = 0x0020;

        #region GDI Methods
        // GDI+ Functions 
        [DllImport("gdiplus", CallingConvention = CallingConvention.StdCall)]
        public static extern uint GdipEmfToWmfBits(IntPtr hEmf, uint bufferSize, byte[] buffer, int mappingMode, Win32NativeMethods.EmfToWmfBitsFlags flags);

        //The GetEnhMetaFile function creates a handle that identifies the enhanced-format metafile stored in a file.
        [DllImport("gdi32")]
        public static extern IntPtr GetEnhMetaFile(string lpszMetaFile);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateEnhMetaFile(IntPtr hdcRef, string lpFilename, [In]ref RECT lpRect, string lpDescription);

        [DllImport("gdi32")]
        public static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);

        [DllImport("gdi32")]
        public static extern Boolean PlayEnhMetaFile(IntPtr hdc, IntPtr hemf, [In]ref RECT lpRect);

        //The CloseEnhMetaFile function closes an enhanced-format metafile device context and returns a handle that identifies an enhanced-format metafile.
        [DllImport("gdi32")]
        public static extern IntPtr CloseEnhMetaFile(IntPtr hDC);

        //The DeleteEnhMetaFile function deletes an enhanced-format metafile or an enhanced-format metafile handle.
        [DllImport("gdi32")]
        public static extern void DeleteEnhMetaFile(IntPtr hEmf);

        //The GetMetaFileBitsEx function retrieves the contents of a standard (Windows 3.0) metafile and copies them into a buffer.
        [DllImport("gdi32")]
        public static extern uint GetMetaFileBitsEx(IntPtr hmf, uint nSize, Byte[] lpvData);

        //The SetWinMetaFileBits function converts the contents of a Windows 3.0-format metafile to the new enhanced format and stores
        //the results in an enhanced-format metafile device context.
        [DllImport("gdi32")]
        public static extern IntPtr SetWinMetaFileBits(uint nSize, Byte[] lpvData, IntPtr hdc, IntPtr lpmfp);

        /// <summary>
        /// As with GetMetaFileBitsEx, passing 0 and a null buffer returns the required size in
        /// bytes.
        /// </summary>
        [DllImport("gdi32")]
        public static extern uint GetEnhMetaFileBits(IntPtr hmf, uint nSize, Byte[] lpvData);
        #endregion
    

        #region User32
        [DllImport("user32")]
        public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);
        #endregion

        #region Kernel32
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern UInt32 GetLastError();
        #endregion
    }
}
