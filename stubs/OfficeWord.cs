// Stand-in for Microsoft.Office.Interop.Word (Word is a host program, not to be had here): an
// installed Word 16.0 that opens a document and exports it as one page, sized by the page size the
// file sets (a docx's last w:pgSz, else Letter) and showing the file's name (see OfficeFixedFormat.cs).
// Text is not rendered. Only the parameters the library passes are declared.
using System;
using System.Collections.Generic;
using System.IO;
using Zaltenor.Stubs;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat
    {
        wdExportFormatPDF = 17,
        wdExportFormatXPS = 18,
    }

    public class Document
    {
        internal Document(string fullName) { FullName = fullName; }

        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool UseISO19005_1 = false)
        {
            double width = 612, height = 792;
            List<Dictionary<string, string>> sizes = OfficeFixedFormat.ReadElements(FullName, "word/document.xml", "pgSz");
            if (sizes != null && sizes.Count > 0 && sizes[sizes.Count - 1].ContainsKey("w") && sizes[sizes.Count - 1].ContainsKey("h"))
            {
                // twentieths of a point
                width = OfficeFixedFormat.Parse(sizes[sizes.Count - 1]["w"]) / 20;
                height = OfficeFixedFormat.Parse(sizes[sizes.Count - 1]["h"]) / 20;
            }
            OfficeFixedFormat.Write(OutputFileName, ExportFormat == WdExportFormat.wdExportFormatXPS,
                new[] { new FixedPage(width, height, Name) }, UseISO19005_1);
        }

        public void Close(object SaveChanges = null) { }
    }

    public class Documents
    {
        public Document Open(object FileName, object ReadOnly = null, object Visible = null)
        {
            OfficeFixedFormat.CheckFile((string)FileName);
            return new Document(Path.GetFullPath((string)FileName));
        }
    }

    public interface Application
    {
        string Version { get; }
        Documents Documents { get; }
        void Quit(object SaveChanges = null);
    }

    public class ApplicationClass : Application
    {
        public string Version { get { return "16.0"; } }
        public Documents Documents { get; } = new Documents();
        public void Quit(object SaveChanges = null) { }
    }
}
