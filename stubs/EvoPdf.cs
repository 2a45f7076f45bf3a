// Stand-in for EvoPdf (a paid PDF library and HTML-to-PDF converter that is not served).
// Only the members that Zaltenor.SmartFormats calls. The PDF work is done by PDFsharp: this file holds
// the document, its pages and settings; EvoPdfElements.cs the page elements and fonts; EvoPdfHtml.cs
// the HTML converter. No licence is held: every LicenseKey counts as missing, and each page carries
// one small evaluation line, as an unlicensed copy would.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace EvoPdf
{
    public enum PdfPageOrientation { Portrait = 0, Landscape = 1 }
    public enum PdfCompressionLevel { NoCompression = 0, Normal = 1, Best = 2 }
    public enum PdfStandardSubset { Full = 0, PdfA = 1 }
    public enum HorizontalTextAlign { Left = 0, Center = 1, Right = 2, Justify = 3 }
    public enum ViewerPageMode { UseNone = 0, UseOutlines = 1, UseThumbs = 2, FullScreen = 3, UseOC = 4, UseAttachments = 5 }

    /// <summary>
    /// Page sizes in points (1/72 inch). The public static fields are the choices: callers list them
    /// by reflection and pick one by name, so this class has no other public fields.
    /// </summary>
    public class PdfPageSize
    {
        public static readonly PdfPageSize A0 = Mm(841, 1189);
        public static readonly PdfPageSize A1 = Mm(594, 841);
        public static readonly PdfPageSize A2 = Mm(420, 594);
        public static readonly PdfPageSize A3 = Mm(297, 420);
        public static readonly PdfPageSize A4 = Mm(210, 297);
        public static readonly PdfPageSize A5 = Mm(148, 210);
        public static readonly PdfPageSize A6 = Mm(105, 148);
        public static readonly PdfPageSize A7 = Mm(74, 105);
        public static readonly PdfPageSize A8 = Mm(52, 74);
        public static readonly PdfPageSize B0 = Mm(1000, 1414);
        public static readonly PdfPageSize B1 = Mm(707, 1000);
        public static readonly PdfPageSize B2 = Mm(500, 707);
        public static readonly PdfPageSize B3 = Mm(353, 500);
        public static readonly PdfPageSize B4 = Mm(250, 353);
        public static readonly PdfPageSize B5 = Mm(176, 250);
        public static readonly PdfPageSize Letter = new PdfPageSize(612, 792);
        public static readonly PdfPageSize HalfLetter = new PdfPageSize(396, 612);
        public static readonly PdfPageSize Legal = new PdfPageSize(612, 1008);
        public static readonly PdfPageSize Executive = new PdfPageSize(522, 756);
        public static readonly PdfPageSize Tabloid = new PdfPageSize(792, 1224);
        public static readonly PdfPageSize Ledger = new PdfPageSize(1224, 792);

        public PdfPageSize(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }

        static PdfPageSize Mm(float width, float height)
        {
            return new PdfPageSize(width * 72 / 25.4f, height * 72 / 25.4f);
        }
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

    /// <summary>The document's Info dictionary.</summary>
    public class DocumentInformation
    {
        readonly Document _doc;
        internal DocumentInformation(Document doc) { _doc = doc; }

        public string Author { get { return _doc.Pdf.Info.Author; } set { _doc.Pdf.Info.Author = value; } }
        public string Subject { get { return _doc.Pdf.Info.Subject; } set { _doc.Pdf.Info.Subject = value; } }
        public string Title { get { return _doc.Pdf.Info.Title; } set { _doc.Pdf.Info.Title = value; } }
        public string Keywords { get { return _doc.Pdf.Info.Keywords; } set { _doc.Pdf.Info.Keywords = value; } }
        public DateTime CreationDate { get { return _doc.Pdf.Info.CreationDate; } set { _doc.Pdf.Info.CreationDate = value; } }
    }

    public class ViewerPreferences
    {
        readonly Document _doc;
        internal ViewerPreferences(Document doc) { _doc = doc; }

        /// <summary>The panel a viewer shows when it opens the document.</summary>
        public ViewerPageMode PageMode
        {
            get { return (ViewerPageMode)(int)_doc.Pdf.PageMode; }
            set { _doc.Pdf.PageMode = (PdfPageMode)(int)value; }
        }
    }

    public class AddElementResult
    {
        internal AddElementResult(PdfPage endPage, System.Drawing.RectangleF bounds)
        {
            EndPage = endPage;
            EndPageBounds = bounds;
        }
        /// <summary>The page where the element ends (text may run on over new pages).</summary>
        public PdfPage EndPage { get; private set; }
        /// <summary>Where the element ends on that page, inside the page's margins.</summary>
        public System.Drawing.RectangleF EndPageBounds { get; private set; }
    }

    /// <summary>
    /// One page: its PDFsharp page with the size, margins and orientation it was made with. Element
    /// positions are taken inside the margins, below the document's header.
    /// </summary>
    public class PdfPage
    {
        internal PdfPage(Document doc, PdfSharp.Pdf.PdfPage page, PdfPageSize size, Margins margins, PdfPageOrientation orientation)
        {
            Document = doc;
            Page = page;
            Size = size;
            Margins = margins ?? new Margins();
            Orientation = orientation;
            ShowHeader = true;
        }

        internal Document Document { get; private set; }
        internal PdfSharp.Pdf.PdfPage Page { get; set; }
        internal PdfPageSize Size { get; private set; }
        internal Margins Margins { get; private set; }
        internal PdfPageOrientation Orientation { get; private set; }
        internal bool ShowHeader { get; set; }
        internal bool HeaderDrawn { get; set; }

        internal double Left { get { return Margins.Left; } }
        internal double Right { get { return Page.Width.Point - Margins.Right; } }
        internal double Top { get { return Margins.Top + (ShowHeader && Document.Header != null ? Document.Header.Height : 0); } }
        internal double Bottom { get { return Page.Height.Point - Margins.Bottom; } }

        internal XGraphics Graphics()
        {
            return XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append);
        }

        /// <summary>A new page of the same size, margins and orientation, at the end of the document.</summary>
        internal PdfPage NextPage()
        {
            return Document.Pages.AddNewPage(Size, Margins, Orientation);
        }

        public AddElementResult AddElement(PageElement element)
        {
            return element.AddTo(this);
        }
    }

    public class PdfPageCollection
    {
        readonly Document _doc;
        internal readonly List<PdfPage> List = new List<PdfPage>();
        internal PdfPageCollection(Document doc) { _doc = doc; }

        public int Count { get { return List.Count; } }
        public PdfPage this[int index] { get { return List[index]; } }

        public PdfPage AddNewPage(PdfPageSize pageSize, Margins margins, PdfPageOrientation orientation)
        {
            PdfSharp.Pdf.PdfPage page = _doc.Pdf.AddPage();
            bool landscape = orientation == PdfPageOrientation.Landscape;
            page.Width = XUnit.FromPoint(landscape ? pageSize.Height : pageSize.Width);
            page.Height = XUnit.FromPoint(landscape ? pageSize.Width : pageSize.Height);
            PdfPage res = new PdfPage(_doc, page, pageSize, margins, orientation);
            List.Add(res);
            return res;
        }
    }

    /// <summary>
    /// A PDF document over a PDFsharp document. PDFsharp writes a document only once, so each Save
    /// writes the pages out and reads them back in, and the document stays open for more work.
    /// </summary>
    public class Document
    {
        const string EvaluationKey = "/EvoPdfEvaluation";
        const string EvaluationText = "Evaluation copy: created without a licence key for the PDF library";

        PdfStandardSubset _subset;
        byte[] _loaded;

        public Document() : this(PdfStandardSubset.Full) { }

        /// <summary>PdfA is recorded and applied when saving, as far as PDFsharp can (output intent, metadata).</summary>
        public Document(PdfStandardSubset subset)
        {
            _subset = subset;
            Init();
            Pdf = new PdfSharp.Pdf.PdfDocument();
        }

        /// <summary>Reads a PDF from the stream's position to its end; the stream is not kept.</summary>
        public Document(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            Init();
            Load(ms.ToArray());
        }

        public Document(string fileName)
        {
            Init();
            Load(File.ReadAllBytes(fileName));
        }

        void Init()
        {
            Fonts.Install();
            Pages = new PdfPageCollection(this);
            DocumentInformation = new DocumentInformation(this);
            ViewerPreferences = new ViewerPreferences(this);
            Margins = new Margins();
            CompressionLevel = PdfCompressionLevel.Normal;
        }

        internal PdfSharp.Pdf.PdfDocument Pdf { get; private set; }

        /// <summary>Kept, never checked: no key is valid for this stand-in.</summary>
        public string LicenseKey { get; set; }
        public PdfPageCollection Pages { get; private set; }
        public Margins Margins { get; set; }
        public DocumentInformation DocumentInformation { get; private set; }
        public PdfCompressionLevel CompressionLevel { get; set; }
        public ViewerPreferences ViewerPreferences { get; private set; }
        public Template Header { get; internal set; }

        public PdfFont AddFont(System.Drawing.Font font)
        {
            return new PdfFont(font);
        }

        /// <summary>
        /// A header as wide as the first page inside the document's margins (Letter when there is no
        /// page yet). Its elements are drawn on every page when the document is saved, and content
        /// added afterwards starts below it.
        /// </summary>
        public Template AddHeaderTemplate(float height)
        {
            float width = Pages.Count > 0 ? (float)Pages[0].Page.Width.Point : PdfPageSize.Letter.Width;
            Header = new Template(width - Margins.Left - Margins.Right, height);
            return Header;
        }

        /// <summary>Copies the other document's pages (as it would save them) to the end of this one.</summary>
        public void AppendDocument(Document document)
        {
            PdfSharp.Pdf.PdfDocument source = PdfReader.Open(new MemoryStream(document.SaveToBytes()), PdfDocumentOpenMode.Import);
            for (int i = 0; i < source.PageCount; i++)
            {
                PdfPage from = document.Pages[i];
                Pages.List.Add(new PdfPage(this, Pdf.AddPage(source.Pages[i]), from.Size, from.Margins, from.Orientation));
            }
        }

        public void RemovePage(int index)
        {
            Pdf.Pages.RemoveAt(index);
            Pages.List.RemoveAt(index);
        }

        public void Save(Stream stream)
        {
            byte[] bytes = SaveToBytes();
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, SaveToBytes());
        }

        public void Close()
        {
            if (Pdf != null)
                Pdf.Dispose();
            Pdf = null;
            Pages.List.Clear();
        }

        /// <summary>The document holds no caller's stream (a loaded stream is read whole), so there is nothing to let go.</summary>
        public void DetachStream()
        {
        }

        /// <summary>
        /// Draws what is drawn at saving (header, evaluation line), writes the PDF, and reads it back
        /// so the document can be changed and saved again. A document without pages gets one blank
        /// Letter page, since a PDF needs one.
        /// </summary>
        internal byte[] SaveToBytes()
        {
            if (Pages.Count == 0)
                Pages.AddNewPage(PdfPageSize.Letter, Margins, PdfPageOrientation.Portrait);
            Decorate();
            if (_subset == PdfStandardSubset.PdfA && !Pdf.Internals.Catalog.Elements.ContainsKey("/OutputIntents"))
                Pdf.SetPdfA();
            Pdf.Options.NoCompression = CompressionLevel == PdfCompressionLevel.NoCompression;
            Pdf.Options.CompressContentStreams = CompressionLevel != PdfCompressionLevel.NoCompression;
            Pdf.Options.FlateEncodeMode = CompressionLevel == PdfCompressionLevel.Best ? PdfFlateEncodeMode.BestCompression : PdfFlateEncodeMode.Default;
            MemoryStream ms = new MemoryStream();
            Pdf.Save(ms, false);
            Load(ms.ToArray());
            return _loaded;
        }

        void Load(byte[] bytes)
        {
            _loaded = bytes;
            Pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify);
            if (Pages.Count == Pdf.PageCount)
            {
                for (int i = 0; i < Pdf.PageCount; i++)
                    Pages.List[i].Page = Pdf.Pages[i];
                return;
            }
            Pages.List.Clear();
            foreach (PdfSharp.Pdf.PdfPage page in Pdf.Pages)
            {
                PdfPageSize size = new PdfPageSize((float)page.Width.Point, (float)page.Height.Point);
                Pages.List.Add(new PdfPage(this, page, size, Margins, PdfPageOrientation.Portrait));
            }
        }

        /// <summary>
        /// The header goes once on each page that shows it; the evaluation line once on each page
        /// that does not carry it yet (the page's dictionary records it, so reloading adds no second).
        /// </summary>
        void Decorate()
        {
            foreach (PdfPage page in Pages.List)
            {
                bool header = Header != null && page.ShowHeader && !page.HeaderDrawn;
                bool evaluation = !page.Page.Elements.ContainsKey(EvaluationKey);
                if (!header && !evaluation)
                    continue;
                using (XGraphics g = page.Graphics())
                {
                    if (header)
                        Header.Draw(g, page.Margins.Left, page.Margins.Top);
                    page.HeaderDrawn |= header;
                    if (evaluation)
                        g.DrawString(EvaluationText, Fonts.Create("DejaVu Sans", 5, false, false), new XSolidBrush(XColors.Gray), 4, page.Page.Height.Point - 2, XStringFormats.BottomLeft);
                }
                page.Page.Elements[EvaluationKey] = new PdfBoolean(true);
            }
        }

        /// <summary>
        /// Adds a file to the document's EmbeddedFiles name tree. PDFsharp starts a new tree in a
        /// loaded document, so the files embedded before are put back, in name order; a name already
        /// used gets a number.
        /// </summary>
        internal void Embed(string name, byte[] data)
        {
            SortedDictionary<string, PdfItem> files = new SortedDictionary<string, PdfItem>(StringComparer.Ordinal);
            Collect(files);
            string unique = name;
            for (int n = 2; files.ContainsKey(unique); n++)
                unique = name + " (" + n + ")";
            Pdf.AddEmbeddedFile(unique, new MemoryStream(data));
            Collect(files);
            PdfArray names = EmbeddedNames();
            names.Elements.Clear();
            foreach (KeyValuePair<string, PdfItem> file in files)
            {
                names.Elements.Add(new PdfString(file.Key));
                names.Elements.Add(file.Value);
            }
        }

        void Collect(SortedDictionary<string, PdfItem> files)
        {
            PdfArray names = EmbeddedNames();
            for (int i = 0; names != null && i + 1 < names.Elements.Count; i += 2)
                files[((PdfString)names.Elements[i]).Value] = names.Elements[i + 1];
        }

        PdfArray EmbeddedNames()
        {
            PdfDictionary names = Pdf.Internals.Catalog.Elements.GetDictionary("/Names");
            PdfDictionary files = names == null ? null : names.Elements.GetDictionary("/EmbeddedFiles");
            return files == null ? null : files.Elements.GetArray("/Names");
        }
    }
}
