/*
 * Makes EMF-to-raster conversion available as an agent. It reuses RasterAgent's naming and
 * description logic, adds "emf" as a source name, scores the route as vector to raster, and hands
 * out an Emf2Raster built for the chosen output format.
 */
using System.Drawing.Imaging;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class Emf2RasterAgent : RasterAgent
    {
        internal Emf2RasterAgent(ImageFormat format) : base (ImageFormat.Emf, format)
        {

        }

        /// <summary>
        /// Only the EMF case is added here. Any other format falls through to the raster name
        /// table, so To still yields names such as "png".
        /// </summary>
        override protected string ToString(ImageFormat format)
        {
            if (ImageFormat.Emf == format)
            {
                return "emf";
            }
            return base.ToString(format);
        }

        public override int Weight
        {
            get { return (int)ConversionWeights.VECTOR_TO_RASTER; }
        }

        public override IConverter Create()
        {
            return new Emf2Raster(_out_format);
        }
    }
}
