/*
 * Each test writes or builds its input, converts it through an agent, and reads the result back as
 * text. PdfTests helpers write the files, load the PDFs and extract their text, so the checks are
 * on text lines rather than on layout.
 */
using System.IO;
using System.Text;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.Tests
{
    /// <summary>HTML and MHT to PDF, HTML to text, through agents of a real Factory.</summary>
    public class HtmlPdfTests
    {
        /// <summary>
        /// Page mixes the cases checked: a script that must not appear, an entity, a line break
        /// with indentation inside a paragraph, a list and a table row.
        /// </summary>
        const string Page = "<html><head><title>The title</title><style>p { color: red }</style><script>var hidden = 1;</script></head>" +
            "<body><h1>Heading &amp; more</h1><p>First <b>bold</b>\n   paragraph</p><ul><li>one</li><li>two</li></ul>" +
            "<table><tr><td>c1</td><td>c2</td></tr></table></body></html>";

        [Fact]
        public void HtmlToPdf_LaysOutTheText_WithBreadcrumbHeader_Landscape()
        {
            IConverter conv = Agents.Create(new Factory(), "html", "pdf");
            conv.Properties.SetPropertyValue("Orientation", "Landscape");
            IConvData data = ConvData.CreateFromFile(PdfTests.Write("a.html", Page));
            // a.html's parent is m.msg; the header prints the breadcrumb outermost first, as
            // m.msg->a.html.
            data.BrCumbElem = new BrCumbElem("a.html", new BrCumbElem("m.msg", null));
            PdfSharp.Pdf.PdfDocument pdf = PdfTests.Read(conv.Convert(data));
            Assert.True(pdf.Pages[0].Width.Point > pdf.Pages[0].Height.Point);
            string text = PdfTests.Text(pdf);
            // List items come out with a leading space, and the two table cells are joined by four
            // spaces.
            foreach (string s in new[] { "m.msg->a.html", "The title", "Heading & more", "First bold paragraph", " one", " two", "c1    c2" })
                Assert.Contains(s + "\n", text);
            Assert.DoesNotContain("hidden", text);
        }

        [Fact]
        public void MhtToPdf_LaysOutThePageInside()
        {
            string mht = "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"b1\"; type=\"text/html\"\r\n\r\n" +
                "--b1\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" +
                "<p class=3D\"x\">Saved caf=C3=A9 page, soft=\r\nbreak</p>\r\n" +
                "--b1\r\nContent-Type: image/png\r\nContent-Transfer-Encoding: base64\r\n\r\niVBORw0KGgo=\r\n--b1--\r\n";
            IConvData data = ConvData.CreateFromStream(new MemoryStream(Encoding.ASCII.GetBytes(mht)));
            PdfSharp.Pdf.PdfDocument pdf = PdfTests.Read(Agents.Create(new Factory(), "mht", "pdf").Convert(data));
            Assert.Contains("Saved caf\u00e9 page, softbreak\n", PdfTests.Text(pdf));
        }

        [Fact]
        public void HtmlToTxt_DecodesEntities_OneLinePerBlock_DropsScripts()
        {
            using (IConvData res = Agents.Convert(PdfTests.Write("a.html", Page), "html", "txt"))
                Assert.Equal("Heading & more\r\nFirst bold paragraph\r\none\r\ntwo\r\nc1\tc2", new StreamReader(res.Stream, Encoding.UTF8).ReadToEnd());
        }

        [Fact]
        public void TxtThroughHtmlToPdf_KeepsTheText()
        {
            IConverter chain = Agents.Create(new Factory(), "txt", "html", "pdf");
            string text = PdfTests.Text(PdfTests.Read(chain.Convert(ConvData.CreateFromFile(PdfTests.Write("c.txt", "chained text\nsecond line")))));
            Assert.Contains("chained text\n", text);
            Assert.Contains("second line\n", text);
        }
    }
}
