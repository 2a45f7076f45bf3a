/*
 * Converts images to a target raster format through an ImageProcessor. The constructor sets the
 * format on the processor and replaces Properties with the factory defaults for that format's
 * name. FillDefaultProperties supplies those defaults. Convert loads the data, resizes it by
 * Scale, by a locked aspect ratio or by an explicit Height and Width, then applies any JPEG
 * Quality. It saves to a randomly named file when TempFolder is set, otherwise to memory.
 * Subclasses override the ImageProcessor property to use a different processor.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters
{
    class RasterConverter : BaseConverter
    {
        ImageProcessor _imgprc = new ImageProcessor();

        #region IDisposable Members

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~RasterConverter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose releases the processor field. The finalizer's call does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && ImageProcessor != null)
            {
                _imgprc.Dispose();
                _imgprc = null;
            }
        }

        #endregion

        /// <summary>
        /// Virtual so that subclasses such as Ico2Raster supply their own processor. The base
        /// constructor's call to Initialize reaches the override. Field initializers run before
        /// base constructors, so the subclass's processor already exists at that point.
        /// </summary>
        protected virtual ImageProcessor ImageProcessor
        {
            get
            {
                return _imgprc;
            }
        }

        public RasterConverter(ImageFormat dest_format)
        {
            Initialize(dest_format);
        }

        internal static void FillDefaultProperties(PropertyStorage properties, ImageFormat dest_format)
        {
            // Quality is added only for a JPEG target, defaulting to
            // ImageProcessor.defaultjpegQuality.
            if (ImageFormat.Jpeg == dest_format)
            {
                properties.Add(
                    "Quality",
                    new Property(ImageProcessor.defaultjpegQuality, Localizer.Desc_Quality)
                );
            }
            
            properties.Add(
                "Scale",
                new Property(100, Localizer.Desc_Scale)
            );

            properties.Add(
                "LockAspectRatio",
                new Property(true, Localizer.Desc_LockAspectRatio)
            );

            // Height and Width start empty, typed as Int, which means no target size.
            properties.Add(
                "Height",
                new Property("", Property.ValueType.Int, Localizer.Desc_Height)
            );

            properties.Add(
                "Width",
                new Property("", Property.ValueType.Int, Localizer.Desc_Width)
            );
        }

        private void Initialize(ImageFormat dest_format)
        {
            this.ImageProcessor.ImageFormat = dest_format;
            Properties = Factory.DefaultProperties(dest_format.ToString());
        }

        #region IConverter Members
        public override IConvData Convert(IConvData data)
        {
            this.ImageProcessor.Load(data);

            HandleProperties();

            // With a TempFolder the image goes to a file with a random name in it. Without one the
            // result is a stream.
            if (!String.IsNullOrEmpty(TempFolder))
            {
                string strFileName = Path.GetRandomFileName();
                string destFullName = Path.Combine(TempFolder, strFileName);

                this.ImageProcessor.Save(destFullName);

                return ConvData.CreateFromFile(destFullName);
            }
            else
            {
                MemoryStream dest = new MemoryStream();
                this.ImageProcessor.Save(dest);

                return ConvData.CreateFromStream(dest);
            }
        }
        #endregion

        #region protected
        /// <summary>
        /// Picks exactly one resize path, then applies Quality. Scale is used when it is non-empty
        /// and marked Dirty. An unparsable value, 0 or anything above 1000 counts as 100, which
        /// leaves the size alone. A scale of 50 calls Resize(0.5).
        /// </summary>
        protected void HandleProperties()
        {
            float rate;
            string value;
            float ratio;
            int val_int;
            float widthRatio;
            int iwidth, iheight, new_iwidth, new_iheight;
            int quality;

            if (!String.IsNullOrEmpty(this.Properties["Scale"].Value) && Properties["Scale"].Dirty)
            {
                if (!float.TryParse(Properties["Scale"].Value, out rate))
                {
                    rate = 100;
                }
                if ((rate == 0) || (rate > 1000))
                {
                    rate = 100;
                }
                if (rate != 100)
                {
                    this.ImageProcessor.Resize(rate / 100);
                }
            }
            else 
            {
                // The aspect-locked path needs LockAspectRatio to read "true", in any case, and to
                // be marked Dirty.
                value = Properties["LockAspectRatio"].Value;
                if (!String.IsNullOrEmpty(value) && value.ToLower() == "true" && Properties["LockAspectRatio"].Dirty)
                {
                    // Each side's ratio is target over current, and the smaller one wins. An
                    // 800x600 image with Height 300 and Width 600 gives min(0.5, 0.75) = 0.5, so
                    // the result is 400x300. A side that is not given does not count.
                    ratio = float.MaxValue;
                    val_int = 0;
                    if (int.TryParse(Properties["Height"].Value, out val_int))
                    {
                        ratio = (float)val_int / (float)this.ImageProcessor.Image.Height;
                    }
                    val_int = 0;
                    if (int.TryParse(Properties["Width"].Value, out val_int))
                    {
                        widthRatio = (float)val_int / (float)this.ImageProcessor.Image.Width;
                        ratio = Math.Min(ratio, widthRatio);
                    }

                    // A ratio of exactly 1, or MaxValue because neither side parsed, leaves the
                    // image unchanged.
                    if (ratio != 1 && ratio != float.MaxValue)
                    {
                        this.ImageProcessor.Resize(ratio);
                    }
                }
                else
                {
                    // Otherwise each positive Height or Width replaces that side on its own, and
                    // the aspect is not kept. An 800x600 image with only Width 400 becomes
                    // 400x600.
                    iwidth = this.ImageProcessor.Image.Width;
                    iheight = this.ImageProcessor.Image.Height;
                    new_iwidth = iwidth;
                    new_iheight = iheight;
                    val_int = 0;
                    if (int.TryParse(this.Properties["Height"].Value, out val_int) && (val_int > 0))
                    {
                        new_iheight = val_int;
                    }
                    val_int = 0;
                    if (int.TryParse(this.Properties["Width"].Value, out val_int) && (val_int > 0))
                    {
                        new_iwidth = val_int;
                    }
                    if ((iwidth != new_iwidth) || (iheight != new_iheight))
                    {
                        this.ImageProcessor.Resize(new_iwidth, new_iheight);
                    }   
                }                    
            }
            // Quality is applied whenever it parses as an integer, whichever resize path ran.
            value = Properties["Quality"].Value;
            if (!String.IsNullOrEmpty(value))
            {
                if (int.TryParse(value, out quality))
                {
                   this.ImageProcessor.JpegQuality = quality;
                }
            }

        }
    }

    #endregion

}
