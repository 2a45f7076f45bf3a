/*
 * Tests the localizer, which treats the public static string fields of a registered type as its
 * texts. Those texts are written to and read from .loc files keyed by field name, and they are
 * overwritten when a language is loaded. The fields, SourceFolder and the thread cultures are
 * process-wide, so the loading test saves them and restores them afterwards. LanguageItem turns a
 * "Name.culture" file stem into a culture and a display name.
 */
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public static class TestTexts
    {
        public static string Greeting = "Hello\nWorld";
        public static string Ratio = "a:b";
    }

    public class LocalizerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so TestTexts is registered again before each
        /// one.
        /// </summary>
        public LocalizerTests() { LocalizerContext.AddLocalizer(typeof(TestTexts)); }

        [Fact]
        public void SaveSourceThenLoadSource()
        {
            using (var dir = new TempDir())
            {
                string path = Path.Combine(dir.Path, "en.loc");
                LocalizerContext.SaveSource(path);
                var items = LocalizerContext.LoadSource(path);
                // The stored newline comes back as Environment.NewLine, and TrimEnd drops any
                // trailing whitespace the file format adds after a value.
                Assert.Equal("Hello" + System.Environment.NewLine + "World", items["Greeting"].TrimEnd());
                // The colon inside the value survives, even though each line is written as key,
                // colon, value.
                Assert.Equal("a:b", items["Ratio"].TrimEnd());
            }
        }

        [Fact]
        public void LoadLanguageSetsTextsAndCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, ui = Thread.CurrentThread.CurrentUICulture;
            string old = TestTexts.Greeting, oldFolder = LocalizerContext.SourceFolder;
            using (var dir = new TempDir())
            {
                try
                {
                    // The file is UTF-16, and "<%CRLF%>" stands for a line break inside a value.
                    File.WriteAllText(Path.Combine(dir.Path, "Deutsch.de.loc"), "Greeting:Hallo<%CRLF%>Welt\r\n", Encoding.Unicode);
                    LocalizerContext.SourceFolder = dir.Path;
                    Assert.True(LocalizerContext.LoadLanguage("Deutsch.de"));
                    Assert.Equal("Hallo" + System.Environment.NewLine + "Welt", TestTexts.Greeting);
                    // The culture comes from the part of the name after the dot.
                    Assert.Equal("de", Thread.CurrentThread.CurrentUICulture.Name);
                    // A missing file returns false instead of throwing.
                    Assert.False(LocalizerContext.LoadLanguage("Missing.de"));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = ui;
                    TestTexts.Greeting = old;
                    LocalizerContext.SourceFolder = oldFolder;
                }
            }
        }

        [Fact]
        public void LanguageItemNames()
        {
            var de = new LanguageItem("Deutsch.de");
            Assert.Equal("de", de.CultureInfo.Name);
            Assert.Equal("Deutsch - German", de.DisplayName);
            // When there is no name part, the first part of the display name comes from the
            // culture itself.
            Assert.Equal("Русский - Russian", new LanguageItem("ru").DisplayName);
            var unknown = new LanguageItem("Klingon.xx-nowhere");
            // An unknown culture gives a null CultureInfo and a display name made of the name part
            // alone.
            Assert.Null(unknown.CultureInfo);
            Assert.Equal("Klingon", unknown.DisplayName);
        }
    }
}
