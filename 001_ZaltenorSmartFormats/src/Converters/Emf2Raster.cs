/*
 * Keeps RasterConverter's conversion to a target raster format but supplies a MetafileProcessor
 * through the ImageProcessor override. Each converter keeps a single processor instance.
 */
using System.Drawing.Imaging;

namespace Zaltenor.SmartFormats.Converters
{
    class Emf2Raster : RasterConverter
    {
        private MetafileProcessor _metaprc = new MetafileProcessor();
        public Emf2Raster(ImageFormat dest_format) : base(dest_format)
        {

        }
        protected override ImageProcessor ImageProcessor
        {
            get { return _metaprc; }
        }
    }
}
