/*
 * Advertises the fixed msg-to-pdf route under the document-to-vector weight and produces a new
 * Msg2Pdf converter per Create call. All members are constant, so one instance can answer every
 * lookup.
 */
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class MSG2PdfAgent : IAgent
    {
        #region IAgent Members

        public string Description
        {
            get
            {
                return "MSG to PDF converter";
            }
        }

        public string From
        {
            get { return "msg"; }
        }

        public string To
        {
            get { return "pdf"; }
        }

        public int Weight
        {
            get
            {
                return (int)ConversionWeights.DOCUMENT_TO_VECTOR;
            }
        }

        #endregion

        public IConverter Create()
        {
            return new Msg2Pdf();
        }
    }
}
