/*
 * These tests check that a default Factory gives MSOfficeAgent for Office sources going to pdf and
 * xps, and that MSOfficeHelper returns no converter for other sources. They also check that the
 * conversions produce the expected PDF or XPS output. Inputs are minimal zip packages holding one
 * XML part, built by Package under Agents.TempDir(). Convert creates a converter, can replace its
 * properties, converts, and disposes the converter while the result lives on. Results are read
 * back with PDFsharp or ZipArchive.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Agents;
using Zaltenor.SmartFormats.Converters.MSOffice;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    /// <summary>
    /// Office conversions through the agents a real Factory registers, with the Office stand-ins as
    /// the installed programs.
    /// </summary>
    public class OfficeTests
    {
        [Theory]
        [InlineData("xls")]
        [InlineData("xlsx")]
        [InlineData("doc")]
        [InlineData("docx")]
        [InlineData("ppt")]
        [InlineData("pptx")]
        public void OfficeFormatsGetPdfAndXpsAgents(string from)
        {
            Factory factory = new Factory();
            // The same source must give the Office agent for both fixed-format targets.
            Assert.IsType<MSOfficeAgent>(factory.GetAgent(from, "pdf"));
            Assert.IsType<MSOfficeAgent>(factory.GetAgent(from, "xps"));
        }

        [Theory]
        [InlineData("txt")]
        [InlineData("rtf")]
        [InlineData("html")]
        public void FormatsNoHelperListsGetNoConverter(string from)
        {
            // The helper returns null instead of throwing, so callers must check the result.
            Assert.Null(MSOfficeHelper.Create(from, "pdf"));
        }

        [Fact]
        public void XlsxToPdfLaysEverySheetOutA4Landscape()
        {
            // The workbook lists two sheets, so the PDF is expected to have exactly two pages.
            string xlsx = Xlsx("One", "Two");
            IConvData res = Convert(ConvData.CreateFromFile(xlsx), "xlsx", "pdf", "Pagesize", "A4", "Orientation", "Landscape");
            // The file name is kept before Dispose so that the deletion can be checked afterwards.
            string held = res.FileName;
            using (PdfDocument pdf = PdfReader.Open(held, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, pdf.PageCount);
                foreach (PdfPage page in pdf.Pages)
                {
                    // A4 landscape in points is about 842 wide by 595 high; precision 0 compares
                    // the values rounded to whole points.
                    Assert.Equal(842, page.Width.Point, 0);
                    Assert.Equal(595, page.Height.Point, 0);
                }
            }
            // Disposing the result deletes its file, as the next assertion requires.
            res.Dispose();
            Assert.False(File.Exists(held));
        }

        [Fact]
        public void UnknownPagesizeIsRefused()
        {
            // A17 is not an accepted page size, so Convert gives null and no output.
            Assert.Null(Convert(ConvData.CreateFromFile(Xlsx("One")), "xlsx", "pdf", "Pagesize", "A17"));
        }

        [Theory]
        [InlineData("docx", "pdf", false)]
        [InlineData("pptx", "xps", true)]
        public void DocumentConvertsToFixedFormat(string from, string to, bool inMemory)
        {
            // The docx has one empty paragraph and the pptx lists two slide ids, which is why the
            // XPS check below looks for a second page part.
            string file = from == "docx" ? Docx() : Pptx();
            // The inMemory row passes a MemoryStream copy, so both file input and stream input are
            // covered.
            IConvData data = inMemory ? ConvData.CreateFromStream(new MemoryStream(File.ReadAllBytes(file))) : ConvData.CreateFromFile(file);
            using (IConvData res = Convert(data, from, to))
            {
                if (to == "pdf")
                {
                    using (PdfDocument pdf = PdfReader.Open(res.FileName, PdfDocumentOpenMode.Import))
                        Assert.Equal(1, pdf.PageCount);
                    // Returning inside the using block still disposes res.
                    return;
                }
                using (ZipArchive xps = ZipFile.OpenRead(res.FileName))
                {
                    // A valid XPS needs a root relationship to the fixed document sequence, its
                    // content type, and here a FixedPage part for the second slide.
                    Assert.Contains("/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\"", Part(xps, "_rels/.rels"));
                    Assert.Contains("xps-fixeddocumentsequence+xml", Part(xps, "[Content_Types].xml"));
                    Assert.Contains("<FixedPage ", Part(xps, "Documents/1/Pages/2.fpage"));
                }
            }
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("false", false)]
        public void PdfAFollowsTheIsoSettingOverTheStandardSubset(string iso, bool pdfA)
        {
            // StandardSubset asks for PDF/A, but the ISO property decides: an empty value still
            // gives PDF/A, and "false" gives a plain PDF.
            IConvData res = Convert(ConvData.CreateFromFile(Docx()), "docx", "pdf", "StandardSubset", "PDF/A", "ISO 19005-1 (PDF/A)", iso);
            using (res)
                Assert.Equal(pdfA, Encoding.ASCII.GetString(File.ReadAllBytes(res.FileName)).Contains("pdfaid:part"));
        }

        // Converts as Factory.Convert does: given properties replace the converter's own.
        static IConvData Convert(IConvData data, string from, string to, params string[] properties)
        {
            // A fresh Factory is used on each call, and the using block disposes the converter
            // once the result is returned.
            using (IConverter cnv = Agents.Create(new Factory(), from, to))
            {
                // With no pairs given, the converter keeps its default properties.
                if (properties.Length > 0)
                {
                    PropertyStorage ps = new PropertyStorage();
                    // Properties come as name and value pairs; an odd count reads past the end of
                    // the array and throws.
                    for (int i = 0; i < properties.Length; i += 2)
                        ps.Add(properties[i], new Property(properties[i + 1]));
                    cnv.Properties = ps;
                }
                return cnv.Convert(data);
            }
        }

        static string Xlsx(params string[] sheets)
        {
            // Sheet ids are numbered from 1 in the order the names are given.
            StringBuilder xml = new StringBuilder("<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheets>");
            for (int i = 0; i < sheets.Length; i++)
                xml.AppendFormat("<sheet name=\"{0}\" sheetId=\"{1}\"/>", sheets[i], i + 1);
            // Concatenating the StringBuilder with a string calls its ToString.
            return Package("book.xlsx", "xl/workbook.xml", xml + "</sheets></workbook>");
        }

        static string Docx()
        {
            return Package("letter.docx", "word/document.xml",
                "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p/>" +
                "<w:sectPr><w:pgSz w:w=\"11906\" w:h=\"16838\"/></w:sectPr></w:body></w:document>");
        }

        static string Pptx()
        {
            return Package("talk.pptx", "ppt/presentation.xml",
                "<p:presentation xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"><p:sldIdLst>" +
                "<p:sldId id=\"256\"/><p:sldId id=\"257\"/></p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/></p:presentation>");
        }

        static string Package(string name, string part, string xml)
        {
            string path = Path.Combine(Agents.TempDir(), name);
            // The writer is disposed before the archive, so the XML is flushed into the entry
            // before the zip directory is written.
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(part).Open()))
                w.Write(xml);
            return path;
        }

        static string Part(ZipArchive zip, string name)
        {
            // GetEntry returns null for a missing part, so a missing part fails the test with a
            // NullReferenceException.
            using (StreamReader r = new StreamReader(zip.GetEntry(name).Open()))
                return r.ReadToEnd();
        }
    }
}
