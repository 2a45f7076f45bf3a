/*
 * Describes the fixed emf-to-wmf route for agent lookup and builds a new Emf2Wmf converter on each
 * Create call. None of its members depend on instance state.
 */
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class Emf2WmfAgent : IAgent
    {
        #region IAgent Members

        public string Description
        {
            get
            {
                return "EMF to WMF converter (Enhanced Metafile to Windows Metafile). Beware! The WMF format is a subset of EMF format so you may lose some information when doing the conversion.";
            }
        }

        public string From
        {
            get { return "emf"; }
        }

        public string To
        {
            get { return "wmf"; }
        }

        /// <summary>
        /// Returns a literal 0, unlike the agents that take their weight from ConversionWeights.
        /// </summary>
        public int Weight
        {
            get { return 0; }
        }

        #endregion

        public IConverter Create()
        {
            return new Emf2Wmf();
        }
    }
}
