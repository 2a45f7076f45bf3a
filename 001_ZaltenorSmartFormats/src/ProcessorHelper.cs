/*
 * Wraps a GDI+ Image for loading, resizing and saving in a chosen ImageFormat. The image is read
 * from IConvData, from its stream when the Stream flag is set and otherwise from its file. The
 * subclasses override Load to rasterize icons and metafiles, and the saving and resizing code is
 * shared. Saving first redraws indexed images as 32-bit when the target is neither GIF nor PNG. It
 * applies JpegQuality when the format is JPEG and a JPEG encoder exists. MetafileHelper writes an
 * enhanced metafile's bits to disk and passes HTML-to-EMF conversion to BComLib.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using BComLib;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats
{
    internal class ImageProcessor : IDisposable
    {
		#region Private members
        private Image _img = null;           
		/// <summary>
		/// Images are saved as BMP unless the caller sets another format.
		/// </summary>
		private ImageFormat _imgformat = ImageFormat.Bmp;
		
		internal const int defaultjpegQuality = 90;
		/// <summary>
		/// A value outside 0 to 100 is not an error: the JPEG path is skipped and the plain Save
		/// with the format is used.
		/// </summary>
		private int _jpegQuality = defaultjpegQuality;
		#endregion
		#region Public properties
		public Image Image { get { return _img; } set {_img=value; } }
		public ImageFormat ImageFormat { get { return _imgformat; } set {_imgformat=value;} }
		
		public int JpegQuality { get { return _jpegQuality; } set {_jpegQuality = value;} }
		
		#region Static constructors
		public static ImageProcessor LoadFromImage(IConvData data)
		{
			ImageProcessor p = new ImageProcessor();
			p.Load(data);
			return p;
		}
		
		/// <summary>
		/// The object is built as a MetafileProcessor, so the virtual Load rasterizes the metafile
		/// even though the return type is the base class.
		/// </summary>
		public static ImageProcessor LoadFromMetafile(IConvData data)
		{
			ImageProcessor p = new MetafileProcessor();
			p.Load(data);
			return p;
		}
		#endregion
		#endregion
		#region Dispose
		/// <summary>
		/// The finalizer passes false, so the Image is disposed only through an explicit Dispose
		/// call.
		/// </summary>
		public void Dispose()
        {
            // call derived dispose method
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        
        ~ImageProcessor() 
        {
            // call derived dispose method
            Dispose(false);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Image != null)
                {
                    Image.Dispose();
					Image = null;
                }
            }
        }
		#endregion
        #region Public methods
        /// <summary>
        /// GDI+ needs the source stream to stay open as long as an image loaded with FromStream is
        /// in use.
        /// </summary>
        public virtual void Load(IConvData data)
		{
			if ( (data.Status & ConvDataState.Stream) != 0 )
			{
            	Image = Image.FromStream(data.Stream);		
			}
			else
			{
				Image = Image.FromFile(data.FileName);
			}
		}
		
		/// <summary>
		/// The JPEG encoder is found by its MIME type. With JpegQuality 90 it saves with
		/// Encoder.Quality 90, and with 150 it falls back to Save(to, ImageFormat). Saving can
		/// replace Image through the indexed-colour redraw.
		/// </summary>
		public virtual void Save(System.IO.Stream to)
		{
            DrawIndexedImageInto32bpp();
            if (ImageFormat == ImageFormat.Jpeg && (JpegQuality>=0 && JpegQuality<=100))
            {
                EncoderParameter JpegQualityEP = new EncoderParameter(Encoder.Quality, (long)JpegQuality);

                ImageCodecInfo codec = null;
                foreach (ImageCodecInfo codecinfo in ImageCodecInfo.GetImageEncoders())
                {
                    if (codecinfo.MimeType == "image/jpeg")
                    {
                        codec = codecinfo;
                        break;
                    }
                }

                if (codec != null)
                {
                    EncoderParameters JpegEPs = new EncoderParameters(1);
                    JpegEPs.Param[0] = JpegQualityEP;
                    Image.Save(to, codec, JpegEPs);
                }
                else
                {
                    Image.Save(to, ImageFormat);
                }
            }
            else
            {
                Image.Save(to, ImageFormat);
            }
		}
		
		/// <summary>
		/// Same steps as the stream overload, but it also creates the target's directory when it is
		/// missing.
		/// </summary>
		public virtual void Save(string to)
		{
            DrawIndexedImageInto32bpp();
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(to));

            if (!dir.Exists)
            {
                dir.Create();
            }

            if (ImageFormat == ImageFormat.Jpeg && (JpegQuality >= 0 && JpegQuality <= 100))
            {
                EncoderParameter JpegQualityEP = new EncoderParameter(Encoder.Quality, (long)JpegQuality);

                ImageCodecInfo codec = null;
                foreach (ImageCodecInfo codecinfo in ImageCodecInfo.GetImageEncoders())
                {
                    if (codecinfo.MimeType == "image/jpeg")
                    {
                        codec = codecinfo;
                        break;
                    }
                }

                if (codec != null)
                {
                    EncoderParameters JpegEPs = new EncoderParameters(1);
                    JpegEPs.Param[0] = JpegQualityEP;
                    Image.Save(to, codec, JpegEPs);
                }
                else
                {
                    Image.Save(to, ImageFormat);
                }
            }
            else
            {
                Image.Save(to, ImageFormat);
            }
		}
		
        /// <summary>
        /// libgdiplus saves an indexed-colour image only as GIF or PNG: for any other target the
        /// image is first drawn into a 32-bit bitmap.
        /// </summary>
        private void DrawIndexedImageInto32bpp()
        {
            // Images that are not indexed, and GIF or PNG targets, are left as they are.
            if ((Image.PixelFormat & PixelFormat.Indexed) == 0 || ImageFormat.Equals(ImageFormat.Gif) || ImageFormat.Equals(ImageFormat.Png))
                return;
            Bitmap bmp = new Bitmap(Image.Width, Image.Height, PixelFormat.Format32bppArgb);
            using (Graphics gr = Graphics.FromImage(bmp))
                gr.DrawImage(Image, 0, 0, Image.Width, Image.Height);
            // The old image is disposed, so any reference to it taken earlier no longer works.
            Image.Dispose();
            Image = bmp;
        }

        /// <summary>
        /// The scaled sizes are truncated. For example, 1000×750 at 0.333 gives 333×249, since
        /// 249.75 becomes 249. A result of zero makes the Bitmap constructor throw.
        /// </summary>
        public void Resize(float fScale)
        {
            int destWidth = (int)(Image.Width*fScale);
			int destHeight = (int)(Image.Height*fScale);
			
			Resize(destWidth, destHeight);
        }
		
        /// <summary>
        /// The aspect ratio is not kept. The new Bitmap uses the default 32-bit ARGB format and
        /// replaces Image after the old one is disposed.
        /// </summary>
        public void Resize(int destWidth, int destHeight)
		{
			Bitmap newBitmap = new Bitmap(destWidth, destHeight);
            Graphics gr = Graphics.FromImage(newBitmap);
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gr.DrawImage(Image, 0, 0, destWidth, destHeight);
            gr.Dispose();
            Image.Dispose();
            Image = newBitmap;
		}
        #endregion
	}
	
	/// <summary>
	/// ToBitmap produces a separate bitmap, which is why the Icon can be disposed once loading is
	/// done.
	/// </summary>
	internal class IconProcessor : ImageProcessor 
	{       
		public override void Load(IConvData data)
		{
            Icon ico = null;
            if ((data.Status & ConvDataState.Stream) != 0)
            {
                ico = new Icon(data.Stream);
            }
            else
            {
                ico = new Icon(data.FileName);
            }
            using(ico)
            {
                Image = ico.ToBitmap();
            }
		}
	}
	
	internal class MetafileProcessor : ImageProcessor 
	{
        public override void Load(IConvData data)
		{
            Metafile meta = null;
            if ((data.Status & ConvDataState.Stream) != 0)
            {
                meta = new Metafile(data.Stream);
            }
            else
            {
                meta = new Metafile(data.FileName);
            }
            Bitmap pic = null;
            using(meta)
            {
                // Format32bppRgb has no alpha channel, so the surface is cleared to white first.
                // Transparent areas of the metafile therefore come out white at its own width and
                // height.
                pic = new Bitmap(meta.Width, meta.Height, PixelFormat.Format32bppRgb);
                using(Graphics gr = Graphics.FromImage(pic))
                {
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    gr.Clear(Color.White);
                    gr.DrawImage(meta, 0, 0, meta.Width, meta.Height);
                }
            }
            Image = pic;
		}
	}

    /// <summary>
    /// Copies an enhanced metafile's raw bits to a file. A first call with a null buffer gets the
    /// size, and a second call fills the buffer. The handle is deleted before the file is written.
    /// </summary>
    public class MetafileHelper
    {
        public static void Save(Metafile metafile, string pathToSave)
        {
            IntPtr hMetafile = metafile.GetHenhmetafile();
            uint metafileBitsSize = Win32NativeMethods.GetEnhMetaFileBits(hMetafile, 0, null);
            byte[] metafileBitsBuffer = new byte[metafileBitsSize];
            Win32NativeMethods.GetEnhMetaFileBits(hMetafile, metafileBitsSize, metafileBitsBuffer);
            Win32NativeMethods.DeleteEnhMetaFile(hMetafile);
            // FileMode.Create overwrites an existing file at the path.
            System.IO.FileStream output = new System.IO.FileStream(pathToSave, System.IO.FileMode.Create);
            output.Write(metafileBitsBuffer, 0, (int)metafileBitsSize);
            output.Flush();
            output.Dispose();
        }

        /// <summary>
        /// Each call creates a new BComLib HTMLConverterClass and passes every argument to it
        /// unchanged, including the output handle and resolution.
        /// </summary>
        public static void ConvertToEMF(string Address, string FileName, out Int64 hMetaFile, int sizeX, int sizeY, out int resX, out int resY)
        {
            BComLib.HTMLConverterClass converter = new BComLib.HTMLConverterClass();
            converter.ConvertToEMF(Address, FileName, out hMetaFile, sizeX, sizeY, out resX, out resY);
        }
    }
}
