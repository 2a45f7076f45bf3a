// Shared part of the stand-ins for Microsoft.Office.Interop.Excel, .Word and .PowerPoint (the Office
// programs are hosts, not to be had here): reads the few facts they take from a file (sheet names,
// slide count and size, page size) and writes what their ExportAsFixedFormat writes. No content is
// rendered: each page is sized as laid out and shows the file's name; PDF through PDFsharp, XPS as a
// plain XPS package (page sizes only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Zaltenor.Stubs
{
    internal class FixedPage
    {
        public double Width;   // points
        public double Height;  // points
        public string Label;

        public FixedPage(double width, double height, string label)
        {
            Width = width;
            Height = height;
            Label = label;
        }
    }

    internal static class OfficeFixedFormat
    {
        // Paper sizes as Office's paper-size enums describe them (name without its xlPaper/wdPaper prefix).
        const string Papers =
            "Letter 8.5x11in;LetterSmall 8.5x11in;Tabloid 11x17in;Ledger 17x11in;Legal 8.5x14in;" +
            "Statement 5.5x8.5in;Executive 7.25x10.5in;A3 297x420mm;A4 210x297mm;A4Small 210x297mm;" +
            "A5 148x210mm;B4 250x354mm;B5 182x257mm;Folio 8.5x13in;Quarto 215x275mm;10x14 10x14in;" +
            "11x17 11x17in;Note 8.5x11in;Envelope9 3.875x8.875in;Envelope10 4.125x9.5in;" +
            "Envelope11 4.5x10.375in;Envelope12 4.5x11in;Envelope14 5x11.5in;Csheet 17x22in;" +
            "Dsheet 22x34in;Esheet 34x44in;EnvelopeDL 110x220mm;EnvelopeC5 162x229mm;" +
            "EnvelopeC3 324x458mm;EnvelopeC4 229x324mm;EnvelopeC6 114x162mm;EnvelopeC65 114x229mm;" +
            "EnvelopeB4 250x353mm;EnvelopeB5 176x250mm;EnvelopeB6 176x125mm;EnvelopeItaly 110x230mm;" +
            "EnvelopeMonarch 3.875x7.5in;EnvelopePersonal 3.625x6.5in;FanfoldUS 14.875x11in;" +
            "FanfoldStdGerman 8.5x12in;FanfoldLegalGerman 8.5x13in";

        /// <summary>
        /// Width and height in points of a named paper (case ignored), or null for one without a
        /// fixed size (user-defined, custom).
        /// </summary>
        internal static double[] PaperSize(string name)
        {
            foreach (string entry in Papers.Split(';'))
            {
                string[] parts = entry.Split(' ');
                if (!string.Equals(parts[0], name, StringComparison.OrdinalIgnoreCase))
                    continue;
                double unit = parts[1].EndsWith("mm") ? 72 / 25.4 : 72;
                string[] wh = parts[1].Substring(0, parts[1].Length - 2).Split('x');
                return new double[] { Parse(wh[0]) * unit, Parse(wh[1]) * unit };
            }
            return null;
        }

        internal static void CheckFile(string file)
        {
            if (!File.Exists(file))
                throw new COMException("Sorry, we couldn't find " + file + ".", unchecked((int)0x800A03EC));
        }

        /// <summary>
        /// The attributes (by local name) of every element named localName in one XML part of a
        /// zip package (xlsx, docx, pptx, ods...), in document order; null when the file is not a
        /// zip package or has no such part, as with the older binary formats.
        /// </summary>
        internal static List<Dictionary<string, string>> ReadElements(string file, string part, string localName)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(file))
                {
                    ZipArchiveEntry entry = zip.GetEntry(part);
                    if (entry == null)
                        return null;
                    List<Dictionary<string, string>> found = new List<Dictionary<string, string>>();
                    using (XmlReader reader = XmlReader.Create(entry.Open()))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != localName)
                                continue;
                            Dictionary<string, string> attributes = new Dictionary<string, string>();
                            while (reader.MoveToNextAttribute())
                                attributes[reader.LocalName] = reader.Value;
                            found.Add(attributes);
                        }
                    }
                    return found;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        internal static double Parse(string number)
        {
            return double.Parse(number, CultureInfo.InvariantCulture);
        }

        internal static void Write(string path, bool xps, IList<FixedPage> pages, bool pdfA)
        {
            if (xps)
                WriteXps(path, pages);
            else
                WritePdf(path, pages, pdfA);
        }

        /// <summary>
        /// The name is set in the standard Helvetica font, written straight into the page's content,
        /// so no font is embedded and PDFsharp's application-wide font resolving is left untouched.
        /// </summary>
        static void WritePdf(string path, IList<FixedPage> pages, bool pdfA)
        {
            PdfDocument document = new PdfDocument();
            if (pdfA)
                document.SetPdfA();
            PdfDictionary font = new PdfDictionary(document);
            font.Elements.SetName("/Type", "/Font");
            font.Elements.SetName("/Subtype", "/Type1");
            font.Elements.SetName("/BaseFont", "/Helvetica");
            font.Elements.SetName("/Encoding", "/WinAnsiEncoding");
            document.Internals.AddObject(font);
            foreach (FixedPage fixedPage in pages)
            {
                PdfPage page = document.AddPage();
                page.Width = XUnit.FromPoint(fixedPage.Width);
                page.Height = XUnit.FromPoint(fixedPage.Height);
                PdfDictionary fonts = new PdfDictionary(document);
                fonts.Elements["/F1"] = font.Reference;
                page.Resources.Elements["/Font"] = fonts;
                string text = string.Format(CultureInfo.InvariantCulture, "BT /F1 10 Tf 36 {0:0.##} Td ({1}) Tj ET",
                    Math.Max(fixedPage.Height - 46, 4), Escape(fixedPage.Label));
                page.Contents.AppendContent().CreateStream(Encoding.GetEncoding("iso-8859-1").GetBytes(text));
            }
            document.Save(path);
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                    sb.Append('\\');
                sb.Append(c < 32 || c > 255 ? '?' : c);
            }
            return sb.ToString();
        }

        const string XpsNs = "http://schemas.microsoft.com/xps/2005/06";
        const string TypesNs = "http://schemas.openxmlformats.org/package/2006/content-types";
        const string RelsNs = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// One fixed document of one fixed page per page, sized in XPS units (1/96 inch).
        /// </summary>
        static void WriteXps(string path, IList<FixedPage> pages)
        {
            // An existing file is replaced, as the programs do.
            File.Delete(path);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                WritePart(zip, "[Content_Types].xml", "Types", TypesNs, w =>
                {
                    string[] types = { "rels", "application/vnd.openxmlformats-package.relationships+xml",
                        "fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml",
                        "fdoc", "application/vnd.ms-package.xps-fixeddocument+xml",
                        "fpage", "application/vnd.ms-package.xps-fixedpage+xml" };
                    for (int i = 0; i < types.Length; i += 2)
                        Element(w, TypesNs, "Default", "Extension", types[i], "ContentType", types[i + 1]);
                });
                WritePart(zip, "_rels/.rels", "Relationships", RelsNs, w =>
                    Element(w, RelsNs, "Relationship", "Id", "R0", "Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation",
                        "Target", "/FixedDocumentSequence.fdseq"));
                WritePart(zip, "FixedDocumentSequence.fdseq", "FixedDocumentSequence", XpsNs, w =>
                    Element(w, XpsNs, "DocumentReference", "Source", "/Documents/1/FixedDocument.fdoc"));
                WritePart(zip, "Documents/1/FixedDocument.fdoc", "FixedDocument", XpsNs, w =>
                {
                    for (int i = 0; i < pages.Count; i++)
                        Element(w, XpsNs, "PageContent", "Source", "/Documents/1/Pages/" + (i + 1) + ".fpage",
                            "Width", Units(pages[i].Width), "Height", Units(pages[i].Height));
                });
                for (int i = 0; i < pages.Count; i++)
                {
                    FixedPage page = pages[i];
                    WritePart(zip, "Documents/1/Pages/" + (i + 1) + ".fpage", "FixedPage", XpsNs, w =>
                    {
                        w.WriteAttributeString("Width", Units(page.Width));
                        w.WriteAttributeString("Height", Units(page.Height));
                        w.WriteAttributeString("xml", "lang", null, "und");
                    });
                }
            }
        }

        static string Units(double points)
        {
            return (points * 96 / 72).ToString("0.##", CultureInfo.InvariantCulture);
        }

        static void WritePart(ZipArchive zip, string name, string root, string ns, Action<XmlWriter> content)
        {
            using (XmlWriter w = XmlWriter.Create(zip.CreateEntry(name).Open(), new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = true }))
            {
                w.WriteStartElement(root, ns);
                content(w);
                w.WriteEndElement();
            }
        }

        static void Element(XmlWriter w, string ns, string name, params string[] attributes)
        {
            w.WriteStartElement(name, ns);
            for (int i = 0; i < attributes.Length; i += 2)
                w.WriteAttributeString(attributes[i], attributes[i + 1]);
            w.WriteEndElement();
        }
    }
}
