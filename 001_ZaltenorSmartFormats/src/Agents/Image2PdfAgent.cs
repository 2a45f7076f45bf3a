/*
 * Describes a conversion from one image format to pdf. The format given to the constructor is both
 * the From key and the argument passed to each new Image2Pdf, so one instance covers exactly one
 * source format, which is why Factory registers one each for png and tif.
 */
using Zaltenor.SmartFormats.Converters;
using Zaltenor.SmartFormats.Converters.Pdf;

namespace Zaltenor.SmartFormats.Agents
{
    internal class Image2PdfAgent : IAgent
    {
        #region IAgent Members
        public IConverter Create()
        {
            return new Image2Pdf(this._format);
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
                return "Make pdf document from image format";
            }
        }
        #endregion
        public Image2PdfAgent(string format)
        {
            this._format = format;
        }
        #region Private
        string _format;
        #endregion
    }
}
