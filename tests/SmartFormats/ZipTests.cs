/*
 * These tests call the Zip converter directly and open each result's file as a ZipArchive. They
 * check the entry name when the input is a file and when it is a stream named by Source. They
 * check that FileList folders under BasePath follow ProcessSubfolders, that ZipPasswd encrypts,
 * and that an unknown ZipLevel is ignored.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Converters;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    /// <summary>
    /// The zip target as Factory.GetConverter gives it: a plain new Zip().
    /// </summary>
    public class ZipTests
    {
        static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            // Creates nested folders such as docs/sub before writing the file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        static ZipArchive Open(IConvData res)
        {
            // Disposing the archive also closes the file stream it was given.
            return new ZipArchive(File.OpenRead(res.FileName));
        }

        [Fact]
        public void FileZipsToSameBytes()
        {
            string file = Write(Agents.TempDir(), "a.txt", "some text to pack");
            using (var res = new Zip().Convert(ConvData.CreateFromFile(file)))
            using (var zip = Open(res))
            {
                Assert.Equal(".zip", Path.GetExtension(res.FileName));
                using (var ms = new MemoryStream())
                {
                    zip.GetEntry("a.txt").Open().CopyTo(ms);
                    // The entry must hold exactly the original bytes.
                    Assert.Equal(File.ReadAllBytes(file), ms.ToArray());
                }
            }
        }

        [Fact]
        public void StreamZipsUnderItsSourceName()
        {
            IConvData data = ConvData.CreateFromString("in memory");
            // A stream has no file name, so the entry is named from the file-name part of Source.
            data.Source = "/somewhere/b.txt";
            using (var res = new Zip().Convert(data))
            using (var zip = Open(res))
                Assert.Equal(new[] { "b.txt" }, zip.Entries.Select(e => e.FullName));
        }

        [Theory]
        [InlineData(true, new[] { "a.txt", "docs/c.txt", "docs/sub/d.txt" })]
        [InlineData(false, new[] { "a.txt", "docs/c.txt" })]
        public void FileListFolderFollowsProcessSubfolders(bool subfolders, string[] expected)
        {
            string dir = Agents.TempDir();
            string file = Write(dir, "a.txt", "a");
            Write(dir, "docs/c.txt", "c");
            Write(dir, "docs/sub/d.txt", "d");
            var cnv = new Zip();
            // FileList folders are resolved against BasePath; the input file a.txt is packed too,
            // and entry names are relative paths with forward slashes.
            cnv.Properties["FileList"] = new Property(new[] { "docs" }, "");
            cnv.Properties["BasePath"] = new Property(dir);
            // false leaves the nested docs/sub out.
            cnv.Properties["ProcessSubfolders"] = new Property(subfolders, "");
            using (var res = cnv.Convert(ConvData.CreateFromFile(file)))
            using (var zip = Open(res))
                Assert.Equal(expected, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
        }

        [Fact]
        public void ZipPasswdOpensOnlyWithThatPassword()
        {
            string file = Write(Agents.TempDir(), "a.txt", "secret text");
            var cnv = new Zip();
            cnv.Properties.SetPropertyValue("ZipPasswd", "s3cret");
            using (var res = cnv.Convert(ConvData.CreateFromFile(file)))
            using (var zip = Ionic.Zip.ZipFile.Read(res.FileName))
            {
                Assert.Throws<Ionic.Zip.BadPasswordException>(() => zip["a.txt"].ExtractWithPassword(new MemoryStream(), "wrong"));
                var ms = new MemoryStream();
                zip["a.txt"].ExtractWithPassword(ms, "s3cret");
                Assert.Equal("secret text", System.Text.Encoding.UTF8.GetString(ms.ToArray()));
            }
        }

        static long PackedLength(string file, string level)
        {
            var cnv = new Zip();
            if (level != null)
                cnv.Properties.SetPropertyValue("ZipLevel", level);
            using (var res = cnv.Convert(ConvData.CreateFromFile(file)))
            using (var zip = Open(res))
                return zip.Entries[0].CompressedLength;
        }

        [Fact]
        public void UnknownZipLevelLeavesTheDefault()
        {
            // 4500 characters of repeated text compress well, so compression levels make a
            // measurable difference.
            string file = Write(Agents.TempDir(), "a.txt", string.Concat(Enumerable.Repeat("abcdefgh ", 500)));
            long byDefault = PackedLength(file, null);
            // An unknown level name packs the same as the default, and "none" must be larger.
            Assert.Equal(byDefault, PackedLength(file, "Bogus"));
            Assert.True(PackedLength(file, "none") > byDefault);
        }
    }
}
