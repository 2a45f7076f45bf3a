using System;
using System.IO;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Функция преобразования PDF в тект
    /// </summary>
    public class PDFToText : BaseConverter
    {
        public override IConvData Convert(IConvData data, DateTime maxExportTime)
        {
            StringBuilder sb = new StringBuilder();

            // 'using' will also close the stream when done.
            PdfDocument document = data.Status == ConvDataState.Memory ?
                PdfReader.Open(data.Stream, PdfDocumentOpenMode.ReadOnly) :
                PdfReader.Open(data.FileName, PdfDocumentOpenMode.ReadOnly);
            // The document opened above is disposed here whether it came from the stream or from
            // the file name.
            using (document)
            {
                foreach (PdfPage page in document.Pages)
                {
                    var lines = page.ExtractText();
                    // Text fragments within a page are joined by CRLF, and each page ends with one.
                    sb.Append(string.Join("\r\n", lines)).Append("\r\n");
                }
            }
            return ConvData.CreateFromString(sb.ToString());
        }
    }
}
