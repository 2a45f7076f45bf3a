// Stand-in for EvoPdf (a paid PDF library and HTML-to-PDF converter that is not served).
// Only the members that Zaltenor.SmartFormats calls. Filled in by the PDF output work.
using System;
using System.Drawing;
using System.IO;

namespace EvoPdf
{
    public enum PdfPageOrientation { Portrait = 0, Landscape = 1 }
    public enum PdfCompressionLevel { NoCompression = 0, Normal = 1, Best = 2 }
    public enum PdfStandardSubset { Full = 0, PdfA = 1 }
    public enum HorizontalTextAlign { Left = 0, Center = 1, Right = 2, Justify = 3 }
    public enum ViewerPageMode { UseNone = 0, UseOutlines = 1, UseThumbs = 2, FullScreen = 3, UseOC = 4, UseAttachments = 5 }

    public class PdfPageSize
    {
        public static PdfPageSize Letter = new PdfPageSize(612, 792);
        public static PdfPageSize A4 = new PdfPageSize(595, 842);

        public PdfPageSize(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class Margins
    {
        public Margins() { }
        public Margins(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
    }

    public class DocumentInformation
    {
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
        public string Keywords { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class ViewerPreferences
    {
        public ViewerPageMode PageMode { get; set; }
    }

    public class PdfFont { }

    public abstract class PageElement { }

    public class AddElementResult
    {
        public RectangleF EndPageBounds { get { throw new NotImplementedException(); } }
    }

    public class LineStyle
    {
        public float LineWidth { get; set; }
    }

    public class TextElement : PageElement
    {
        public TextElement(float x, float y, string text, Font font) { throw new NotImplementedException(); }
        public TextElement(float x, float y, string text, PdfFont font) { throw new NotImplementedException(); }
        public Color ForeColor { get; set; }
        public int Opacity { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public HorizontalTextAlign TextAlign { get; set; }
    }

    public class ImageElement : PageElement
    {
        public ImageElement(float x, float y, Image image) { throw new NotImplementedException(); }
        public bool RenderMultiFrame { get; set; }
    }

    public class LineElement : PageElement
    {
        public LineElement(float x1, float y1, float x2, float y2) { throw new NotImplementedException(); }
        public LineStyle LineStyle { get { throw new NotImplementedException(); } }
        public Color ForeColor { get; set; }
        public int Opacity { get; set; }
    }

    public class FileAttachmentElement : PageElement
    {
        public FileAttachmentElement(RectangleF bounds, Stream stream, string name) { throw new NotImplementedException(); }
        public FileAttachmentElement(RectangleF bounds, string fileName) { throw new NotImplementedException(); }
    }

    public class Template
    {
        public float Width { get { throw new NotImplementedException(); } }
        public float Height { get { throw new NotImplementedException(); } }
        public void AddElement(PageElement element) { throw new NotImplementedException(); }
    }

    public class PdfPage
    {
        public AddElementResult AddElement(PageElement element) { throw new NotImplementedException(); }
    }

    public class PdfPageCollection
    {
        public int Count { get { throw new NotImplementedException(); } }
        public PdfPage this[int index] { get { throw new NotImplementedException(); } }
        public PdfPage AddNewPage(PdfPageSize pageSize, Margins margins, PdfPageOrientation orientation) { throw new NotImplementedException(); }
    }

    public class Document
    {
        public Document() { throw new NotImplementedException(); }
        public Document(PdfStandardSubset subset) { throw new NotImplementedException(); }
        public Document(Stream stream) { throw new NotImplementedException(); }
        public Document(string fileName) { throw new NotImplementedException(); }

        public string LicenseKey { get; set; }
        public PdfPageCollection Pages { get { throw new NotImplementedException(); } }
        public Margins Margins { get; set; }
        public DocumentInformation DocumentInformation { get { throw new NotImplementedException(); } }
        public PdfCompressionLevel CompressionLevel { get; set; }
        public ViewerPreferences ViewerPreferences { get { throw new NotImplementedException(); } }
        public Template Header { get { throw new NotImplementedException(); } }

        public PdfFont AddFont(Font font) { throw new NotImplementedException(); }
        public Template AddHeaderTemplate(float height) { throw new NotImplementedException(); }
        public void AppendDocument(Document document) { throw new NotImplementedException(); }
        public void RemovePage(int index) { throw new NotImplementedException(); }
        public void Save(Stream stream) { throw new NotImplementedException(); }
        public void Save(string fileName) { throw new NotImplementedException(); }
        public void Close() { throw new NotImplementedException(); }
        public void DetachStream() { throw new NotImplementedException(); }
    }

    public class PdfDocumentOptions
    {
        public PdfPageSize PdfPageSize { get; set; }
        public PdfPageOrientation PdfPageOrientation { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public bool ShowHeader { get; set; }
        public void AddStartDocument(string fileName, bool a, bool b, bool c) { throw new NotImplementedException(); }
    }

    public class PdfHeaderOptions
    {
        public void AddElement(PageElement element) { throw new NotImplementedException(); }
    }

    public class HtmlToPdfConverter
    {
        public string LicenseKey { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get { throw new NotImplementedException(); } }
        public PdfHeaderOptions PdfHeaderOptions { get { throw new NotImplementedException(); } }
        public Document ConvertHtmlToPdfDocumentObject(string html, string baseUrl, string fileName) { throw new NotImplementedException(); }
    }
}
