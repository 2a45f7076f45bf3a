using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;

namespace Zaltenor.Tests
{
    /// <summary>
    /// HTML and MHT to EMF through Html2Emf and the BComLib renderer, on its 800 pixel wide A4
    /// page (800 x 1131), and on to PNG through Emf2Raster.
    /// </summary>
    public class EmfTests
    {
        const string Html = "<html><head><title>T</title></head><body><p>Hello &amp; welcome</p></body></html>";

        static string Write(string name, string content)
        {
            string file = Path.Combine(Agents.TempDir(), name);
            File.WriteAllText(file, content);
            return file;
        }

        [Theory]
        [InlineData("a.html", "html")]
        [InlineData("a.mht", "mht")]
        public void PageToEmf(string name, string from)
        {
            string content = from == "html" ? Html :
                "From: <Saved by test>\r\nMIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"B\"; type=\"text/html\"\r\n\r\n" +
                "--B\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" +
                Html.Replace("=", "=3D") + "\r\n--B--\r\n";
            string emf;
            using (var res = Agents.Convert(Write(name, content), from, "emf"))
            {
                emf = res.FileName;
                using (var meta = new Metafile(emf))
                {
                    Assert.Equal(ImageFormat.Emf, meta.RawFormat);
                    Assert.Equal(new Size(800, 1131), meta.Size);
                }
                Assert.Contains("Hello & welcome", Encoding.UTF8.GetString(File.ReadAllBytes(emf)));
            }
            // The EMF is held by the result: disposing it deletes the file.
            Assert.False(File.Exists(emf));
        }

        [Fact]
        public void HtmlToEmfToPng()
        {
            using (var res = Agents.Convert(Write("a.html", Html), "html", "emf", "png"))
            using (var png = Image.FromStream(res.Stream))
            {
                Assert.Equal(ImageFormat.Png, png.RawFormat);
                Assert.Equal(new Size(800, 1131), png.Size);
            }
        }

        [Fact]
        public void MemoryHtmlIsRenderedFromATemporaryFile()
        {
            // txt -> html gives the HTML in memory, which Html2Emf must write out for the renderer.
            using (var res = Agents.Convert(Write("a.txt", "a < b"), "txt", "html", "emf"))
            using (var meta = new Metafile(res.FileName))
            {
                Assert.Equal(new Size(800, 1131), meta.Size);
                Assert.Contains("a < b", Encoding.UTF8.GetString(File.ReadAllBytes(res.FileName)));
            }
        }
    }
}
