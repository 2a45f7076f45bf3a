/*
 * Stacks two metafiles vertically into one new enhanced metafile. Each input is loaded from its
 * stream or its file. A white canvas is recorded, as wide as the wider input and as tall as both
 * together, with the first input drawn at the top and the second below it. The finished EMF bytes
 * are copied out through Win32 calls into a memory stream, which becomes the result.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;

namespace Zaltenor.SmartFormats.Mergers
{
    class MergerEmf : MergerBase
    {
        public override IConvData Merge(IConvData doc1, IConvData doc2)
        {
            IConvData[] imgData = { doc1, doc2 };

            Metafile[] m = new Metafile[2];
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    if ((imgData[i].Status & ConvDataState.Stream) != 0)
                    {
                        m[i] = new Metafile(imgData[i].Stream);
                    }
                    else
                    {
                        m[i] = new Metafile(imgData[i].FileName);
                    }

                }
                catch
                {
                    // A missing or invalid input fails the merge; a metafile already loaded is released.
                    if (m[0] != null)
                        m[0].Dispose();
                    throw;
                }
            }

            // Inputs of 100x50 and 80x30 give a 100x80 canvas, with the second image starting at y
            // = 50.
            int width = Math.Max(m[0].Width, m[1].Width);
            int height = m[0].Height + m[1].Height;
            RectangleF rf = new RectangleF(0, 0, width, height);

            // A screen reference DC is needed to create the recording metafile. It is released as
            // soon as the metafile exists.
            Graphics screenGraphics = Graphics.FromHwndInternal(IntPtr.Zero);
            IntPtr hDC = screenGraphics.GetHdc();
            MemoryStream ms = new MemoryStream();
            Metafile mf = new Metafile(ms, hDC, rf,
                                       MetafileFrameUnit.Pixel, 
                                       EmfType.EmfOnly);
            screenGraphics.ReleaseHdc();
            screenGraphics.Dispose();

            // Drawing on this Graphics records into mf.
            Graphics grp = Graphics.FromImage(mf);
            mf.GetMetafileHeader();
            
            grp.PageUnit = GraphicsUnit.Pixel;
            grp.SetClip(rf);
            grp.FillRectangle(Brushes.White, rf);

            grp.DrawImage(m[0], 0, 0);
            grp.DrawImage(m[1], 0, m[0].Height);

            // Disposing the Graphics ends recording, which has to happen before the handle is
            // taken.
            grp.Dispose();
            m[0].Dispose();
            m[1].Dispose();

            // After GetHenhmetafile the Metafile object no longer owns the handle, so the handle
            // is deleted explicitly.
            IntPtr hEmf = mf.GetHenhmetafile();
            // The first call, with a null buffer, returns the size in bytes. The second call
            // copies that many bytes into the buffer.
            uint size_emf = Win32NativeMethods.GetEnhMetaFileBits(hEmf, 0, null);
            byte[] buffer = new byte[size_emf];

            Win32NativeMethods.GetEnhMetaFileBits(hEmf, size_emf, buffer);
            Win32NativeMethods.DeleteEnhMetaFile(hEmf);
            mf.Dispose();

            MemoryStream stream = new MemoryStream((int)size_emf);
            stream.Write(buffer, 0, (int)size_emf);
            return ConvData.CreateFromStream(stream);
        }
    }
}
