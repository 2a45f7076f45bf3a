/*
 * Fills the page that PDFConverter has prepared with one image, loaded by GDI+ from the data's
 * stream or file. An image with more than one page frame, such as a multipage TIFF, is added as a
 * single element with multi-frame rendering turned on; any other image goes in as a plain image
 * element.
 */
using System.Drawing;
using System.Drawing.Imaging;
using EvoPdf;
using System.Windows.Forms;
using System.IO;

namespace Zaltenor.SmartFormats.Converters
{
    class Image2Pdf : PDFConverter
    {
        public Image2Pdf()
        {
        }
        override protected void AddContent(IConvData data, ref Document document)
        {
            // The Status flag picks the source: stream data is read through data.Stream, and
            // anything else is opened by file name.
            using (Image img = (data.Status & ConvDataState.Stream) != 0 ? Image.FromStream(data.Stream) : Image.FromFile(data.FileName))
            {
                if (img.GetFrameCount(FrameDimension.Page) > 1)
                {
                    AddMultipageContent(img, ref document);
                }
                else
                {
                    AddImage(img, ref document);
                }
            }
        }
        private void AddMultipageContent(Image image, ref Document document)
        {
            float margin = 57.600002f;
            ImageElement imageElement = new ImageElement(margin, 0, image);
            imageElement.RenderMultiFrame = true;

            // Elements go on the last page, the one HandleProperties has just added, at a fixed
            // left offset and a top of 0.
            document.Pages[document.Pages.Count - 1].AddElement(imageElement);
        }
        private void AddImage(Image image, ref Document document)
        {
            float margin = 57.600002f;
            ImageElement imageElement = new ImageElement(margin, 0, image);

            document.Pages[document.Pages.Count - 1].AddElement(imageElement);
        }
    }
}
