// Stand-in for Itenso.Rtf's image and HTML converters (see ItensoRtf.cs for the reader).
// The image converter writes each picture the interpreter hands it through System.Drawing as a file
// named by the adapter's pattern; the HTML converter writes the document, calling the overridable
// BeginParagraph, EndParagraph and RenderBrTag for every paragraph and line break.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Itenso.Rtf.Converter.Image
{
    public class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        readonly string pattern;
        internal readonly ImageFormat TargetFormat;

        // The pattern takes {0} the image's number (from 1) and {1} the extension with its dot.
        public RtfVisualImageAdapter(string fileNamePattern, ImageFormat format)
        {
            pattern = fileNamePattern;
            TargetFormat = format;
        }

        public string ResolveFileName(int index, ImageFormat format)
        {
            string ext = format.Equals(ImageFormat.Jpeg) ? ".jpg" : format.Equals(ImageFormat.Tiff) ? ".tif"
                : "." + format.ToString().ToLowerInvariant();
            return string.Format(pattern, index, ext);
        }
    }

    public class RtfImageConvertSettings
    {
        internal readonly RtfVisualImageAdapter ImageAdapter;

        public RtfImageConvertSettings(IRtfVisualImageAdapter imageAdapter)
        {
            // Only an RtfVisualImageAdapter is taken here, and any other adapter gives
            // ArgumentNullException just as null does. Itenso.Rtf keeps whatever
            // IRtfVisualImageAdapter it is given and throws only on null.
            ImageAdapter = imageAdapter as RtfVisualImageAdapter;
            if (ImageAdapter == null) throw new ArgumentNullException("imageAdapter");
        }

        public string ImagesPath { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class RtfImageConverter
    {
        readonly RtfImageConvertSettings settings;
        readonly List<IRtfConvertedImageInfo> converted = new List<IRtfConvertedImageInfo>();

        public RtfImageConverter(RtfImageConvertSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            this.settings = settings;
        }

        public IList<IRtfConvertedImageInfo> ConvertedImages { get { return converted; } }

        // Writes one picture in the adapter's format over the background colour; null when
        // System.Drawing cannot read it. Width and height are the size shown, in pixels, 0 if unknown.
        internal RtfPicture Convert(string kind, byte[] data, int picw, int pich, int width, int height)
        {
            if (kind == null || data.Length == 0) return null;
            System.Drawing.Image image;
            try
            {
                if (kind == "wmetafile") data = AddPlaceableHeader(data, picw, pich);
                image = System.Drawing.Image.FromStream(new MemoryStream(data));
            }
            catch (Exception) { return null; }
            using (image)
            {
                if (width <= 0 || height <= 0) { width = image.Width; height = image.Height; }
                // Metafiles are drawn at the size shown, bitmaps keep their own pixels.
                Size size = image is Metafile ? new Size(width, height) : image.Size;
                int index = converted.Count + 1;
                ImageFormat format = settings.ImageAdapter.TargetFormat;
                string file = Path.Combine(settings.ImagesPath ?? string.Empty,
                    settings.ImageAdapter.ResolveFileName(index, format));
                using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(settings.BackgroundColor);
                        g.DrawImage(image, 0, 0, size.Width, size.Height);
                    }
                    bitmap.Save(file, format);
                }
                converted.Add(new ConvertedImageInfo { FileName = file });
                return new RtfPicture { Index = index, Format = format, Width = width, Height = height };
            }
        }

        // \wmetafile data is a metafile without the placeable header System.Drawing needs. Its bounds
        // are the window origin and extent the metafile sets, else picw and pich.
        static byte[] AddPlaceableHeader(byte[] data, int picw, int pich)
        {
            short left = 0, top = 0, width = (short)picw, height = (short)pich;
            for (int pos = BitConverter.ToUInt16(data, 2) * 2; pos + 10 <= data.Length; )
            {
                int size = BitConverter.ToInt32(data, pos), function = BitConverter.ToUInt16(data, pos + 4);
                if (function == 0x020B) { top = BitConverter.ToInt16(data, pos + 6); left = BitConverter.ToInt16(data, pos + 8); }
                if (function == 0x020C) { height = BitConverter.ToInt16(data, pos + 6); width = BitConverter.ToInt16(data, pos + 8); }
                if (size < 3) break;
                pos += size * 2;
            }
            ushort[] words = { 0xCDD7, 0x9AC6, 0, (ushort)left, (ushort)top, (ushort)(left + width),
                (ushort)(top + height), 1440, 0, 0 };
            MemoryStream mem = new MemoryStream();
            BinaryWriter w = new BinaryWriter(mem);
            ushort sum = 0;
            foreach (ushort word in words) { w.Write(word); sum ^= word; }
            w.Write(sum);
            w.Write(data);
            return mem.ToArray();
        }

        sealed class ConvertedImageInfo : IRtfConvertedImageInfo
        {
            public string FileName { get; set; }
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    using Itenso.Rtf.Converter.Image;

    public class RtfHtmlConvertSettings
    {
        internal readonly IRtfVisualImageAdapter ImageAdapter;

        public RtfHtmlConvertSettings(IRtfVisualImageAdapter imageAdapter) { ImageAdapter = imageAdapter; }

        public string CharacterSet { get; set; }
        public string Title { get; set; }
        // Folder put before each image's file name in <img src>.
        public string ImagesPath { get; set; }
        // Spaces HTML would fold away (runs of spaces, tabs, a paragraph's leading space) as &nbsp;.
        public bool UseNonBreakingSpaces { get; set; }
    }

    public class RtfHtmlConverter
    {
        readonly RtfDocument document;
        readonly RtfHtmlConvertSettings settings;
        StringBuilder html;
        bool lastWasSpace;

        public RtfHtmlConverter(IRtfDocument rtfDocument)
            : this(rtfDocument, new RtfHtmlConvertSettings(null))
        { }

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            // Only this stub's own RtfDocument is accepted, and another IRtfDocument is rejected
            // with ArgumentNullException. Itenso.Rtf converts any IRtfDocument.
            document = rtfDocument as RtfDocument;
            if (document == null) throw new ArgumentNullException("rtfDocument");
            if (settings == null) throw new ArgumentNullException("settings");
            this.settings = settings;
        }

        public string Convert()
        {
            html = new StringBuilder("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n");
            if (!string.IsNullOrEmpty(settings.CharacterSet))
                html.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=")
                    .Append(Encode(settings.CharacterSet)).Append("\">\r\n");
            if (!string.IsNullOrEmpty(settings.Title))
                html.Append("<title>").Append(Encode(settings.Title)).Append("</title>\r\n");
            html.Append("</head>\r\n<body>\r\n");
            foreach (List<object> paragraph in document.Paragraphs)
            {
                lastWasSpace = true;
                BeginParagraph();
                foreach (object item in paragraph)
                {
                    if (item is RtfRun) RenderRun((RtfRun)item);
                    else if (item is RtfLineBreak) { RenderBrTag(); lastWasSpace = true; }
                    else RenderImage((RtfPicture)item);
                }
                EndParagraph();
                html.Append("\r\n");
            }
            html.Append("</body>\r\n</html>\r\n");
            return html.ToString();
        }

        protected virtual void BeginParagraph() { html.Append("<p>"); }
        protected virtual void EndParagraph() { html.Append("</p>"); }
        protected virtual void RenderBrTag() { html.Append("<br>"); }

        /// <summary>
        /// Only bold, italic and underline become tags here, and every other character format is
        /// dropped. Itenso.Rtf's converter also carries a run's font, size and colours into the
        /// HTML as style attributes.
        /// </summary>
        void RenderRun(RtfRun run)
        {
            if (run.Bold) html.Append("<b>");
            if (run.Italic) html.Append("<i>");
            if (run.Underline) html.Append("<u>");
            foreach (char c in run.Text.ToString().Replace("\t", "    "))
            {
                bool space = c == ' ';
                if (space && settings.UseNonBreakingSpaces && lastWasSpace) html.Append("&nbsp;");
                else if (c == '\u00A0') html.Append("&nbsp;");
                else if (c >= ' ') html.Append(Encode(c.ToString()));
                lastWasSpace = space;
            }
            if (run.Underline) html.Append("</u>");
            if (run.Italic) html.Append("</i>");
            if (run.Bold) html.Append("</b>");
        }

        void RenderImage(RtfPicture picture)
        {
            if (settings.ImageAdapter == null) return;
            string src = settings.ImageAdapter.ResolveFileName(picture.Index, picture.Format);
            if (!string.IsNullOrEmpty(settings.ImagesPath)) src = Path.Combine(settings.ImagesPath, src);
            html.AppendFormat("<img src=\"{0}\" width=\"{1}\" height=\"{2}\">", Encode(src), picture.Width, picture.Height);
            lastWasSpace = false;
        }

        static string Encode(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
