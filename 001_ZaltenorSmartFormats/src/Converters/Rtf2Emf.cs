using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Loads the RTF into a RichTextBox and lets it format itself with EM_FORMATRANGE, page by
    /// page, into one enhanced metafile: A4 pages with one-inch margins, laid one under the
    /// other. Needs gdi32 and user32 (Windows).
    /// </summary>
    internal class Rtf2Emf : BaseConverter
    {
        // A4 in twips, and the margin on each side.
        const int PageWidth = 11906;
        const int PageHeight = 16838;
        const int Margin = Win32NativeMethods.TWIPS_PER_INCH;

        public override IConvData Convert(IConvData data)
        {
            using (RichTextBox rtb = new RichTextBox())
            using (Graphics g = rtb.CreateGraphics())
            {
                if ((data.Status & ConvDataState.Stream) != 0)
                    rtb.LoadFile(data.Stream, RichTextBoxStreamType.RichText);
                else
                    rtb.LoadFile(data.FileName, RichTextBoxStreamType.RichText);

                IntPtr hdcRef = g.GetHdc();
                try
                {
                    // A first pass only measures, against the screen, to count the pages, because
                    // the metafile's frame is given when it is created.
                    int pages = FormatPages(rtb, IntPtr.Zero, hdcRef);

                    Win32NativeMethods.RECT frame = new Win32NativeMethods.RECT();
                    frame.Right = PageWidth * Win32NativeMethods.HMM_PER_INCH / Win32NativeMethods.TWIPS_PER_INCH;
                    frame.Bottom = pages * (PageHeight * Win32NativeMethods.HMM_PER_INCH / Win32NativeMethods.TWIPS_PER_INCH);
                    IntPtr hdcEmf = Win32NativeMethods.CreateEnhMetaFile(hdcRef, null, ref frame, null);
                    FormatPages(rtb, hdcEmf, hdcRef);
                    IntPtr hemf = Win32NativeMethods.CloseEnhMetaFile(hdcEmf);
                    try
                    {
                        // The first call, with a null buffer, only reports the size.
                        uint size = Win32NativeMethods.GetEnhMetaFileBits(hemf, 0, null);
                        byte[] bits = new byte[size];
                        Win32NativeMethods.GetEnhMetaFileBits(hemf, size, bits);
                        return ConvData.CreateFromStream(new MemoryStream(bits));
                    }
                    finally
                    {
                        Win32NativeMethods.DeleteEnhMetaFile(hemf);
                    }
                }
                finally
                {
                    g.ReleaseHdc(hdcRef);
                }
            }
        }

        /// <summary>
        /// Formats the whole text page by page, laid out for hdcTarget. With hdc zero it only
        /// measures; otherwise it draws on hdc, each page below the one before. Returns the
        /// number of pages.
        /// </summary>
        static int FormatPages(RichTextBox rtb, IntPtr hdc, IntPtr hdcTarget)
        {
            Win32NativeMethods.FORMATRANGE fr = new Win32NativeMethods.FORMATRANGE();
            fr.hdc = hdc == IntPtr.Zero ? hdcTarget : hdc;
            fr.hdcTarget = hdcTarget;
            fr.chrg.cpMax = -1;
            int pages = 0;
            int length = rtb.TextLength;
            IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fr));
            try
            {
                do
                {
                    int top = pages * PageHeight;
                    fr.rcPage.Left = 0;
                    fr.rcPage.Top = top;
                    fr.rcPage.Right = PageWidth;
                    fr.rcPage.Bottom = top + PageHeight;
                    fr.rc.Left = Margin;
                    fr.rc.Top = top + Margin;
                    fr.rc.Right = PageWidth - Margin;
                    fr.rc.Bottom = top + PageHeight - Margin;
                    Marshal.StructureToPtr(fr, lParam, false);
                    // The answer is the first character of the next page.
                    int next = Win32NativeMethods.SendMessage(rtb.Handle, Win32NativeMethods.EM_FORMATRANGE,
                        new IntPtr(hdc == IntPtr.Zero ? 0 : 1), lParam);
                    pages++;
                    // A page that takes no character would repeat for ever.
                    if (next <= fr.chrg.cpMin)
                        break;
                    fr.chrg.cpMin = next;
                }
                while (fr.chrg.cpMin < length);
            }
            finally
            {
                // Frees the layout the control cached for the last call.
                Win32NativeMethods.SendMessage(rtb.Handle, Win32NativeMethods.EM_FORMATRANGE, IntPtr.Zero, IntPtr.Zero);
                Marshal.FreeCoTaskMem(lParam);
            }
            return pages;
        }
    }
}
