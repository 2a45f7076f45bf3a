using System;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Interop.PowerPoint;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    /// <summary>
    /// Converts presentations to pdf or xps through PowerPoint. The slides keep their own size;
    /// the only setting is PDF/A.
    /// </summary>
    internal class PowerPointConverter : BaseConverter
    {
        private string _format_to;
        private string _format_from;
        private Microsoft.Office.Interop.PowerPoint.Application powerPoint;
        private bool disposed;
        private bool genPdfA;

        public PowerPointConverter(string from, string to)
        {
            _format_from = from;
            _format_to = to;
        }

        ~PowerPointConverter()
        {
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// PowerPoint is quit only on an explicit Dispose; the finalizer path only sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (powerPoint != null)
                    {
                        powerPoint.Quit();
                        powerPoint = null;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Opens the presentation read-only and without a window in the converter's PowerPoint
        /// instance, so powerPoint must already be assigned.
        /// </summary>
        private Office.Presentation OpenDocument(string filename)
        {
            return this.powerPoint.Presentations.Open(
                filename, ReadOnly: MsoTriState.msoTrue, WithWindow: MsoTriState.msoFalse);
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
        /// Opens the presentation in this converter's PowerPoint and exports it to a temporary file
        /// that the result holds. Data held in memory is first written to a temporary file with the
        /// source extension, as PowerPoint opens files only.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            IConvData holdedFile;
            string fileName = SaveToFile(data, _format_from, out holdedFile);

            Office.Presentation presentation = null;
            try
            {
                if (this.powerPoint == null)
                {
                    this.powerPoint = new Office.ApplicationClass();
                }
                presentation = OpenDocument(fileName);
                HandleProperties();

                string outFile = GetTmpFileName(_format_to);
                Office.PpFixedFormatType format = (_format_to == "xps") ?
                    Office.PpFixedFormatType.ppFixedFormatTypeXPS : Office.PpFixedFormatType.ppFixedFormatTypePDF;
                presentation.ExportAsFixedFormat(outFile, format, UseISO19005_1: genPdfA);
                return ConvData.HoldFile(outFile);
            }
            finally
            {
                if (presentation != null)
                {
                    presentation.Close();
                }
                if (holdedFile != null)
                {
                    holdedFile.Dispose();
                }
            }
        }
    }
}
