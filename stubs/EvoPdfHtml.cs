// Stand-in for EvoPdf's HTML-to-PDF converter. A renderer: a plain stand-in that lays out the page's
// text (title, headings, paragraphs, list items, table rows with their cells in order) on pages of the
// requested size and margins, after the start documents, with the header elements. No style sheet,
// image or script is applied and nothing is fetched, so the proxy settings are only kept.
// It reads .html files (the charset from a byte order mark or the page's meta tag) and .mht files (the
// HTML part of the MIME message). HTML parsing is HtmlAgilityPack's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace EvoPdf
{
    public enum NetworkProxyType { None = 0, Http = 1 }

    public class NetworkProxyOptions
    {
        public NetworkProxyType Type { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class PdfDocumentOptions
    {
        internal readonly List<KeyValuePair<string, bool>> StartDocuments = new List<KeyValuePair<string, bool>>();

        public PdfDocumentOptions() { PdfPageSize = PdfPageSize.A4; }

        public PdfPageSize PdfPageSize { get; set; }
        public PdfPageOrientation PdfPageOrientation { get; set; }
        public PdfStandardSubset PdfStandardSubset { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public bool ShowHeader { get; set; }

        /// <summary>A PDF whose pages come before the converted page; showHeader puts the header on them too.
        /// Footers and page numbers are not drawn by this stand-in.</summary>
        public void AddStartDocument(string fileName, bool showHeader, bool showFooter, bool showPageNumbers)
        {
            StartDocuments.Add(new KeyValuePair<string, bool>(fileName, showHeader));
        }
    }

    public class PdfHeaderOptions
    {
        internal readonly List<PageElement> Elements = new List<PageElement>();

        public void AddElement(PageElement element)
        {
            Elements.Add(element);
        }

        /// <summary>The header is as high as its elements reach.</summary>
        internal float Height
        {
            get
            {
                float h = 0;
                foreach (PageElement e in Elements)
                    h = Math.Max(h, e.Bottom);
                return h;
            }
        }
    }

    public class HtmlToPdfConverter
    {
        // A browser's default body margin (8 px) and the space after a block.
        const float BodyMargin = 6, BlockGap = 4;

        public HtmlToPdfConverter()
        {
            PdfDocumentOptions = new PdfDocumentOptions();
            PdfHeaderOptions = new PdfHeaderOptions();
            ProxyOptions = new NetworkProxyOptions();
        }

        /// <summary>Kept, never checked: no key is valid for this stand-in.</summary>
        public string LicenseKey { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; private set; }
        public PdfHeaderOptions PdfHeaderOptions { get; private set; }
        public NetworkProxyOptions ProxyOptions { get; private set; }

        /// <summary>Converts an HTML string. The base URL and the page's own address are not used, since nothing is fetched.</summary>
        public Document ConvertHtmlToPdfDocumentObject(string html, string baseUrl, string pageUrl)
        {
            return Layout(html ?? "");
        }

        /// <summary>Converts a local .html or .mht file, given as a path or a file:// URL.</summary>
        public Document ConvertUrlToPdfDocumentObject(string url)
        {
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return Layout(ext == ".mht" || ext == ".mhtml" ? MimeHtml.Read(path) : ReadHtml(File.ReadAllBytes(path)));
        }

        Document Layout(string html)
        {
            PdfDocumentOptions o = PdfDocumentOptions;
            Document doc = new Document(o.PdfStandardSubset);
            doc.LicenseKey = LicenseKey;
            Margins margins = new Margins(o.LeftMargin, o.RightMargin, o.TopMargin, o.BottomMargin);
            doc.Margins = margins;
            if (o.ShowHeader && PdfHeaderOptions.Elements.Count > 0)
            {
                float width = o.PdfPageOrientation == PdfPageOrientation.Landscape ? o.PdfPageSize.Height : o.PdfPageSize.Width;
                doc.Header = new Template(width - margins.Left - margins.Right, PdfHeaderOptions.Height);
                foreach (PageElement e in PdfHeaderOptions.Elements)
                    doc.Header.AddElement(e);
            }
            foreach (KeyValuePair<string, bool> start in o.StartDocuments)
            {
                int first = doc.Pages.Count;
                doc.AppendDocument(new Document(start.Key));
                for (int i = first; i < doc.Pages.Count; i++)
                    doc.Pages[i].ShowHeader = start.Value;
            }
            PdfPage page = doc.Pages.AddNewPage(o.PdfPageSize, margins, o.PdfPageOrientation);
            float y = BodyMargin;
            foreach (KeyValuePair<string, Font> block in Blocks(html))
            {
                AddElementResult res = page.AddElement(new TextElement(BodyMargin, y, block.Key, block.Value));
                page = res.EndPage;
                y = res.EndPageBounds.Bottom + BlockGap;
            }
            return doc;
        }

        static string ReadHtml(byte[] bytes)
        {
            bool bom = bytes.Length >= 2 && (bytes[0] == 0xEF || bytes[0] == 0xFE || bytes[0] == 0xFF);
            string html = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
            if (bom)
                return html;
            try
            {
                Encoding declared = new HtmlDocument().DetectEncodingHtml(html);
                if (declared != null && declared.CodePage != Encoding.UTF8.CodePage)
                    return declared.GetString(bytes);
            }
            catch (ArgumentException)
            { }
            return html;
        }

        static readonly HashSet<string> BlockTags = new HashSet<string>(("p div h1 h2 h3 h4 h5 h6 li tr table ul ol dl dt dd pre blockquote " +
            "section article header footer nav aside main form fieldset address figure figcaption hr center caption body").Split(' '));
        static readonly HashSet<string> Skipped = new HashSet<string>("head title script style noscript template".Split(' '));

        /// <summary>The title, then each block's text with the font it is drawn in.</summary>
        static List<KeyValuePair<string, Font>> Blocks(string html)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            List<KeyValuePair<string, Font>> blocks = new List<KeyValuePair<string, Font>>();
            HtmlNode title = doc.DocumentNode.SelectSingleNode("//title");
            if (title != null)
                Flush(new StringBuilder(Collapse(title.InnerText)), "title", blocks);
            StringBuilder text = new StringBuilder();
            Walk(doc.DocumentNode, text, "p", blocks);
            Flush(text, "p", blocks);
            return blocks;
        }

        static void Walk(HtmlNode node, StringBuilder text, string kind, List<KeyValuePair<string, Font>> blocks)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                string name = child.Name.ToLowerInvariant();
                if (child.NodeType == HtmlNodeType.Text)
                    text.Append(kind == "pre" ? HtmlEntity.DeEntitize(((HtmlTextNode)child).Text) : Collapse(((HtmlTextNode)child).Text));
                else if (child.NodeType != HtmlNodeType.Element || Skipped.Contains(name))
                    continue;
                else if (name == "br")
                    text.Append('\n');
                else if (BlockTags.Contains(name))
                {
                    string inner = Regex.IsMatch(name, "^(h[1-6]|li|pre)$") ? name : kind;
                    Flush(text, kind, blocks);
                    Walk(child, text, inner, blocks);
                    Flush(text, inner, blocks);
                }
                else
                {
                    Walk(child, text, kind, blocks);
                    if (name == "td" || name == "th")
                        text.Append('\t');
                }
            }
        }

        static string Collapse(string s)
        {
            return Regex.Replace(HtmlEntity.DeEntitize(Regex.Replace(s, @"\s+", " ")), "\u00A0", " ");
        }

        static void Flush(StringBuilder text, string kind, List<KeyValuePair<string, Font>> blocks)
        {
            List<string> lines = new List<string>();
            foreach (string line in text.ToString().Split('\n'))
                lines.Add(kind == "pre" ? line.TrimEnd() : line.Trim());
            text.Length = 0;
            string s = string.Join("\n", lines).Trim('\n');
            if (s.Trim().Length == 0)
                return;
            Font font;
            if (kind == "title" || kind == "h1")
                font = new Font("DejaVu Sans", 16, FontStyle.Bold, GraphicsUnit.Point);
            else if (kind.StartsWith("h"))
                font = new Font("DejaVu Sans", 16 - (kind[1] - '0'), FontStyle.Bold, GraphicsUnit.Point);
            else if (kind == "pre")
                font = new Font(FontFamily.GenericMonospace, 9, GraphicsUnit.Point);
            else
                font = new Font("DejaVu Sans", 10, GraphicsUnit.Point);
            blocks.Add(new KeyValuePair<string, Font>(kind == "li" ? "\u2022 " + s : s, font));
        }
    }

    /// <summary>Reads the HTML part of a MIME HTML (.mht) file through MsgReader's MIME reader.</summary>
    internal static class MimeHtml
    {
        internal static string Read(string path)
        {
            MsgReader.Mime.MessagePart part = new MsgReader.Mime.Message(File.ReadAllBytes(path)).HtmlBody;
            return part != null ? part.GetBodyAsText() : File.ReadAllText(path);
        }
    }
}
