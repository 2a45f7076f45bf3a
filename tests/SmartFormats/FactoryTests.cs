/*
 * Exercises Factory's converters, mergers, chain search and helpers on inputs built on the spot in
 * temp folders. The helpers at the top make inputs (a solid or noisy bitmap, a minimal EMF, a
 * stream with short reads) and read results back, choosing the stream or the file by the Stream
 * flag in an IConvData's Status. Most tests get a converter through Agents, set string properties
 * on it, convert, and check the size, colour, format or bytes of the result. The chain tests reach
 * private Factory methods through reflection, so they depend on those methods' names and parameter
 * order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Converters;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void ConvertRefusesBeforeActivateAndActivateRefusesAWrongPassword()
        {
            string txt = Path.Combine(Agents.TempDir(), "a.txt");
            File.WriteAllText(txt, "x");
            // Activate is called on the type, not on an instance, so the licence state is shared
            // by every Factory. Until an activation succeeds, both Convert and GetConverter throw
            // ApplicationException, and a wrong password returns false instead of throwing.
            Assert.Throws<ApplicationException>(() => new Factory().Convert(txt, txt + ".html", ""));
            Assert.False(Factory.Activate("not the password"));
            Assert.Throws<ApplicationException>(() => new Factory().GetConverter("txt", "html"));
        }
    }

    public class FactoryTests
    {
        /// <summary>
        /// Reads from the stream's current position when the Stream flag is set, else from the file
        /// named by FileName. The reader is not disposed, so the stream stays open.
        /// </summary>
        internal static string Text(IConvData data)
        {
            if ((data.Status & ConvDataState.Stream) != 0)
                return new StreamReader(data.Stream).ReadToEnd();
            return File.ReadAllText(data.FileName);
        }

        internal static Image Picture(IConvData data)
        {
            return (data.Status & ConvDataState.Stream) != 0 ? Image.FromStream(data.Stream) : Image.FromFile(data.FileName);
        }

        /// <summary>
        /// Writes a red width × height bitmap in the given format to in.&lt;ext&gt; under the temp
        /// dir and returns the path. With noise, every pixel gets a random colour; the noise flag
        /// sits in the loop condition, so without it no pixel is touched. The Random is seeded with
        /// 1, so equal sizes give equal pixels.
        /// </summary>
        internal static string Picture(ImageFormat format, int width, int height, string ext, bool noise = false)
        {
            string file = Path.Combine(Agents.TempDir(), "in." + ext);
            Random random = new Random(1);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                for (int x = 0; noise && x < width; x++)
                    for (int y = 0; y < height; y++)
                        bmp.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bmp.Save(file, format);
            }
            return file;
        }

        /// <summary>
        /// An EMF of the given size in pixels: its header and end record, as the format defines them.
        /// </summary>
        internal static string Emf(int width, int height)
        {
            string file = Path.Combine(Agents.TempDir(), "in.emf");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // BinaryWriter writes each int as four little-endian bytes: the 22 header values
                // give 88 bytes and the five values after them 20 bytes, 108 bytes in all.
                int[] header = { 1, 88, 0, 0, width - 1, height - 1, 0, 0, width * 2540 / 96, height * 2540 / 96,
                                 0x464D4520, 0x10000, 88 + 20, 2, 1, 0, 0, 0, 1024, 768, 271, 203 };
                foreach (int v in header)
                    w.Write(v);
                foreach (int v in new[] { 14, 20, 0, 16, 20 })
                    w.Write(v);
            }
            return file;
        }

        /// <summary>
        /// A stream that, like a network stream, returns at most 7 bytes per read.
        /// </summary>
        internal class ShortReads : MemoryStream
        {
            internal ShortReads(byte[] bytes) : base(bytes) { }
            public override int Read(byte[] buffer, int offset, int count)
            {
                // Forwards at most 7 of the requested bytes, so a 20-byte read takes calls of 7, 7
                // and 6 before one returns 0; only a caller that loops until 0 sees every byte.
                return base.Read(buffer, offset, Math.Min(count, 7));
            }
        }

        [Fact]
        public void TxtToHtmlEscapesAndKeepsLeadingSpacesAndEmptyLines()
        {
            string txt = Path.Combine(Agents.TempDir(), "a.txt");
            File.WriteAllText(txt, "a < b & c\n\n  two\tx\n", Encoding.UTF8);
            using (IConvData res = Agents.Convert(txt, "txt", "html"))
            {
                string html = Text(res);
                Assert.Contains("<span>a &lt; b &amp; c</span>", html);
                // The empty line becomes a span of space, &nbsp;, space. On the next line the two
                // leading spaces become U+00A0 and the tab becomes four spaces.
                Assert.Contains("<span> &nbsp; </span>", html);
                Assert.Contains("<span>\u00A0\u00A0two    x</span>", html);
            }
        }

        [Fact]
        public void GzipAndGunzipRoundTripFromFiles()
        {
            string emf = Emf(10, 10);
            byte[] original = File.ReadAllBytes(emf);
            IConvData emz = Agents.Convert(emf, "emf", "emz");
            emz.Save(emf + ".emz");
            // A gzip stream starts with byte 0x1f, so this shows the EMZ output carries a gzip
            // header.
            Assert.Equal(0x1f, emz.Stream.ReadByte());
            IConvData back = Agents.Convert(emf + ".emz", "emz", "emf");
            Assert.Equal(original, ((MemoryStream)back.Stream).ToArray());

            // The in-memory round trip reads the source 7 bytes at a time and feeds the EMZ result
            // straight into the second converter, so compression and decompression must both cope
            // with short reads.
            IConvData shortEmz = Agents.Create(new Factory(), "emf", "emz").Convert(ConvData.CreateFromStream(new ShortReads(original)));
            back = Agents.Create(new Factory(), "emz", "emf").Convert(shortEmz);
            Assert.Equal(original, ((MemoryStream)back.Stream).ToArray());
        }

        [Fact]
        public void RasterToRasterHonoursWidthHeightScaleAndQuality()
        {
            Factory f = new Factory();
            string png = Picture(ImageFormat.Png, 80, 60, "png");

            IConverter c = Agents.Create(f, "png", "bmp");
            // Without LockAspectRatio, Width and Height are applied as given: 80 × 60 becomes 40 ×
            // 20 although the ratio changes.
            c.Properties.SetPropertyValue("Width", "40");
            c.Properties.SetPropertyValue("Height", "20");
            using (Image img = Picture(c.Convert(ConvData.CreateFromFile(png))))
            {
                Assert.Equal(new Size(40, 20), img.Size);
                Assert.Equal(ImageFormat.Bmp, img.RawFormat);
            }

            c = Agents.Create(f, "png", "jpg");
            c.Properties.SetPropertyValue("LockAspectRatio", "true");
            // With the ratio locked, only Width is set and the height follows: 60 × 160 / 80 =
            // 120.
            c.Properties.SetPropertyValue("Width", "160");
            c.TempFolder = Path.Combine(Agents.TempDir(), "new");
            using (Image img = Picture(c.Convert(ConvData.CreateFromFile(png))))
                Assert.Equal(new Size(160, 120), img.Size);

            c = Agents.Create(f, "png", "gif");
            // Scale is a percentage of both sides: 80 × 60 at 50 gives 40 × 30.
            c.Properties.SetPropertyValue("Scale", "50");
            using (Image img = Picture(c.Convert(ConvData.CreateFromFile(png))))
                Assert.Equal(new Size(40, 30), img.Size);

            long[] sizes = new long[2];
            for (int i = 0; i < 2; i++)
            {
                c = Agents.Create(f, "png", "jpg");
                c.Properties.SetPropertyValue("Quality", i == 0 ? "5" : "100");
                // Random pixels compress poorly, which is why a noisy image is used here to make
                // quality 5 and 100 give clearly different JPEG lengths.
                sizes[i] = c.Convert(ConvData.CreateFromFile(Picture(ImageFormat.Png, 100, 100, "png", true))).Stream.Length;
            }
            Assert.True(sizes[0] < sizes[1]);
        }

        [Fact]
        public void GifToEveryRasterKeepsItsColours()
        {
            string gif = Picture(ImageFormat.Gif, 20, 10, "gif");
            foreach (string to in new[] { "bmp", "tif", "jpg", "png" })
                using (Bitmap img = (Bitmap)Picture(Agents.Convert(gif, "gif", to)))
                {
                    // Bounds rather than exact red leave room for lossy targets such as JPEG.
                    Color c = img.GetPixel(5, 5);
                    Assert.True(c.R > 240 && c.G < 16 && c.B < 16, to + ": " + c);
                }
        }

        [Fact]
        public void IconToPngThroughIco2Raster()
        {
            string ico = Path.Combine(Agents.TempDir(), "a.ico");
            using (Bitmap bmp = new Bitmap(32, 32))
            using (Icon icon = Icon.FromHandle(bmp.GetHicon()))
            using (FileStream fs = File.Create(ico))
                icon.Save(fs);
            IConverter c = Agents.Create(new Factory(), "ico", "png");
            Assert.IsType<Ico2Raster>(c);
            // Only Width is set and the ratio is not locked, so 32 × 32 becomes 16 × 32.
            c.Properties.SetPropertyValue("Width", "16");
            using (Image img = Picture(c.Convert(ConvData.CreateFromFile(ico))))
                Assert.Equal(new Size(16, 32), img.Size);
        }

        [Fact]
        public void EmfToPngAndAChainOnToJpg()
        {
            string emf = Emf(120, 90);
            Size size;
            // The expected size comes from GDI+ reading the same EMF, so the test needs no
            // knowledge of how the header maps to pixels.
            using (Metafile meta = new Metafile(emf))
                size = meta.Size;
            using (Image img = Picture(Agents.Convert(emf, "emf", "png")))
            {
                Assert.Equal(ImageFormat.Png, img.RawFormat);
                Assert.Equal(size, img.Size);
            }
            // Three extensions make Agents build a ConverterChain running emf→png and then
            // png→jpg; the size must survive both steps.
            IConverter chain = Agents.Create(new Factory(), "emf", "png", "jpg");
            Assert.IsType<ConverterChain>(chain);
            using (Image img = Picture(chain.Convert(ConvData.CreateFromFile(emf))))
            {
                Assert.Equal(ImageFormat.Jpeg, img.RawFormat);
                Assert.Equal(size, img.Size);
            }
        }

        [Fact]
        public void PdfToTxtReadsTheTextOfEveryPage()
        {
            string pdf = Path.Combine(Agents.TempDir(), "a.pdf");
            // Each page gets a Type1 Helvetica font named /F1 and a content stream that selects it
            // at 12 points, moves to 72, 700 and shows the page's text.
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (string text in new[] { "Hello PDF", "Second page" })
                {
                    var page = doc.AddPage();
                    var font = new PdfSharp.Pdf.PdfDictionary(doc);
                    font.Elements["/Type"] = new PdfSharp.Pdf.PdfName("/Font");
                    font.Elements["/Subtype"] = new PdfSharp.Pdf.PdfName("/Type1");
                    font.Elements["/BaseFont"] = new PdfSharp.Pdf.PdfName("/Helvetica");
                    var fonts = new PdfSharp.Pdf.PdfDictionary(doc);
                    fonts.Elements["/F1"] = font;
                    page.Resources.Elements["/Font"] = fonts;
                    page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 700 Td (" + text + ") Tj ET"));
                }
                doc.Save(pdf);
            }
            string txt = Text(Agents.Convert(pdf, "pdf", "txt"));
            Assert.Equal("Hello PDF\r\nSecond page\r\n", txt);
        }

        [Fact]
        public void ChainSearchChoosesTheCheapestPath()
        {
            Factory f = new Factory();
            Type t = typeof(Factory);
            var chains = new List<List<string>>();
            var chain = new List<string>();
            object[] args = { chains, chain, "ico", "pdf" };
            // Reflection writes any ref or out results back into args, so the list is read from
            // args[0] afterwards.
            t.GetMethod("HandleChain", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);
            chains = (List<List<string>>)args[0];
            MethodInfo weight = t.GetMethod("CalcChainWeight", BindingFlags.NonPublic | BindingFlags.Instance);
            List<string> best = null;
            int min = int.MaxValue;
            // Keeps the lowest CalcChainWeight and, on equal weight, the shorter chain. For
            // ico→pdf, ico→tif→pdf must be among the chains found, but ico→png→pdf must win with
            // weight 0.
            foreach (List<string> c in chains)
            {
                int w = (int)weight.Invoke(f, new object[] { c });
                if (w < min || (w == min && c.Count < best.Count)) { min = w; best = c; }
            }
            Assert.Contains(new List<string> { "ico", "tif", "pdf" }, chains);
            Assert.Equal(new[] { "ico", "png", "pdf" }, best);
            Assert.Equal(0, min);
        }

        [Fact]
        public void ChainSearchIgnoresTheCaseOfTheTarget()
        {
            // The target is given in capitals; the search must still find the route through png,
            // and the chain ends with the target as it was passed.
            object[] args = { new List<List<string>>(), new List<string>(), "gif", "PDF" };
            typeof(Factory).GetMethod("HandleChain", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Factory(), args);
            Assert.Contains(new List<string> { "gif", "png", "PDF" }, (List<List<string>>)args[0]);
        }

        [Fact]
        public void EnumerateConvertersFromAndFromEx()
        {
            Factory f = new Factory();
            // Only targets one converter away are listed, and the source matches in any case: png
            // reaches pdf directly but not txt.
            string[] direct = f.EnumerateConvertersFrom("PNG");
            Assert.Contains("pdf", direct);
            Assert.DoesNotContain("txt", direct);
            // The extended list adds targets reached through chains, such as txt, leaves out the
            // source itself and ends with zip.
            string[] all = f.EnumerateConvertersFromEx("png");
            Assert.Contains("txt", all);
            Assert.DoesNotContain("png", all);
            Assert.Equal("zip", all[all.Length - 1]);
        }

        [Fact]
        public void ExtAliasMapsAliasesAndImageFormatNames()
        {
            // Aliases and ImageFormat names map to one extension regardless of case; a name with
            // no mapping, such as doc or a'b, comes back unchanged.
            Assert.Equal("jpg", ExtAlias.GetExt("jpeg"));
            Assert.Equal("jpg", ExtAlias.GetExt(ImageFormat.Jpeg.ToString()));
            Assert.Equal("tif", ExtAlias.GetExt("Tiff"));
            Assert.Equal("html", ExtAlias.GetExt("htm"));
            Assert.Equal("mht", ExtAlias.GetExt("mhtml"));
            Assert.Equal("txt", ExtAlias.GetExt("text"));
            Assert.Equal("doc", ExtAlias.GetExt("doc"));
            Assert.Equal("a'b", ExtAlias.GetExt("a'b"));
        }

        [Fact]
        public void DefaultPropertiesForPngJpgAndHtml()
        {
            // Aliases are accepted: jpeg gives the jpg Quality of 90, and htm the html Title.
            // Properties that don't apply to a format, such as Quality for png or Scale for html,
            // are still present and say so in their description.
            PropertyStorage png = Factory.DefaultProperties("png");
            Assert.Equal("100", png["Scale"].Value);
            Assert.Contains("not valid", png["Quality"].Description);
            Assert.Equal("90", Factory.DefaultProperties("jpeg")["Quality"].Value);
            Assert.Equal("", Factory.DefaultProperties("htm")["Title"].Value);
            Assert.Contains("not valid", Factory.DefaultProperties("html")["Scale"].Description);
        }
    
        [Fact]
        public void ConvDataSaveWritesShortReadAndEmptyStreams()
        {
            // Bytes cycle through 0–250, so a chunk lost, repeated or reordered during the 7-byte
            // reads changes the file.
            byte[] bytes = new byte[100000];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(i % 251);
            string file = Path.Combine(Agents.TempDir(), "out.bin");
            using (IConvData data = ConvData.CreateFromStream(new ShortReads(bytes)))
                data.Save(file);
            Assert.Equal(bytes, File.ReadAllBytes(file));
            // An empty stream still writes the file, replacing the earlier content with zero
            // bytes.
            using (IConvData data = ConvData.CreateFromStream(new MemoryStream()))
                data.Save(file);
            Assert.Empty(File.ReadAllBytes(file));
        }

        [Fact]
        public void MergerTxtPutsTheSecondTextAfterTheFirstWithoutBlankLines()
        {
            // The alias text selects the plain-text merger. Blank lines inside the first text are
            // dropped, one blank line separates the two texts, and the result ends with two line
            // breaks; any U+FEFF is removed before comparing.
            IMerger m = new Factory().GetMerger("text");
            IConvData res = m.Merge(ConvData.CreateFromString("one\r\n\r\ntwo"), ConvData.CreateFromString("three"));
            Assert.Equal(string.Join(Environment.NewLine, "one", "two", "", "three", "", ""), Text(res).Replace("\uFEFF", ""));
            // a result already read is merged again from its start
            Assert.Equal(string.Join(Environment.NewLine, "one", "two", "three", "", "four", "", ""), Text(m.Merge(res, ConvData.CreateFromString("four"))).Replace("\uFEFF", ""));
        }

        [Fact]
        public void MergerBitmapStacksImagesWithAlignMarginAndBackground()
        {
            // Images are stacked on a canvas as wide as the widest: 100 × 40 over 60 × 20 with
            // margin 10 gives 100 × (40 + 10 + 20) = 100 × 70. Right alignment puts the narrow
            // image at x 40–99, y 50–69, and the rest shows the blue background.
            IMerger m = new Factory().GetMerger("png");
            m.Properties.SetPropertyValue("Margin", "10");
            m.Properties.SetPropertyValue("Align", "Right");
            m.Properties.SetPropertyValue("Background", "#0000FF");
            IConvData wide = ConvData.CreateFromFile(Picture(ImageFormat.Png, 100, 40, "png"));
            IConvData narrow = ConvData.CreateFromFile(Picture(ImageFormat.Png, 60, 20, "png"));
            using (Bitmap img = (Bitmap)Picture(m.Merge(wide, narrow)))
            {
                Assert.Equal(new Size(100, 70), img.Size);
                // (50, 45) lies in the margin and (10, 60) left of the narrow image, so both are
                // background; (90, 60) lies inside the red image.
                Assert.Equal(Color.Blue.ToArgb(), img.GetPixel(50, 45).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), img.GetPixel(10, 60).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), img.GetPixel(90, 60).ToArgb());
            }
        }
    }
}
