/*
 * Holds one EvoPdf document as conversion data. Document and Stream serialize it on demand, Save
 * writes it to a file and releases it, and Dispose drops the reference. Status always reports a
 * stream.
 */
using System;
using System.IO;
using EvoPdf;
using Zaltenor.Toys;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats
{
    /// <summary>
    /// Class provided storage of PDF documents
    /// </summary>
    public class PDFConvData : IConvData, IDisposable
    {
        /// <summary>
        /// Internal EvoPdf.Document storage
        /// </summary>
        Document _doc = null;
        public BrCumbElem BrCumbElem { get; set; }
        public bool Default { get; set; }
        public string Source { get; set; }
        public bool MergeFailure { get; set; }
        public int MergeErrorCode { get; set; }
        /// <summary>
        /// A null document gives null rather than an empty wrapper.
        /// </summary>
        public static PDFConvData CreateFromDoc(Document doc)
        {
            PDFConvData ret = null;
            if (doc != null)
            {
                ret = new PDFConvData();
                ret._doc = doc;
            }
            return ret;
        }

        internal Document Document
        {
            get
            {
                // Every read saves the document to memory, closes it and reloads it, so each
                // access returns a new Document and closes any reference taken earlier. Checking
                // Document != null and then reading Document.Pages round-trips the document twice.
                if (this._doc != null)
                {
                    MemoryStream ms = new MemoryStream();
                    _doc.Save(ms);
                    _doc.Close();
                    _doc = null;
                    ms.Position = 0;
                    _doc = Factory.CreateNewDocumentPDF(ms);
                    return _doc;
                }
                return null;
            }
        }
        #region IConvData Members

        public string FileName
        {
            get 
			{
				// Always empty; since Status reports Stream, readers take Stream instead.
				return string.Empty;
			}
        }
        public Stream Stream
        {
            get 
			{
				// Each read returns a new MemoryStream rewound to position 0 for the caller, while
				// the document itself stays held.
				if (this._doc != null)
                {
                    MemoryStream ms = new MemoryStream();
                    _doc.Save(ms);
                    _doc.DetachStream();
                    ms.Position = 0;
                    return ms;
                }
                return null;
			}
        }

        public bool Empty
        {
            get
            {
                if (this._doc == null)
                    return true;
                return false;
            }
        }

        public ConvDataState Status
        {
            get
            {
                return ConvDataState.Stream;
            }
        }

        public void Save(string pathToFile)
        {
            if (this._doc != null)
            {
                _doc.Save(pathToFile);
                _doc.Close();
                // The closed document is let go, so it is not read or saved again.
                _doc = null;
            }
        }
        #endregion
        #region IDisposable Members
        bool disposed = false;
        void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and only the reference is cleared here.
            if (!disposed)
            {
                _doc = null;
                disposed = true;
            }
        }
        public virtual void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
