/*
 * Registers a fixed conversion from eml to pdf at weight 4, and Create returns a new EML2Pdf each
 * time, so no converter is shared between calls.
 */
using Zaltenor.SmartFormats.Converters;
using Zaltenor.SmartFormats.Converters.Pdf;

namespace Zaltenor.SmartFormats.Agents
{
    internal class EML2PdfAgent : IAgent
    {
        #region IAgent Members
        public IConverter Create()
        {
            return new EML2Pdf();
        }
        public int Weight
        {
            get { return 4; }//EMF2PNG=4
        }
        public string From
        {
            get { return _format; }
        }
        public string To
        {
            get { return "pdf"; }
        }
        public string Description
        {
            get
            {
                return "Make pdf document from eml document";
            }
        }
        #endregion
        public EML2PdfAgent()
        {
            // The source format is fixed here; From reports it, and Factory matches it
            // case-insensitively.
            this._format = "eml";
        }
        #region Private
        string _format;
        #endregion
    }
}
