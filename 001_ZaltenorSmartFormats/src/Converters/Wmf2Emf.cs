using System;
using System.IO;
using System.Drawing.Imaging;

namespace Zaltenor.SmartFormats.Converters
{
    internal class Wmf2Emf : BaseConverter
    {
        /// <summary>
        /// Returns null when the metafile bits cannot be read or converted.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            IConvData cdata = null;
            
            Metafile meta = null;
            if ( (data.Status & ConvDataState.Stream) != 0 )
            {
                meta = new Metafile(data.Stream);
            }
            else
            {
                meta = new Metafile(data.FileName);
            }

            using( meta )
            {
                IntPtr enhmetaHandle = meta.GetHenhmetafile();
                try
                {
                    // The first call, with a null buffer, only reports the size that the second
                    // call needs.
                    // GDI+ holds the loaded metafile as an enhanced one, so its handle gives the EMF bytes.
                    UInt32 nSize = Win32NativeMethods.GetEnhMetaFileBits(enhmetaHandle, 0, null);
                    byte[] buffer = new byte[nSize];
                    
                    UInt32 retVal = Win32NativeMethods.GetEnhMetaFileBits(enhmetaHandle, nSize, buffer);

                    // Zero means the copy failed, so cdata stays null.
                    if ( retVal > 0 )
                    {
                        MemoryStream m = new MemoryStream(buffer);
                        // save the binary data
                        m.Write(buffer, 0, (int)nSize);
                        cdata = ConvData.CreateFromStream(m);
                    }
                }
                finally
                {
                    // Runs whether or not the copy succeeded, so the handle is released on every
                    // path.
                    Win32NativeMethods.DeleteEnhMetaFile(enhmetaHandle);
                }
            }

            return cdata;
        }
    }
}
