/*
 * Helpers for PDF work around conversions. It moves data between IConvData and the PDF library's
 * Document, counts embedded files through a second PDF library loaded lazily from the add-in
 * folder, draws a small right-aligned header with a rule beneath it, and attaches files.
 * IncludeAttachment handles one attachment end to end: it converts the attachment to PDF through
 * Factory, directly or via EMF, then either returns the result or merges it after the given PDF.
 * Instance methods share the temp folder given to the constructor, while the unlocked library
 * instance is static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Drawing;
using DebenuPDFLibraryDLL0914;
using EvoPdf;
using Zaltenor.Toys;


namespace Zaltenor.SmartFormats.Converters
{
    public class PdfHelper
    {
        /// <summary>
        /// IncludeAttachment hands this folder to each converter and to MergerPdf.
        /// </summary>
        string tmpFolder;
        /// <summary>
        /// Cached only after a successful unlock. It stays null when loading or unlocking fails, so
        /// the QuickPDF getter tries again on its next call.
        /// </summary>
        private static PDFLibrary _quickPDF;
        public PdfHelper(string tmpFolder)
        {
            this.tmpFolder = tmpFolder;
        }
      
        /// <summary>
        /// Create a readable from data
        /// If data contains a stream then will return  the steam, it's caller responsibility by correctly
        /// configure the position of the stream.
        /// Otherwise will open the file in the data ad return as stream.
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>Stream</returns>
        System.IO.Stream CreateStreamFromData(IConvData data)
        {
            Stream stream = null;
            // Stream data is rewound to 0 here and stays owned by data. A file instead yields a
            // new read-only FileStream that the caller must dispose.
            if ((data.Status & ConvDataState.Stream) != 0)
            {
                data.Stream.Position = 0;
                stream = data.Stream;
            }
            else
            {
                stream = new FileStream(data.FileName, FileMode.Open, FileAccess.Read);
            }
            return stream;
        }

        /// <summary>
        /// Returns current add-in folder path
        /// </summary>
        static string ThisAssemblyAddinFolder
        {
            get
            {
                // Any failure, or a folder that does not exist, yields an empty string, so
                // Path.Combine then returns the bare DLL name.
                string folder = string.Empty;
                try
                {
                    Assembly thisAssembly = typeof(PdfHelper).Assembly;
                    // CodeBase is a file URI, so it goes through Uri.LocalPath before the
                    // directory is taken.
                    Uri u = new Uri(thisAssembly.CodeBase);

                    folder = Path.GetDirectoryName(u.LocalPath);
                    if (!Directory.Exists(folder))
                    {
                        folder = string.Empty;
                    }
                }
                catch
                { }

                return folder;
            }
        }

        internal static PDFLibrary QuickPDF
        {
            get
            {
                // Loads the native DLL that matches the process width (an IntPtr.Size of 8 means
                // 64-bit) and unlocks it. Any exception, or an unlock result other than 1, leaves
                // the cache null and the getter returns null.
                if (_quickPDF == null)
                {
                    try
                    {
                        string dllPath;

                        if (System.IntPtr.Size == 8)
                        {
                            dllPath = System.IO.Path.Combine(ThisAssemblyAddinFolder, @"DebenuPDFLibrary64DLL0914.dll");
                        }
                        else
                        {
                            dllPath = System.IO.Path.Combine(ThisAssemblyAddinFolder, @"DebenuPDFLibraryDLL0914.dll");
                        }
                        PDFLibrary m_Pdf = new PDFLibrary(dllPath);
                        int nSuccess = m_Pdf.UnlockKey(@"QUICKPDF_UNLOCK_KEY");
                        if (nSuccess == 1)
                        {
                            _quickPDF = m_Pdf;
                        }

                    }
                    catch
                    { }
                }

                return _quickPDF;
            }
        }

        /// <summary>
        /// Get Count of Embedded Files
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public int EmbeddedFilesCount(string filePath)
        {
            // Returns 0 when the library is unavailable, when the file fails to load or when
            // anything throws, so 0 does not tell an error apart from a PDF without attachments.
            PDFLibrary quickPDF = QuickPDF;
            if (quickPDF != null)
            {
                try
                {
                    int returnValue = QuickPDF.LoadFromFile(filePath, "") ;

                    // A result of 1 means the file loaded and became the selected document. Its
                    // index is used to remove it again, so the shared library instance does not
                    // keep it.
                    if (returnValue == 1)
                    {
                        //get the index of the selected document
                        int nIndex = quickPDF.SelectedDocument();
                        int nEmbeddedFilesCount = quickPDF.EmbeddedFileCount();

                        //close the document now finished with it
                        quickPDF.RemoveDocument(nIndex);

                        return nEmbeddedFilesCount;
                    }
                }
                catch
                { }
            }

            return 0;
        }


        /// <summary>
        /// Create PDF-document from IConvData
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>PDFDocument</returns>
        static public Document DocumentFromData(IConvData data)
        {
            Document retval = null;

            // A PDFConvData hands back its own live Document; the check is on the exact type, so
            // subclasses do not match. Other data is opened as a new document from the rewound
            // stream or from the file.
            if (data.GetType() == typeof(PDFConvData))
            {
                PDFConvData pdfData = (PDFConvData)data;
                return pdfData.Document;
            }

            if ((data.Status & ConvDataState.Stream) != 0)
            {
                Stream stream = data.Stream;
                stream.Position = 0;
                retval = Factory.CreateNewDocumentPDF(stream);
            }
            else
            {
                retval = Factory.CreateNewDocumentPDF(data.FileName);
            }
            return retval;
        }

        /// <summary>
        /// Create ConvData from PDFDocument
        /// </summary>
        /// <param name="document">The Document</param>
        /// <returns>IConvData</returns>
        static public IConvData CreateDataFromDocument(Document document)
        {
            // Wraps the document through PDFConvData.CreateFromDoc.
            return PDFConvData.CreateFromDoc(document);
        }

        /// <summary>
        /// The format becomes the extension of a random name in a new temp folder; for example,
        /// "pdf" gives a name ending in ".pdf".
        /// </summary>
        string GetTmpFileName(string format)
        {
            string path = Toys.TempFolder.CreateFolder();

            return Path.Combine(path, Path.GetRandomFileName() + "." + format);
        }

        /// <summary>
        /// The header width is the page width minus the left and right margins. The name sits
        /// right-aligned in a box 10 points high at opacity 50, with a 0.2-wide line at y 10
        /// beneath it. Any failure is rethrown as an ApplicationException.
        /// </summary>
        static public void AddHTMLHeader(HtmlToPdfConverter pdfConverter, string attachment_name)
        {
            Font font = new Font("Times Roman", 8, GraphicsUnit.Point);
            try
            {
                float width = pdfConverter.PdfDocumentOptions.PdfPageSize.Width - pdfConverter.PdfDocumentOptions.LeftMargin - pdfConverter.PdfDocumentOptions.RightMargin;

                TextElement textElement = new TextElement(0, 0, attachment_name, font);
                textElement.ForeColor = Color.Black;
                textElement.Opacity = 50;
                textElement.Height = 10;
                textElement.Width = width;
                textElement.TextAlign = HorizontalTextAlign.Right;

                pdfConverter.PdfHeaderOptions.AddElement(textElement);

                //Create a line and add it to the header
                LineElement line = new LineElement(0, 10, width, 10);
                line.ForeColor = Color.Black;
                line.Opacity = 50;
                pdfConverter.PdfHeaderOptions.AddElement(line);
                line.LineStyle.LineWidth = (float)0.2;
            }
            catch (Exception e)
            {
                throw new System.ApplicationException("Error in PDFHelper.AddHtmlHeader");
            }
            
        }

        /// <summary>
        /// Builds a PDF whose pages come from excelDoc, added as a start document, with the
        /// attachment name as a header on each page. The result is saved beside the input as
        /// name.heading plus the original extension, and that path is returned.
        /// </summary>
        static public string AddHtmlHeaderToExcelDoc(string excelDoc, string attachmentName)
        {
            HtmlToPdfConverter pdfConverter = new HtmlToPdfConverter();

            pdfConverter.LicenseKey = "EVOPDF_LICENSE_KEY";

            pdfConverter.PdfDocumentOptions.AddStartDocument(excelDoc, true, true, false);

            //Set if the header should be shown or not
            pdfConverter.PdfDocumentOptions.ShowHeader = true;

            try
            {
                Font font = new Font("Times Roman", 8, GraphicsUnit.Point);

                float width = pdfConverter.PdfDocumentOptions.PdfPageSize.Width - pdfConverter.PdfDocumentOptions.LeftMargin - pdfConverter.PdfDocumentOptions.RightMargin;

                // The text starts 12 points down in a 21-point box, and the rule at y 21 runs from
                // x 14 to the full width.
                TextElement textElement = new TextElement(0, 12, attachmentName, font);
                textElement.ForeColor = Color.Black;
                textElement.Opacity = 50;
                textElement.Height = 21;
                textElement.Width = width;
                textElement.TextAlign = HorizontalTextAlign.Right;
                pdfConverter.PdfHeaderOptions.AddElement(textElement);
                
                //Create a line and add it to the header
                LineElement line = new LineElement(14, 21, width, 21);
                line.ForeColor = Color.Black;
                line.Opacity = 50;
                pdfConverter.PdfHeaderOptions.AddElement(line);
                line.LineStyle.LineWidth = (float)0.2;
            }
            catch (Exception e)
            {
                throw new System.ApplicationException("Error in PDFHelper.AddHtmlHeader");
            }

            string path = Path.GetFileNameWithoutExtension(excelDoc);
            string ext = Path.GetExtension(excelDoc);
            string dir = Path.GetDirectoryName(excelDoc);
            // For example, out\book.pdf becomes out\book.heading.pdf.
            string inFile = Path.Combine(dir, path + ".heading" + ext);

            Document document = pdfConverter.ConvertHtmlToPdfDocumentObject("", "", inFile);
            document.LicenseKey = "EVOPDF_LICENSE_KEY";
            // The last page, the one produced from the empty HTML string, is removed, so only the
            // start document's pages remain.
            document.RemovePage(document.Pages.Count - 1);

            document.Save(inFile);
            document.Close();
            document = null;
            return inFile;
        }

        /// <summary>
        /// Uses a header template 21 points high. The text takes the upper part, (21 - 1) / 2 = 10
        /// points, and the line runs at that y from x 20 to the full header width.
        /// </summary>
        static public void AddHTMLHeader(Document document, string attachment_name)
        {
            Font font = new Font("Times Roman", 8, GraphicsUnit.Point);
            try
            {
                // Add a header template with a height of 21 points.
                Template headerTemplate = document.AddHeaderTemplate(21);

                TextElement textElement = new TextElement(0, 0, attachment_name, font);
                textElement.ForeColor = Color.Black;
                textElement.Opacity = 50;
                textElement.Width = document.Header.Width;
                textElement.Height = (document.Header.Height-1)/2;
                textElement.TextAlign = HorizontalTextAlign.Right;
               
                headerTemplate.AddElement(textElement);
                
                //Create a line and add it to the header
                LineElement line = new LineElement(20, textElement.Height, document.Header.Width, textElement.Height);
                line.LineStyle.LineWidth = (float)0.2;
                line.ForeColor = Color.Black;
                line.Opacity = 50;
                headerTemplate.AddElement(line);
            }
            catch (Exception e)
            {
                throw new System.ApplicationException("Error in PDFHelper.AddHtmlHeader");
            }
            
        }

        public IConvData EmbedAttachment(IConvData pdf, IConvData attachment)
        {
            Document document = DocumentFromData(pdf);
            FileAttachmentElement fileElement = null;
            // A stream attachment is named "attach" because no file name is available, while a
            // file attachment is taken from its path. Both use a zero-size rectangle at the
            // origin.
            if ((attachment.Status & ConvDataState.Stream) != 0)
            {
                attachment.Stream.Position = 0;
                fileElement = new FileAttachmentElement(new System.Drawing.RectangleF(new System.Drawing.PointF(0, 0), new System.Drawing.SizeF(0, 0)), attachment.Stream, "attach");
            }
            else
            {
                fileElement = new FileAttachmentElement(new System.Drawing.RectangleF(new System.Drawing.PointF(0, 0), new System.Drawing.SizeF(0, 0)), attachment.FileName);
            }
            // A PDF with no pages gets nothing attached but is still wrapped and returned.
            if (document.Pages.Count > 0)
            {
                document.Pages[0].AddElement(fileElement);
            }
            return CreateDataFromDocument(document);
        }
        /// <summary>
        /// Embed attachment list into PDF-document 
        /// </summary>
        /// <param name="pdf">Target pdf doc</param>
        /// <param name="fileList">Files to be attached into pdf</param>
        /// <returns>ConvData</returns>
        public IConvData EmbedAttachmentList(IConvData pdf, List<AttachmentInfo> fileList)
        {
            Document document = DocumentFromData(pdf);
            document.LicenseKey = "EVOPDF_LICENSE_KEY";
            if (document.Pages.Count > 0)
            {
                // The viewer is set to open with the attachments pane. Each listed path becomes a
                // zero-size attachment on the first page, and with no pages only the license key
                // changes.
                document.ViewerPreferences.PageMode = ViewerPageMode.UseAttachments;

                foreach (AttachmentInfo fileInfo in fileList)
                {
                    FileAttachmentElement fileElement = new FileAttachmentElement(new System.Drawing.RectangleF(new System.Drawing.PointF(0, 0), new System.Drawing.SizeF(0, 0)), fileInfo.Path);
                    document.Pages[0].AddElement(fileElement);
                }
            }
            return CreateDataFromDocument(document);
        }

        public IConvData IncludeAttachment(string pdfFileName, IConvData pdf, IConvData attachment, PropertyStorage ps, 
            Microsoft.Office.Interop.Outlook._Application app, Redemption.RDOSession rdoSession, ExportToHTMLDelegate exportToHtml,
            Func<string, Redemption.RDOMail, List<AttachmentInfo>> saveAttachments,
            Func<IConvData, string, List<AttachmentInfo>, Redemption.RDOMail, IConvData> includeAttachments,
            Redemption.RDOMail mail)
        {
            // Returns null when the attachment has no extension, when no converter route exists,
            // when a conversion gives null or when any step throws. The attachment must be
            // file-backed, because FileName throws for stream data outside the try block.
            IConvData ret;
            IConverter conv = null;
            Factory f = new Factory(false);
            string extention = Path.GetExtension(attachment.FileName);
            if (!String.IsNullOrEmpty(extention))
            {
                // Strips the leading dot, so ".docx" becomes "docx", before ExtAlias maps aliases
                // to a canonical extension.
                extention = extention.Remove(0, 1);
            }
            else
            {
                return null;
            }
            extention = ExtAlias.GetExt(extention);
            try
            {
                IConvData newPDF;
                // A PDF attachment is used as it is, without conversion.
                if (extention == "pdf")
                {
                    newPDF = attachment;
                }
                else
                {
                    
                    conv = f.GetConverter(extention, "pdf");
                    if (conv == null) // if conversion from source format to pdf is missing, get converter to emf for further conversion to pdf
                    {
                        conv = f.GetConverter(extention, "emf");
                        // Both routes give the converter the same temp folder, properties and
                        // Outlook-related hooks, so the conversion runs with the caller's
                        // settings.
                        conv.TempFolder = tmpFolder;
                        conv.Properties.Add(ps);
                        if (conv == null) throw new Exception(); // will be caught later and null returned
                        conv.App = app;
                        conv.RdoSession = rdoSession;
                        conv.ExportToHTML = exportToHtml;
                        conv.SaveAttachments = saveAttachments;
                        conv.PdfFileName = pdfFileName;
                        conv.IncludeAttachments = includeAttachments;
                        // The intermediate EMF data and the EMF-to-PDF converter are disposed when
                        // this block ends. The cast requires the first step to return a ConvData.
                        using (var tmp = (ConvData)conv.Convert(attachment))
                        using (var emfConv = f.GetConverter("emf", "pdf"))
                            newPDF = emfConv.Convert(tmp);
                    }
                    else
                    {
                        conv.TempFolder = tmpFolder;
                        conv.Properties.Add(ps);
                        conv.App = app;
                        conv.RdoSession = rdoSession;
                        conv.ExportToHTML = exportToHtml;
                        conv.SaveAttachments = saveAttachments;
                        conv.PdfFileName = pdfFileName;
                        conv.IncludeAttachments = includeAttachments;
                        newPDF = conv.Convert(attachment);
                    }
                    if (newPDF == null)
                        return null;
                    // Nulled after disposal so the finally block does not dispose it a second
                    // time.
                    conv.Dispose();
                    conv = null;
                }
                IConvData emb = newPDF;
                // Records which attachment this PDF came from.
                emb.Source = attachment.FileName;
                // When the target is a PDFConvData flagged Default, the converted attachment
                // becomes the result directly. Otherwise MergerPdf merges pdf first and emb
                // second, and both inputs are disposed, so the caller must not use pdf afterwards.
                if (pdf is PDFConvData && (pdf as PDFConvData).Default)
                {
                    ret = emb;
                }
                else
                {
                    Mergers.MergerPdf m = new Mergers.MergerPdf(tmpFolder);
                    ret = m.Merge(pdf, emb);
                    pdf.Dispose();
                    pdf = null;
                    emb.Dispose();
                    emb = null;
                }
            }
            catch (Exception e)
            {
                ret = null;
            }
            finally
            {
                // The converter is released also when it gave null or a step threw.
                if (conv != null)
                    conv.Dispose();
            }
            
            return ret;
            
        }
    }
}
