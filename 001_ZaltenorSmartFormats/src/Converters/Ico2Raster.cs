/*
 * Raster conversion for icons: it overrides the ImageProcessor property so that RasterConverter
 * loads, resizes and saves through an IconProcessor.
 */
namespace Zaltenor.SmartFormats.Converters
{
    class Ico2Raster : RasterConverter
    {
        IconProcessor _icoprc = new IconProcessor();
        public Ico2Raster(System.Drawing.Imaging.ImageFormat dest_format)
            : base(dest_format)
        { }

        protected override ImageProcessor ImageProcessor
        {
            get
            {
                return _icoprc;
            }
        }
    }
}
