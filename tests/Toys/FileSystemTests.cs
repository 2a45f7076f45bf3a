/*
 * Tests the file and folder helpers on real files made inside a throwaway TempDir, and the pure
 * string helpers that turn masks and names into regexes and safe file names. The
 * DirectoryEnumerator tests share one helper that switches on FoldersWithSubfolders. Each test
 * walks a small tree and checks the files and folders it collects, the per-folder step event, and
 * cancelling from that event. The TempFolder test works on shared process-wide folders rather than
 * a TempDir.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void CrcOfFileIsItsMd5()
        {
            // The expected hash is uppercase hex, so the test also pins the casing of Hash.
            using (var dir = new TempDir())
                Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CRC.CreateFromFile(dir.File("a.txt", "abc")).Hash);
        }

        [Fact]
        public void ConvertMask2Regex()
        {
            string txt = Folders.ConvertMask2Regex("*.txt");
            // "*" becomes "\w*", "." is escaped, and the whole mask is wrapped in \b anchors so it
            // has to match a whole word.
            Assert.Equal(@"\b\w*\.txt\b", txt);
            Assert.Matches(txt, "note.txt");
            // "note.txt2" fails because the closing \b needs a boundary after "txt", and "2" is a
            // word character.
            Assert.DoesNotMatch(txt, "note.txt2");
            // "?" becomes a single "\w", while an escaped non-word character such as "\(" keeps
            // its backslash.
            Assert.Equal(@"\ba\w\(b\b", Folders.ConvertMask2Regex(@"a?\(b"));
            // An escaped letter loses its backslash, so "\b" comes out as a plain "b" rather than
            // a boundary anchor.
            Assert.Equal(@"\bab\b", Folders.ConvertMask2Regex(@"a\b"));
            // An empty mask gives an empty pattern, not a pair of bare anchors.
            Assert.Equal("", Folders.ConvertMask2Regex(""));
        }

        [Fact]
        public void NormalizeFileNameEscapesForbiddenChars()
        {
            // Each forbidden character is replaced by "%" and its uppercase hex code, so ':'
            // becomes %3A; letters and the dot stay as they are.
            Assert.Equal("a%3Ab%2Ac%5Cd.txt", Folders.NormalizeFileName(@"a:b*c\d.txt"));
        }

        [Fact]
        public void GetUniquePathWithIndexSkipsExistingFiles()
        {
            using (var dir = new TempDir())
            {
                string a = Path.Combine(dir.Path, "a.txt");
                // A free path comes back unchanged. Once it exists, an index starting at 0 is
                // inserted before the extension and counted up past each name already taken.
                Assert.Equal(a, Folders.GetUniquePathWithIndex(a));
                dir.File("a.txt");
                Assert.Equal(Path.Combine(dir.Path, "a0.txt"), Folders.GetUniquePathWithIndex(a));
                dir.File("a0.txt");
                Assert.Equal(Path.Combine(dir.Path, "a1.txt"), Folders.GetUniquePathWithIndex(a));
            }
        }

        [Fact]
        public void GetEncodingSafePathReplacesQuestionMarks()
        {
            Assert.Equal("what_.txt", Folders.GetEncodingSafePath("what?.txt"));
        }

        [Fact]
        public void TempFolderCreateAndCleanUp()
        {
            string mine = TempFolder.CreateFolder();
            // The stale folder sits directly in Folders.TempFolder, outside this process's own
            // folder, and CleanUp is expected to delete it too; the GUID keeps its name unique.
            string stale = Path.Combine(Folders.TempFolder, "zt-stale-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(stale);
            // CreateFolder puts each new folder directly under ProcessFolder.
            Assert.Equal(TempFolder.ProcessFolder, Path.GetDirectoryName(mine));
            Assert.True(Directory.Exists(mine));
            TempFolder.CleanUp();
            Assert.False(Directory.Exists(mine));
            Assert.False(Directory.Exists(stale));
        }

        /// <summary>
        /// FoldersWithSubfolders is switched on for every walk so that folders, including the empty
        /// "b", are collected as well.
        /// </summary>
        static DirectoryEnumerator Enumerator(string root)
        {
            var en = new DirectoryEnumerator(root);
            en.FoldersWithSubfolders = true;
            return en;
        }

        [Fact]
        public void DirectoryEnumeratorWalksSubfolders()
        {
            using (var dir = new TempDir())
            {
                string x = dir.File(Path.Combine("a", "x.txt")), y = dir.File("y.txt");
                Directory.CreateDirectory(Path.Combine(dir.Path, "b"));
                var en = Enumerator(dir.Path);
                // The count is two files plus two folders, so Enumerate counts both kinds.
                Assert.Equal(4, en.Enumerate());
                // Files and Directories are non-generic, hence the Cast. Both are sorted because
                // the walk order is not fixed, and Files holds full paths.
                Assert.Equal(new[] { x, y }, en.Files.Cast<string>().OrderBy(s => s));
                Assert.Equal(new[] { "a", "b" }, en.Directories.Cast<string>().Select(Path.GetFileName).OrderBy(s => s));
            }
        }

        [Fact]
        public void DirectoryEnumeratorStepNamesFolderStepped()
        {
            using (var dir = new TempDir())
            {
                dir.File(Path.Combine("a", "deep", "x.txt"));
                var en = Enumerator(dir.Path);
                var steps = new System.Collections.Generic.List<string>();
                // CurrentFolder is a full path. Cutting off the root prefix leaves a relative path
                // with a leading separator, or "" for the root itself.
                en.EnumetareStep += (s, e) => steps.Add(en.CurrentFolder.Substring(dir.Path.Length));
                en.Enumerate();
                // The step fires once per folder after its subfolders, so the deepest folder comes
                // first and the root last.
                Assert.Equal(new[] { P("a", "deep"), P("a"), "" }, steps);
            }
        }

        /// <summary>
        /// Builds the same leading-separator form that the step handler records.
        /// </summary>
        static string P(params string[] parts) => Path.DirectorySeparatorChar + Path.Combine(parts);

        [Fact]
        public void DirectoryEnumeratorCancelFromStep()
        {
            using (var dir = new TempDir())
            {
                dir.File(Path.Combine("a", "x.txt"));
                dir.File(Path.Combine("b", "y.txt"));
                int steps = 0;
                var en = Enumerator(dir.Path);
                en.EnumetareStep += (s, e) => { steps++; e.Cancel = true; };
                // Cancelling in the first step ends the walk at once and makes Enumerate return 0.
                // The file of the one folder already stepped still stays in Files.
                Assert.Equal(0, en.Enumerate());
                Assert.Equal(1, steps);
                Assert.Single(en.Files);
            }
        }
    }
}
