using System;
using Office = Microsoft.Office.Interop.Word;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    /// <summary>
    /// Converts documents to pdf or xps through Word. The document keeps its own page setup; the
    /// only setting is PDF/A.
    /// </summary>
    internal class WordConverter : BaseConverter
    {
        private string _format_to;
        private string _format_from;
        private Microsoft.Office.Interop.Word.Application word;
        private bool disposed;
        private bool genPdfA;

        public WordConverter(string from, string to)
        {
            _format_from = from;
            _format_to = to;
        }

        ~WordConverter()
        {
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Word is quit only on an explicit Dispose; the finalizer path only sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (word != null)
                    {
                        word.Quit(false);
                        word = null;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Opens the document read-only and hidden in the converter's Word instance, so word must
        /// already be assigned.
        /// </summary>
        private Office.Document OpenDocument(string filename)
        {
            return this.word.Documents.Open(filename, ReadOnly: true, Visible: false);
        }

        /// <summary>
        /// "ISO 19005-1 (PDF/A)" is read after "StandardSubset", so it decides when both are set.
        /// Empty values leave genPdfA unchanged.
        /// </summary>
        private void HandleProperties()
        {
            string value = Properties["StandardSubset"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                genPdfA = value.ToLower() == "pdf/a";
            }

            value = Properties["ISO 19005-1 (PDF/A)"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                genPdfA = value.ToLower() == "true";
            }
        }

        /// <summary>
        /// Opens the document in this converter's Word and exports it to a temporary file that the
        /// result holds. Data held in memory is first written to a temporary file with the source
        /// extension, as Word opens files only.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            IConvData holdedFile;
            string fileName = SaveToFile(data, _format_from, out holdedFile);

            Office.Document document = null;
            try
            {
                if (this.word == null)
                {
                    this.word = new Office.ApplicationClass();
                }
                document = OpenDocument(fileName);
                HandleProperties();

                string outFile = GetTmpFileName(_format_to);
                Office.WdExportFormat format = (_format_to == "xps") ?
                    Office.WdExportFormat.wdExportFormatXPS : Office.WdExportFormat.wdExportFormatPDF;
                document.ExportAsFixedFormat(outFile, format, UseISO19005_1: genPdfA);
                return ConvData.HoldFile(outFile);
            }
            finally
            {
                if (document != null)
                {
                    document.Close(false);
                }
                if (holdedFile != null)
                {
                    holdedFile.Dispose();
                }
            }
        }
    }
}
