/*
 * These tests write RTF by hand from the shared Head, convert it to html through Agents, and read
 * the result stream. They check bold text, character escapes and paragraph ends, and that metadata
 * is left out. They also check where pictures go: into ImagesOutPath under a name pattern, beside
 * the source file, or nowhere when the input is a stream. Finally they check that non-RTF input
 * gives null and that rtf→html→txt keeps the text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;
using Zaltenor.SmartFormats;

namespace Zaltenor.Tests
{
    /// <summary>
    /// rtf to html through Rtf2Html, as the Factory registers it (UniAgent), with RTF the tests write.
    /// </summary>
    public class RtfTests
    {
        /// <summary>
        /// The font, generator and author entries are what the first test expects to be absent from
        /// the html. The outer group is left open, and each test closes it with "}".
        /// </summary>
        const string Head = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}" +
                            @"{\*\generator Writer 1.0;}{\info{\author Somebody}}";

        static string Write(string dir, string rtf)
        {
            string file = Path.Combine(dir, "doc.rtf");
            // ASCII is enough because RTF escapes every non-ASCII character.
            File.WriteAllText(file, rtf, Encoding.ASCII);
            return file;
        }

        static string Read(IConvData html)
        {
            // Disposes the result once its stream has been read to the end.
            using (html)
                return new StreamReader(html.Stream).ReadToEnd();
        }

        static string PngPicture()
        {
            var png = new MemoryStream();
            using (var bmp = new Bitmap(4, 3))
            {
                bmp.SetPixel(1, 1, Color.Red);
                bmp.Save(png, ImageFormat.Png);
            }
            // The PNG bytes go in as hex with the dashes removed; picw and pich give the 4 by 3
            // native size, and the goal sizes differ from it.
            return @"{\pict\pngblip\picw4\pich3\picwgoal60\pichgoal45 " + BitConverter.ToString(png.ToArray()).Replace("-", "") + "}";
        }

        [Fact]
        public void RtfToHtmlKeepsTextBoldAndSpecialCharactersAndEndsParagraphsInBr()
        {
            string file = Write(Agents.TempDir(),
                Head + @"Hello {\b bold} caf\'e9 \u8364? a<b\par Second\line line\par}");
            string html = Read(Agents.Convert(file, "rtf", "html"));

            Assert.Contains("Hello <b>bold</b> café € a&lt;b<br>", html);
            Assert.Contains("Second<br>line<br>", html);
            Assert.Contains("charset=UTF8", html);
            Assert.DoesNotContain("<p>", html);
            Assert.DoesNotContain("Arial", html);
            Assert.DoesNotContain("Writer", html);
            Assert.DoesNotContain("Somebody", html);
        }

        [Fact]
        public void PicturesAreWrittenIntoImagesOutPathAndListed()
        {
            string images = Path.Combine(Agents.TempDir(), "images");
            var cnv = Agents.Create(new Factory(), "rtf", "html");
            cnv.Properties.SetPropertyValue("ImagesOutPath", images);
            cnv.Properties.SetPropertyValue("ImagesFileNamePattern", "pic");

            string html = Read(cnv.Convert(ConvData.CreateFromFile(Write(Agents.TempDir(), Head + "Before" + PngPicture() + @"\par}"))));

            string png = Path.Combine(images, "pic1.png");
            // The first picture is named pattern + "1.png" and listed in ExtractedImages.
            Assert.Equal(new[] { png }, cnv.Properties["ExtractedImages"].ValueToArray());
            using (var img = Image.FromFile(png))
                Assert.Equal(new Size(4, 3), img.Size);
            // The img size comes from the picture's own pixels, 4 by 3, not from the goal sizes.
            Assert.Contains("Before<img src=\"" + png + "\" width=\"4\" height=\"3\"><br>", html);
        }

        [Fact]
        public void WithoutImagesOutPathPicturesGoBesideTheFileElseAreLeftOut()
        {
            string rtf = Head + "Text" + PngPicture() + @"\par}";
            string dir = Agents.TempDir();
            var cnv = Agents.Create(new Factory(), "rtf", "html");
            Read(cnv.Convert(ConvData.CreateFromFile(Write(dir, rtf))));
            // Without ImagesOutPath, the converter sets it to the source file's folder and numbers
            // pictures from 1.
            Assert.Equal(dir, cnv.Properties.GetPropertyValue("ImagesOutPath"));
            Assert.True(File.Exists(Path.Combine(dir, "1.png")));

            // A stream has no folder: the text is converted, the picture left out.
            cnv = Agents.Create(new Factory(), "rtf", "html");
            string html = Read(cnv.Convert(ConvData.CreateFromStream(new MemoryStream(Encoding.ASCII.GetBytes(rtf)))));
            Assert.Contains("Text<br>", html);
            Assert.DoesNotContain("<img", html);
            // When nothing is extracted, ExtractedImages is not added at all.
            Assert.False(cnv.Properties.ContainsKey("ExtractedImages"));
        }

        [Theory]
        [InlineData("This is plain text, not RTF.")]
        [InlineData(@"{\rtf1 a group {\b left} open")]
        public void DataThatIsNotRtfGivesNull(string text)
        {
            // Plain text, and RTF whose groups never close, both give null.
            string file = Write(Agents.TempDir(), text);
            Assert.Null(Agents.Convert(file, "rtf", "html"));
        }

        [Fact]
        public void ChainThroughHtmlGivesTheText()
        {
            string rtf = Write(Agents.TempDir(), Head + @"\pard First line\par Second \b line\b0\par}");
            string txt = FactoryTests.Text(Agents.Convert(rtf, "rtf", "html", "txt"));
            Assert.Contains("First line", txt);
            // The paragraph order is kept, and the bold toggles do not split "Second line".
            Assert.True(txt.IndexOf("Second line") > txt.IndexOf("First line"));
        }
    }
}
