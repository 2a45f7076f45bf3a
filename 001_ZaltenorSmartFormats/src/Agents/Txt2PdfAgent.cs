/*
 * Registers a fixed conversion from txt to pdf at weight 4, and Create builds a new Txt2Pdf on
 * every call, so no converter instance is shared between conversions.
 */
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    internal class Txt2PdfAgent : IAgent
    {
        #region IAgent Members
        public IConverter Create()
        {
            return new Txt2Pdf();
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
                return "Make pdf document from txt document";
            }
        }
        #endregion
        public Txt2PdfAgent()
        {
            this._format = "txt";
        }
        #region Private
        string _format;
        #endregion
    }
}
