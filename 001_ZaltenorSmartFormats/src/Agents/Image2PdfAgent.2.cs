/*
 * Agent that turns one image format, named by the string given at construction, into PDF. Each
 * Create yields a new Image2Pdf, which loads the image itself, so one converter type serves every
 * source format.
 */
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    class Image2PdfAgent : IAgent
    {
        private string _from;
        internal Image2PdfAgent(string from)
        {
            _from = from;
        }

        #region IAgent Members

        public string Description
        {
            get
            {
                return _from.ToUpper() + " to PDF converter (Adobe Portable Document Format)";
            }
        }

        public string From
        {
            get { return _from; }
        }

        public string To
        {
            get { return "pdf"; }
        }

        public int Weight
        {
            get
            {
                // Bitmap sources get weight 1 and every other source 0. For example, From "bmp"
                // gives 1 and "png" gives 0; the comparison is case-sensitive, so "BMP" also gives
                // 0.
                return (_from == "bmp") ? 1 : 0;
            }
        }

        #endregion

        public IConverter Create()
        {
            return new Image2Pdf();
        }
    }
}
