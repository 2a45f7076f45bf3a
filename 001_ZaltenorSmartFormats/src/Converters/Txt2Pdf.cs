/*
 * Puts the whole text of the input on the last page of the PDF prepared by PDFConverter, as one
 * text element in a 10-point generic monospace font embedded in the document. The reader detects
 * the encoding from a byte order mark when one is present. Empty input is written as a single
 * newline, so the element always has content to lay out.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using EvoPdf;
using System.Windows.Forms;
using System.IO;
using System.Media;
using Zaltenor.Toys;


namespace Zaltenor.SmartFormats.Converters
{
    class Txt2Pdf : PDFConverter
    {
        public Txt2Pdf()
        {
        }
        override protected void AddContent(IConvData data, ref Document document)
        {
            StreamReader sr = null;
            // Stream data is read through data.Stream from its current position; anything else is
            // opened by file name.
            if ((data.Status & ConvDataState.Stream) != 0)
            {
                sr = new StreamReader(data.Stream, true);
            }
            else
            {
                sr = new StreamReader(data.FileName, true);
            }

            using (sr)
            using (Font font = new Font(FontFamily.GenericMonospace, 10, GraphicsUnit.Point))
            {
                // Call AddFont method to get the embedded font
                PdfFont pdfFont = document.AddFont(font);
                float top = 10;

                string txt = sr.ReadToEnd();
                float margin = 57.600002f;
                TextElement textElement;
                if (String.IsNullOrEmpty(txt))
                {
                    textElement = new TextElement(margin, top, "\n", pdfFont);
                }
                else
                {
                    textElement = new TextElement(margin, top, txt, pdfFont);
                }
                // The result reports the bounds on the page where the text ended, and top is set
                // 10 points below that.
                AddElementResult res = document.Pages[document.Pages.Count - 1].AddElement(textElement);
                
                top = res.EndPageBounds.Bottom + 10;
                sr.Close();
            }
        }
    }
}
