/*
 * Fixed agent for wmf to emf, scored as LOSSLESS, that creates a new Wmf2Emf converter on each
 * Create call. It holds no state.
 */
using System.Drawing.Imaging;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class Wmf2EmfAgent : IAgent
    {
        #region IAgent Members

        public string Description
        {
            get
            {
                return "WMF to EMF converter (Windows Metafile to Enhanced Metafile).";
            }
        }

        public string From
        {
            get { return "wmf"; }
        }

        public string To
        {
            get { return "emf"; }
        }

        public int Weight
        {
            // The reverse EMF-to-WMF agent reports 0 instead.
            get { return (int)ConversionWeights.LOSSLESS; }
        }

        #endregion

        public IConverter Create()
        {
            return new Wmf2Emf();
        }
    }
}
