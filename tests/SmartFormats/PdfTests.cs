/*
 * These tests cover PDF output from txt, html and images made through Agents, and how converter
 * properties show up in the PDF. They also cover breadcrumb page headers, Factory-made documents,
 * PdfHelper attachments and headers, MergerPdf and PDFAccumulator. Read, Text and Write are
 * internal, so other test classes can reuse them. Read opens a result from its stream or its file,
 * depending on Status. Text flattens every page's extracted text into newline-separated lines,
 * which lets the tests search for text in order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvoPdf;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Accumulators;
using Zaltenor.SmartFormats.Converters;
using Zaltenor.SmartFormats.Mergers;

namespace Zaltenor.Tests
{
    /// <summary>PDF output through the EvoPdf stand-in, behind the licence check; PDFs are read back with PDFsharp.</summary>
    public class PdfTests
    {
        internal static PdfSharp.Pdf.PdfDocument Read(IConvData data)
        {
            // The stream is preferred whenever the Stream flag is set, even if a file name is
            // present as well.
            return (data.Status & ConvDataState.Stream) != 0 ? PdfReader.Open(data.Stream, PdfDocumentOpenMode.Import)
                : PdfReader.Open(data.FileName, PdfDocumentOpenMode.Import);
        }

        internal static string Text(PdfSharp.Pdf.PdfDocument pdf)
        {
            List<string> parts = new List<string>();
            foreach (PdfSharp.Pdf.PdfPage page in pdf.Pages)
                parts.AddRange(page.ExtractText());
            // The trailing newline lets the last line match the "line N\n" pattern too.
            return string.Join("\n", parts) + "\n";
        }

        internal static string Write(string name, string text)
        {
            string path = Path.Combine(Agents.TempDir(), name);
            File.WriteAllText(path, text);
            return path;
        }

        static string Lines(int count)
        {
            return string.Join("\n", Enumerable.Range(1, count).Select(i => "line " + i));
        }

        [Fact]
        public void TxtToPdf_LongTextRunsOnInOrder_EmptyGivesOnePage_MissingFileGivesNull()
        {
            using (IConvData res = Agents.Convert(Write("a.txt", Lines(150)), "txt", "pdf"))
            {
                PdfSharp.Pdf.PdfDocument pdf = Read(res);
                Assert.True(pdf.PageCount > 1);
                string text = Text(pdf);
                int at = 0;
                for (int i = 1; i <= 150; i++)
                {
                    at = text.IndexOf("line " + i + "\n", at);
                    Assert.True(at >= 0, "line " + i);
                }
            }
            // Empty text still gives a one-page PDF.
            Assert.Equal(1, Read(Agents.Convert(Write("e.txt", ""), "txt", "pdf")).PageCount);
            // A missing input file gives null instead of an exception.
            Assert.Null(Agents.Convert(Path.Combine(Agents.TempDir(), "none.txt"), "txt", "pdf"));
        }

        /// <summary>A little-endian RGB TIFF of several frames, since libgdiplus cannot write multi-frame TIFF.</summary>
        static byte[] Tiff(int frames, int w, int h)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            int size = w * h * 3;
            // TIFF header: the little-endian byte-order mark and magic number, written as one
            // little-endian int.
            bw.Write(0x002A4949);
            // First directory offset: 8 header bytes, then the frame's pixels, then the 6-byte
            // array; for 30 by 20 that is 8 + 1800 + 6 = 1814.
            bw.Write(8 + size + 6);
            for (int f = 0; f < frames; f++)
            {
                // The pixels start here; frame f is filled with byte 60*f, giving 0, 60 and 120
                // for three frames, so the frames differ.
                uint pixels = (uint)ms.Position;
                bw.Write(Enumerable.Repeat((byte)(60 * f), size).ToArray());
                // Three 16-bit values of 8 each; tag 258 points at them at offset pixels + size.
                bw.Write(new byte[] { 8, 0, 8, 0, 8, 0 });
                ushort[] tags = { 256, 257, 258, 259, 262, 273, 277, 278, 279 };
                // The values match the tags by index: 273 gets this frame's pixel offset, 279 its
                // byte count, and 258 the offset of the 6-byte array.
                uint[] values = { (uint)w, (uint)h, pixels + (uint)size, 1, 2, pixels, 3, (uint)h, (uint)size };
                bw.Write((ushort)tags.Length);
                for (int i = 0; i < tags.Length; i++)
                {
                    bw.Write(tags[i]);
                    // Tags 273 and 279 are written with type 4 and the rest with type 3; only 258
                    // has a count of 3.
                    bw.Write((ushort)(tags[i] == 273 || tags[i] == 279 ? 4 : 3));
                    bw.Write(tags[i] == 258 ? 3u : 1u);
                    bw.Write(values[i]);
                }
                // The next-directory offset is 0 on the last frame. Otherwise it is the position
                // past this 4-byte field plus the next frame's pixels and array, which is exactly
                // where that frame's directory is written.
                bw.Write(f == frames - 1 ? 0 : (int)ms.Position + 4 + size + 6);
            }
            return ms.ToArray();
        }

        [Fact]
        public void ImagesToPdf_OnePagePerImageAndPerTiffFrame()
        {
            string png = Path.Combine(Agents.TempDir(), "a.png");
            new Bitmap(60, 40).Save(png, ImageFormat.Png);
            PdfSharp.Pdf.PdfDocument pdf = Read(Agents.Convert(png, "png", "pdf"));
            Assert.Equal(1, pdf.PageCount);
            // The bitmap must be placed on the page as an XObject.
            Assert.NotNull(pdf.Pages[0].Resources.Elements.GetDictionary("/XObject"));

            string tif = Path.Combine(Agents.TempDir(), "a.tif");
            File.WriteAllBytes(tif, Tiff(3, 30, 20));
            // A three-frame TIFF must give three pages, one per frame.
            Assert.Equal(3, Read(Agents.Convert(tif, "tif", "pdf")).PageCount);
        }

        [Fact]
        public void PdfProperties_ReachThePdf_UnknownPageSizeIsLetter()
        {
            Factory factory = new Factory();
            string txt = Write("a.txt", "x");
            IConverter conv = Agents.Create(factory, "txt", "pdf");
            Assert.Contains("A4", conv.Properties["PageSize"].PossibleValues);
            conv.Properties.SetPropertyValue("PageSize", "A4");
            conv.Properties.SetPropertyValue("Orientation", "Landscape");
            foreach (string name in new[] { "Author", "Title", "Subject", "Keywords" })
                conv.Properties.SetPropertyValue(name, name + " value");
            PdfSharp.Pdf.PdfDocument pdf = Read(conv.Convert(ConvData.CreateFromFile(txt)));
            // A4 landscape is checked to one decimal: 841.9 by 595.3 points.
            Assert.Equal(841.9, pdf.Pages[0].Width.Point, 1);
            Assert.Equal(595.3, pdf.Pages[0].Height.Point, 1);
            Assert.Equal("Author value", pdf.Info.Author);
            Assert.Equal("Title value", pdf.Info.Title);
            Assert.Equal("Subject value", pdf.Info.Subject);
            Assert.Equal("Keywords value", pdf.Info.Keywords);

            conv = Agents.Create(factory, "txt", "pdf");
            conv.Properties.SetPropertyValue("PageSize", "NoSuchSize");
            pdf = Read(conv.Convert(ConvData.CreateFromFile(txt)));
            // An unknown PageSize falls back to Letter, 612 by 792 points.
            Assert.Equal(612, pdf.Pages[0].Width.Point, 1);
            Assert.Equal(792, pdf.Pages[0].Height.Point, 1);
        }

        [Fact]
        public void CustomPageSize_TxtAndHtmlToPdf_NonPositiveKeepsLetter()
        {
            Factory factory = new Factory();
            // Each run gives a source format, a width and a height, and optionally the expected
            // width and height. The third run has height -1, so the Letter size 612 by 792 is
            // expected instead.
            foreach (string[] run in new[] { new[] { "txt", "300.5", "400.5" }, new[] { "html", "300.5", "400.5" }, new[] { "txt", "300", "-1", "612", "792" } })
            {
                IConverter conv = Agents.Create(factory, run[0], "pdf");
                conv.Properties.SetPropertyValue("PageSize", "Custom");
                conv.Properties.SetPropertyValue("CustomPageWidth", run[1]);
                conv.Properties.SetPropertyValue("CustomPageHeight", run[2]);
                PdfSharp.Pdf.PdfDocument pdf = Read(conv.Convert(ConvData.CreateFromFile(Write("a." + run[0], "x"))));
                // run.Length - 2 picks the given width for three-element runs and the expected
                // width for five-element runs. InvariantCulture keeps "300.5" from depending on
                // the machine's locale.
                Assert.Equal(double.Parse(run[run.Length - 2], System.Globalization.CultureInfo.InvariantCulture), pdf.Pages[0].Width.Point, 1);
                Assert.Equal(double.Parse(run[run.Length - 1], System.Globalization.CultureInfo.InvariantCulture), pdf.Pages[0].Height.Point, 1);
            }
        }

        [Fact]
        public void Breadcrumb_IsTheHeaderOfEveryPage()
        {
            IConvData data = ConvData.CreateFromFile(Write("b.txt", Lines(120)));
            // The chain is b.txt with parent a.msg; the header shows it outermost first, as
            // "a.msg->b.txt".
            data.BrCumbElem = new BrCumbElem("b.txt", new BrCumbElem("a.msg", null));
            PdfSharp.Pdf.PdfDocument pdf = Read(Agents.Create(new Factory(), "txt", "pdf").Convert(data));
            Assert.True(pdf.PageCount > 1);
            // Exactly one header line per page.
            Assert.Equal(pdf.PageCount, Text(pdf).Split('\n').Count(s => s == "a.msg->b.txt"));
        }

        [Fact]
        public void FactoryDocuments_AndPdfConvData()
        {
            // PDF/A is switched on over the pdf defaults, so the saved file must carry the
            // GTS_PDFA1 output-intent marker.
            Zaltenor.Toys.PropertyStorage props = Factory.DefaultProperties("pdf");
            props.SetPropertyValue("ISO 19005-1 (PDF/A)", "true");
            Document doc = Factory.CreateNewDocumentPDF(props);
            doc.Pages.AddNewPage(PdfPageSize.A5, new Margins(), PdfPageOrientation.Portrait);
            string file = Path.Combine(Agents.TempDir(), "a.pdf");
            doc.Save(file);
            Assert.Contains("GTS_PDFA1", File.ReadAllText(file));
            // The saved file must load the same way from a path and from a stream.
            Assert.Equal(1, Factory.CreateNewDocumentPDF(file).Pages.Count);
            using (FileStream fs = File.OpenRead(file))
                Assert.Equal(1, Factory.CreateNewDocumentPDF(fs).Pages.Count);

            // The new data is not empty; since adding one page gives two, it starts with one page.
            PDFConvData data = (PDFConvData)Factory.CreateNewPDFData(Factory.DefaultProperties("pdf"));
            Assert.False(data.Empty);
            data.Document.Pages.AddNewPage(PdfPageSize.A4, new Margins(), PdfPageOrientation.Portrait);
            // Read sees the page added through Document, so the data's file or stream reflects
            // changes to the document.
            Assert.Equal(2, Read(data).PageCount);
            data.Save(file);
            Assert.Equal(2, PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount);
        }

        [Fact]
        public void PdfHelper_EmbedsAttachments_AndHeadsAPdf()
        {
            string dir = Agents.TempDir();
            PdfHelper helper = new PdfHelper(dir);
            IConvData pdf = Agents.Convert(Write("a.txt", Lines(100)), "txt", "pdf");
            // A file-based attachment is named after its file, a string-based one ends up named
            // "attach", and a list entry uses its given name.
            IConvData one = helper.EmbedAttachment(pdf, ConvData.CreateFromFile(Write("note.txt", "n")));
            IConvData two = helper.EmbedAttachment(one, ConvData.CreateFromString("s"));
            IConvData all = helper.EmbedAttachmentList(two, new List<AttachmentInfo> { new AttachmentInfo(Write("list.txt", "l"), "list.txt", false) });
            PdfSharp.Pdf.PdfDocument read = Read(all);
            // Embedding sets the page mode so that viewers open the attachments panel.
            Assert.Equal(PdfPageMode.UseAttachments, read.PageMode);
            // In the EmbeddedFiles name tree, names alternate with file specifications; OfType
            // keeps only the names, and sorting makes the comparison independent of order.
            PdfArray names = read.Internals.Catalog.Elements.GetDictionary("/Names").Elements.GetDictionary("/EmbeddedFiles").Elements.GetArray("/Names");
            Assert.Equal(new[] { "attach", "list.txt", "note.txt" }, names.Elements.OfType<PdfString>().Select(s => s.Value).OrderBy(s => s));

            string saved = Path.Combine(dir, "book.pdf");
            all.Save(saved);
            Assert.Equal(read.PageCount, PdfHelper.DocumentFromData(ConvData.CreateFromFile(saved)).Pages.Count);
            // The header is added on every page: the page count stays the same and "Sheet1.xls "
            // occurs once per page.
            string headed = PdfHelper.AddHtmlHeaderToExcelDoc(saved, "Sheet1.xls");
            Assert.Equal(read.PageCount, PdfReader.Open(headed, PdfDocumentOpenMode.Import).PageCount);
            Assert.Equal(read.PageCount, Regex.Matches(PdfTextExtractor.GetText(headed), "Sheet1\\.xls ").Count);
        }

        [Fact]
        public void MergerPdfFromFactory_SavesTheInputsToItsFolder_ThenStopsAtTheAbsentEngine()
        {
            MergerPdf merger = (MergerPdf)new Factory().GetMerger("pdf");
            byte[] pdf = File.ReadAllBytes(Write("a.pdf", "%PDF-1.4"));
            // Each call wraps the same bytes in a new MemoryStream.
            System.Func<IConvData> data = () => ConvData.CreateFromStream(new MemoryStream(pdf));
            // Merge is expected to throw a NullReferenceException, but only after writing both
            // inputs as .pdf files into TmpFolder.
            Assert.Throws<System.NullReferenceException>(() => merger.Merge(data(), data()));
            Assert.Equal(2, Directory.GetFiles(merger.TmpFolder, "*.pdf").Length);
            // documents holding both a file and a stream take the same way
            merger = (MergerPdf)new Factory().GetMerger("pdf");
            // Both inputs point at the same b.pdf, which the second Write overwrites.
            Assert.Throws<System.NullReferenceException>(() => merger.Merge(new FileAndStream(Write("b.pdf", "%PDF-1.4")), new FileAndStream(Write("b.pdf", "%PDF-1.4"))));
            Assert.Equal(2, Directory.GetFiles(merger.TmpFolder, "*.pdf").Length);
        }

        [Fact]
        public void MergePdfs_Merge2AndAccumulator()
        {
            string dir = Agents.TempDir();
            IConvData b = Agents.Convert(Write("b.txt", Lines(100)), "txt", "pdf");
            // b's page count is the reference: a converts to one page, and c has the same 100
            // lines as b.
            int pages = Read(b).PageCount;
            string bFile = Path.Combine(dir, "b.pdf");
            b.Save(bFile);
            IConvData a = Agents.Convert(Write("a.txt", "a"), "txt", "pdf");
            Assert.Equal(1 + pages, Read(new MergerPdf(dir).Merge2(a, Agents.Convert(Write("c.txt", Lines(100)), "txt", "pdf"))).PageCount);
            a = Agents.Convert(Write("a.txt", "a"), "txt", "pdf");
            // The second operand here is read from a saved file instead of a converted result.
            Assert.Equal(1 + pages, Read(new MergerPdf(dir).Merge2(a, ConvData.CreateFromFile(bFile))).PageCount);

            using (PDFAccumulator acc = new PDFAccumulator())
            {
                acc.Append(Agents.Convert(Write("d.txt", "d"), "txt", "pdf"));
                // Save runs before the accumulator is disposed; the file is checked afterwards.
                acc.Save(Path.Combine(dir, "acc.pdf"));
                Assert.False(acc.IsEmpty);
            }
            Assert.Equal(1, PdfReader.Open(Path.Combine(dir, "acc.pdf"), PdfDocumentOpenMode.Import).PageCount);
        }

        // A caller's document with both the file and stream flags set.
        class FileAndStream : IConvData
        {
            /// <summary>
            /// Status reports every flag, Stream returns a new copy of the file bytes on each get,
            /// Save copies the file, and Dispose does nothing.
            /// </summary>
            public FileAndStream(string file) { FileName = file; }
            public BrCumbElem BrCumbElem { get; set; }
            public string FileName { get; }
            public Stream Stream => new MemoryStream(File.ReadAllBytes(FileName));
            public bool Empty => false;
            public ConvDataState Status => ConvDataState.All;
            public void Save(string pathToFile) => File.Copy(FileName, pathToFile, true);
            public string Source { get; set; }
            public bool MergeFailure { get; set; }
            public int MergeErrorCode { get; set; }
            public void Dispose() { }
        }
    }
}
