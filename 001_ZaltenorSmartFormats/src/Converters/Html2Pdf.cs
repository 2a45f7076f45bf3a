using System;
using System.IO;
using System.Reflection;
using EvoPdf;
using Zaltenor.Export;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Converts an HTML file to PDF through EvoPdf, writing memory-held input to a temporary file
    /// first. Page size, orientation, PDF/A and the document information come from the "pdf"
    /// properties.
    /// </summary>
    internal class Html2Pdf : BaseConverter
    {
        public Html2Pdf()
        {
            Properties = Factory.DefaultProperties("pdf");
        }

        /// <summary>
        /// Extension of the temporary file that memory-held input is written to; the converter reads
        /// the file by its extension.
        /// </summary>
        protected virtual string Extension
        {
            get { return "html"; }
        }

        public override IConvData Convert(IConvData data)
        {
            IConvData holdedFile;
            string fileName = SaveToFile(data, Extension, out holdedFile);

            try
            {
                HtmlToPdfConverter pdfConverter = new HtmlToPdfConverter();
                pdfConverter.LicenseKey = Const.EvoPDFLicenseKey;
                HandleProperties(pdfConverter);

                // The proxy is used only when a host is set and the port is within 1 to 65535.
                if (!string.IsNullOrEmpty(Factory.PdfProxyHost) && Factory.PdfProxyPort > 0 && Factory.PdfProxyPort <= 65535)
                {
                    pdfConverter.ProxyOptions.Type = NetworkProxyType.Http;
                    pdfConverter.ProxyOptions.HostName = Factory.PdfProxyHost;
                    pdfConverter.ProxyOptions.PortNumber = Factory.PdfProxyPort;
                    if (!string.IsNullOrEmpty(Factory.PdfProxyUser))
                        pdfConverter.ProxyOptions.Username = Factory.PdfProxyUser;
                    if (!string.IsNullOrEmpty(Factory.PdfProxyPassword))
                        pdfConverter.ProxyOptions.Password = Factory.PdfProxyPassword;
                }

                // The breadcrumb, for example "a.msg->b.doc", becomes the header of every page.
                if (data.BrCumbElem != null)
                {
                    pdfConverter.PdfDocumentOptions.ShowHeader = true;
                    PdfHelper.AddHTMLHeader(pdfConverter, data.BrCumbElem.ToString());
                }

                Document document = pdfConverter.ConvertUrlToPdfDocumentObject(fileName);
                HandleDocumentInformation(document);
                return PdfHelper.CreateDataFromDocument(document);
            }
            finally
            {
                // The temporary HTML file is released only after rendering has finished with it.
                if (holdedFile != null)
                    holdedFile.Dispose();
            }
        }

        /// <summary>
        /// The page size is matched against a PdfPageSize field by name, or is Custom, as PDFConverter
        /// does; an unknown name keeps Letter. The margins are those PDFConverter gives its pages.
        /// </summary>
        void HandleProperties(HtmlToPdfConverter pdfConverter)
        {
            PdfDocumentOptions options = pdfConverter.PdfDocumentOptions;
            options.PdfPageSize = PdfPageSize.Letter;
            string valStr = Properties["PageSize"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                FieldInfo fi = typeof(PdfPageSize).GetField(valStr);
                if (fi != null)
                {
                    options.PdfPageSize = (PdfPageSize)fi.GetValue(null);
                }
            }
            options.PdfPageSize = PDFConverter.CustomPageSize(Properties, options.PdfPageSize);

            valStr = Properties["Orientation"].Value;
            options.PdfPageOrientation = (valStr != null && valStr.ToUpper() == "LANDSCAPE") ? PdfPageOrientation.Landscape : PdfPageOrientation.Portrait;

            // The same two settings that Factory.CreateNewDocumentPDF reads.
            if (Properties["StandardSubset"].Value.ToLower() == "pdf/a" || Properties["ISO 19005-1 (PDF/A)"].Value.ToLower() == "true")
            {
                options.PdfStandardSubset = PdfStandardSubset.PdfA;
            }

            float margin = 14.400001f;
            options.LeftMargin = 0;
            options.RightMargin = margin;
            options.TopMargin = margin;
            options.BottomMargin = margin;
        }

        /// <summary>
        /// Empty values leave the document information unchanged.
        /// </summary>
        void HandleDocumentInformation(Document document)
        {
            document.DocumentInformation.CreationDate = DateTime.Now;
            if (!String.IsNullOrEmpty(Properties["Author"].Value))
                document.DocumentInformation.Author = Properties["Author"].Value;
            if (!String.IsNullOrEmpty(Properties["Subject"].Value))
                document.DocumentInformation.Subject = Properties["Subject"].Value;
            if (!String.IsNullOrEmpty(Properties["Title"].Value))
                document.DocumentInformation.Title = Properties["Title"].Value;
            if (!String.IsNullOrEmpty(Properties["Keywords"].Value))
                document.DocumentInformation.Keywords = Properties["Keywords"].Value;
        }
    }

    /// <summary>
    /// Converts a MIME HTML (.mht) file: the page inside it is what is laid out.
    /// </summary>
    internal class Mht2Pdf : Html2Pdf
    {
        protected override string Extension
        {
            get { return "mht"; }
        }
    }
}
