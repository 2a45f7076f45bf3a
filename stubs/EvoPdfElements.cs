// Stand-in for EvoPdf's page elements (text, image, line, file attachment), header template and fonts.
// Drawing is done by PDFsharp; fonts come from the DejaVu files of fonts-dejavu-core.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace EvoPdf
{
    /// <summary>
    /// Maps font names to the DejaVu faces: monospaced names (and GenericMonospace) to Sans Mono,
    /// Times and other serif names to Serif, everything else to Sans.
    /// </summary>
    internal static class Fonts
    {
        const string Dir = "/usr/share/fonts/truetype/dejavu/";
        static readonly object Lock = new object();

        internal static void Install()
        {
            lock (Lock)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new Resolver();
            }
        }

        internal static XFont Create(string name, double size, bool bold, bool italic)
        {
            Install();
            XFontStyleEx style = (bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            return new XFont(Family(name), size, style, new XPdfFontOptions(PdfFontEncoding.Automatic));
        }

        /// <summary>Mono's fonts report no requested name, only the face found, so both are tried.</summary>
        internal static XFont Create(Font font)
        {
            string name = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
            return Create(name, font.SizeInPoints, font.Bold, font.Italic);
        }

        /// <summary>
        /// Every name, even that of an installed font, becomes one of three DejaVu families by
        /// substring; for example, "Courier New" gives Sans Mono and "Sans Serif" gives Sans.
        /// EvoPdf draws with the font that was named.
        /// </summary>
        internal static string Family(string name)
        {
            string n = (name ?? "").ToLowerInvariant();
            if (n.Contains("mono") || n.Contains("courier") || n.Contains("consol") || n.Contains("fixed"))
                return "DejaVu Sans Mono";
            if (n.Contains("times") || n.Contains("roman") || n.Contains("georgia") || (n.Contains("serif") && !n.Contains("sans")))
                return "DejaVu Serif";
            return "DejaVu Sans";
        }

        class Resolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                string family = Family(familyName);
                string face = family == "DejaVu Sans Mono" ? "DejaVuSansMono" : family == "DejaVu Serif" ? "DejaVuSerif" : "DejaVuSans";
                string slant = face == "DejaVuSerif" ? "Italic" : "Oblique";
                string styled = face + (bold && italic ? "-Bold" + slant : bold ? "-Bold" : italic ? "-" + slant : "");
                if (File.Exists(Dir + styled + ".ttf"))
                    return new FontResolverInfo(styled);
                return new FontResolverInfo(face, bold, italic);
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(Dir + faceName + ".ttf");
            }
        }
    }

    public class PdfFont
    {
        internal PdfFont(Font font) { XFont = Fonts.Create(font); }
        internal XFont XFont { get; private set; }
    }

    /// <summary>
    /// Something drawn on a page. Positions are in points inside the page's margins (below the
    /// header); in a header template, inside the template.
    /// </summary>
    public abstract class PageElement
    {
        internal abstract AddElementResult AddTo(PdfPage page);
        internal abstract void Draw(XGraphics g, double left, double top, double width, double height);
        /// <summary>How far down the element reaches, for a header made of elements.</summary>
        internal virtual float Bottom { get { return 0; } }

        internal static XColor Color(Color color, int opacity)
        {
            int alpha = Math.Max(0, Math.Min(100, opacity)) * 255 / 100;
            return XColor.FromArgb(alpha, color.R, color.G, color.B);
        }
    }

    /// <summary>
    /// Text that wraps at word boundaries inside its width (the rest of the page's width when no
    /// Width is set). Without a Height it continues on new pages of the same size when it does not
    /// fit; with one, only the lines that fit in that height are drawn.
    /// </summary>
    public class TextElement : PageElement
    {
        readonly float _x, _y;
        readonly string _text;
        readonly Font _font;
        XFont _xfont;

        public TextElement(float x, float y, string text, Font font) : this(x, y, text) { _font = font; }
        public TextElement(float x, float y, string text, PdfFont font) : this(x, y, text) { _xfont = font.XFont; }

        TextElement(float x, float y, string text)
        {
            _x = x;
            _y = y;
            _text = text ?? "";
            ForeColor = System.Drawing.Color.Black;
            Opacity = 100;
        }

        public Color ForeColor { get; set; }
        public int Opacity { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public HorizontalTextAlign TextAlign { get; set; }

        XFont Font { get { return _xfont ?? (_xfont = Fonts.Create(_font)); } }

        internal override float Bottom { get { return _y + (Height > 0 ? Height : (float)Font.GetHeight()); } }

        int MaxLines { get { return Height > 0 ? Math.Max(1, (int)(Height / Font.GetHeight())) : int.MaxValue; } }

        internal override AddElementResult AddTo(PdfPage page)
        {
            double lineHeight = Font.GetHeight();
            PdfPage current = page;
            double x = page.Left + _x, y = page.Top + _y, top = y;
            double width = Width > 0 ? Width : page.Right - x;
            XGraphics g = current.Graphics();
            try
            {
                List<string> lines = Wrap(g, width);
                for (int i = 0; i < lines.Count && i < MaxLines; i++)
                {
                    if (Height <= 0 && y + lineHeight > current.Bottom && y > current.Top)
                    {
                        g.Dispose();
                        current = current.NextPage();
                        g = current.Graphics();
                        y = top = current.Top;
                    }
                    DrawLine(g, lines[i], x, y, width);
                    y += lineHeight;
                }
            }
            finally
            {
                g.Dispose();
            }
            return new AddElementResult(current, new RectangleF((float)(x - current.Left), (float)(top - current.Top), (float)width, (float)(y - top)));
        }

        internal override void Draw(XGraphics g, double left, double top, double width, double height)
        {
            double w = Width > 0 ? Width : width - _x;
            double y = top + _y;
            List<string> lines = Wrap(g, w);
            for (int i = 0; i < lines.Count && i < MaxLines; i++, y += Font.GetHeight())
                DrawLine(g, lines[i], left + _x, y, w);
        }

        void DrawLine(XGraphics g, string line, double x, double y, double width)
        {
            if (line.Length == 0)
                return;
            double w = g.MeasureString(line, Font).Width;
            if (TextAlign == HorizontalTextAlign.Right)
                x += width - w;
            else if (TextAlign == HorizontalTextAlign.Center)
                x += (width - w) / 2;
            g.DrawString(line, Font, new XSolidBrush(Color(ForeColor, Opacity)), x, y, XStringFormats.TopLeft);
        }

        /// <summary>Lines of the text broken to the width: at spaces, and inside a word longer than the width.</summary>
        List<string> Wrap(XGraphics g, double width)
        {
            List<string> res = new List<string>();
            foreach (string raw in _text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                string line = Clean(raw);
                if (Measure(g, line) <= width)
                {
                    res.Add(line);
                    continue;
                }
                string cur = null;
                foreach (string word in line.Split(' '))
                {
                    string next = cur == null ? word : cur + " " + word;
                    if (Measure(g, next) <= width)
                    {
                        cur = next;
                        continue;
                    }
                    if (cur != null)
                        res.Add(cur);
                    cur = word;
                    while (cur.Length > 1 && Measure(g, cur) > width)
                    {
                        int n = cur.Length - 1;
                        while (n > 1 && Measure(g, cur.Substring(0, n)) > width)
                            n--;
                        res.Add(cur.Substring(0, n));
                        cur = cur.Substring(n);
                    }
                }
                res.Add(cur ?? "");
            }
            return res;
        }

        double Measure(XGraphics g, string s)
        {
            return s.Length == 0 ? 0 : g.MeasureString(s, Font).Width;
        }

        static string Clean(string line)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(line.Length);
            foreach (char c in line)
            {
                if (c == '\t')
                    sb.Append("    ");
                else if (!char.IsControl(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// An image at its own size (from its resolution), made smaller when it does not fit on the page.
    /// With RenderMultiFrame each frame of a multi-page image (TIFF) goes on its own page.
    /// </summary>
    public class ImageElement : PageElement
    {
        readonly float _x, _y;
        readonly Image _image;

        public ImageElement(float x, float y, Image image)
        {
            _x = x;
            _y = y;
            _image = image;
        }

        public bool RenderMultiFrame { get; set; }

        internal override AddElementResult AddTo(PdfPage page)
        {
            int frames = RenderMultiFrame ? _image.GetFrameCount(FrameDimension.Page) : 1;
            PdfPage current = page;
            RectangleF bounds = RectangleF.Empty;
            for (int i = 0; i < frames; i++)
            {
                if (i > 0)
                    current = current.NextPage();
                if (frames > 1)
                    _image.SelectActiveFrame(FrameDimension.Page, i);
                using (XGraphics g = current.Graphics())
                    bounds = Place(g, current.Left, current.Top, current.Right - current.Left, current.Bottom - current.Top);
            }
            return new AddElementResult(current, bounds);
        }

        internal override void Draw(XGraphics g, double left, double top, double width, double height)
        {
            Place(g, left, top, width, height);
        }

        RectangleF Place(XGraphics g, double left, double top, double width, double height)
        {
            double w = _image.Width * 72.0 / (_image.HorizontalResolution > 0 ? _image.HorizontalResolution : 96);
            double h = _image.Height * 72.0 / (_image.VerticalResolution > 0 ? _image.VerticalResolution : 96);
            double scale = Math.Min(1, Math.Min((width - _x) / w, (height - _y) / h));
            if (scale <= 0)
                scale = 1;
            MemoryStream png = new MemoryStream();
            _image.Save(png, ImageFormat.Png);
            png.Position = 0;
            g.DrawImage(XImage.FromStream(png), left + _x, top + _y, w * scale, h * scale);
            return new RectangleF(_x, _y, (float)(w * scale), (float)(h * scale));
        }
    }

    public class LineStyle
    {
        public LineStyle() { LineWidth = 1; }
        public float LineWidth { get; set; }
    }

    public class LineElement : PageElement
    {
        readonly float _x1, _y1, _x2, _y2;

        public LineElement(float x1, float y1, float x2, float y2)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            LineStyle = new LineStyle();
            ForeColor = System.Drawing.Color.Black;
            Opacity = 100;
        }

        public LineStyle LineStyle { get; private set; }
        public Color ForeColor { get; set; }
        public int Opacity { get; set; }

        internal override float Bottom { get { return Math.Max(_y1, _y2) + LineStyle.LineWidth; } }

        internal override AddElementResult AddTo(PdfPage page)
        {
            using (XGraphics g = page.Graphics())
                Draw(g, page.Left, page.Top, 0, 0);
            return new AddElementResult(page, RectangleF.FromLTRB(Math.Min(_x1, _x2), Math.Min(_y1, _y2), Math.Max(_x1, _x2), Math.Max(_y1, _y2)));
        }

        internal override void Draw(XGraphics g, double left, double top, double width, double height)
        {
            g.DrawLine(new XPen(Color(ForeColor, Opacity), LineStyle.LineWidth), left + _x1, top + _y1, left + _x2, top + _y2);
        }
    }

    /// <summary>A file embedded in the document, listed among its attachments. The file is read when the element is made.</summary>
    public class FileAttachmentElement : PageElement
    {
        readonly RectangleF _bounds;
        readonly byte[] _data;
        readonly string _name;

        public FileAttachmentElement(RectangleF bounds, Stream stream, string name)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            _bounds = bounds;
            _data = ms.ToArray();
            _name = name;
        }

        public FileAttachmentElement(RectangleF bounds, string fileName)
        {
            _bounds = bounds;
            _data = File.ReadAllBytes(fileName);
            _name = Path.GetFileName(fileName);
        }

        internal override AddElementResult AddTo(PdfPage page)
        {
            // Only embeds the file in the document and returns the bounds unused; EvoPdf also puts
            // an attachment icon on the page inside those bounds.
            page.Document.Embed(_name, _data);
            return new AddElementResult(page, _bounds);
        }

        internal override void Draw(XGraphics g, double left, double top, double width, double height)
        {
        }
    }

    /// <summary>A header: elements drawn at the top of every page, inside the page's margins.</summary>
    public class Template
    {
        readonly List<PageElement> _elements = new List<PageElement>();

        internal Template(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; private set; }
        public float Height { get; private set; }

        public void AddElement(PageElement element)
        {
            _elements.Add(element);
        }

        internal void Draw(XGraphics g, double left, double top)
        {
            foreach (PageElement element in _elements)
                element.Draw(g, left, top, Width, Height);
        }
    }
}
