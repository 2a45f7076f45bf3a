/*
 * Base agent for conversions between the GDI+ raster formats, keyed by an input and an output
 * ImageFormat. From and To map those formats to short extension names through the virtual
 * ToString(ImageFormat), which subclasses extend for extra formats, and Description is built from
 * those names. Weight scores the route from the pair of formats. Create picks the converter:
 * Ico2Raster for icon input, RasterConverter for the rest, both given the output format.
 */
using System;
using System.Drawing.Imaging;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class RasterAgent : IAgent
    {
        protected ImageFormat _in_format;
        protected ImageFormat _out_format;

        internal RasterAgent(ImageFormat in_format, ImageFormat out_format)
        {
            _in_format = in_format;
            _out_format = out_format;
        }

        /// <summary>
        /// Matches with == against the static ImageFormat properties and returns null for any
        /// format outside the six listed.
        /// </summary>
        protected virtual string ToString(ImageFormat format)
        {
            if (ImageFormat.Bmp == format)
            {
                return "bmp";
            }
            else if (ImageFormat.Jpeg == format)
            {
                return "jpg";
            }
            else if (ImageFormat.Png == format)
            {
                return "png";
            }
            else if (ImageFormat.Tiff == format)
            {
                return "tif";
            }
            else if (ImageFormat.Gif == format)
            {
                return "gif";
            }
            else if (ImageFormat.Icon == format)
            {
                return "ico";
            }
            return null;
        }

        #region IAgent Members

        public string Description
        {
            get
            {
                return From.ToUpper() + " to " + To.ToUpper() + " converter";
            }
        }

        public string From
        {
            get
            {
                return ToString(_in_format);
            }
        }

        public string To
        {
            get
            {
                return ToString(_out_format);
            }
        }

        public virtual int Weight
        {
            get
            {
                // JPEG output takes RASTER_TO_JPG whatever the input, so an ICO-to-JPG route is
                // scored here before the icon check is reached.
                if (ImageFormat.Jpeg == _out_format)
                {
                    return (int)ConversionWeights.RASTER_TO_JPG;
                }
                else if (ImageFormat.Icon == _in_format)
                {
                    // Icon input keeps LOSSLESS only when going to PNG. For example, ICO to BMP or
                    // ICO to GIF gets LOST_TRASPARENT.
                    return (ImageFormat.Png == _out_format) ? (int)ConversionWeights.LOSSLESS : (int)ConversionWeights.LOST_TRASPARENT;
                }
                return (int)ConversionWeights.LOSSLESS;
            }
        }
        #endregion

        public virtual IConverter Create()
        {
            // Icon input needs its own converter. Every other input goes through RasterConverter
            // unless a subclass overrides Create, as Emf2RasterAgent does.
            if (ImageFormat.Icon == _in_format)
            {
                return new Ico2Raster(_out_format);
            }
            return new RasterConverter(_out_format);
        }
    }
}
