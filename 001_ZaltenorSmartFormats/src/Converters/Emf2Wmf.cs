/*
 * Converts an EMF metafile, read from the input's stream or file, into WMF bytes returned as new
 * stream data, using the GDI+ EMF-to-WMF conversion on the metafile's handle.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters {
	class Emf2Wmf : BaseConverter {
		public override IConvData Convert(IConvData data)
		{
			IConvData ret = null;
			//load image
			Metafile img = null; 
			if ((data.Status & ConvDataState.Stream) != 0)
			{
				img = new Metafile(data.Stream);
			}
			else
			{
				img = new Metafile(data.FileName);
			}
			//save in wmf
			Stream stream = null;
			using(Metafile emf = img){
				stream = MetafileToWmfBits(emf);

				//save result data
				ret = ConvData.CreateFromStream(stream);
			}
			return ret;
		}

		public static System.IO.Stream MetafileToWmfBits(System.Drawing.Imaging.Metafile emf) {
			System.IO.Stream stream = null;

			System.IntPtr henhmetafile = emf.GetHenhmetafile();
			try {
				// The first call passes a zero-size null buffer to get the required byte count;
				// the second fills the buffer, using anisotropic mapping and a placeable header.
				uint cbBuffer = Win32NativeMethods.GdipEmfToWmfBits(henhmetafile, 0, null, Win32NativeMethods.MM_ANISOTROPIC, Win32NativeMethods.EmfToWmfBitsFlags.EmfToWmfBitsFlagsIncludePlaceable);
				byte[] data = new byte[cbBuffer];
				uint rc = Win32NativeMethods.GdipEmfToWmfBits(henhmetafile, cbBuffer, data, Win32NativeMethods.MM_ANISOTROPIC, Win32NativeMethods.EmfToWmfBitsFlags.EmfToWmfBitsFlagsIncludePlaceable);
				if( rc > 0) {
					System.IO.MemoryStream output = new MemoryStream(data);
					output.Write(data, 0, (int)cbBuffer);
					stream = output;
				}
			} finally {
				// The handle from GetHenhmetafile is deleted here whether or not conversion
				// succeeds; if rc is zero the method returns null.
				Win32NativeMethods.DeleteEnhMetaFile(henhmetafile);
			}
			return stream;
		}

	}


}
