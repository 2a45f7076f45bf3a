// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program, not to be had here): an
// installed Excel 16.0 that opens a workbook (sheet names read from an xlsx-like or ods package; a
// binary workbook counts as one sheet) and exports one page per worksheet, sized by the sheet's page
// setup and showing the file's and the sheet's names (see OfficeFixedFormat.cs). Cells are not rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Zaltenor.Stubs;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPaperSize
    {
        xlPaperLetter = 1, xlPaperLetterSmall = 2, xlPaperTabloid = 3, xlPaperLedger = 4, xlPaperLegal = 5,
        xlPaperStatement = 6, xlPaperExecutive = 7, xlPaperA3 = 8, xlPaperA4 = 9, xlPaperA4Small = 10,
        xlPaperA5 = 11, xlPaperB4 = 12, xlPaperB5 = 13, xlPaperFolio = 14, xlPaperQuarto = 15,
        xlPaper10x14 = 16, xlPaper11x17 = 17, xlPaperNote = 18, xlPaperEnvelope9 = 19, xlPaperEnvelope10 = 20,
        xlPaperEnvelope11 = 21, xlPaperEnvelope12 = 22, xlPaperEnvelope14 = 23, xlPaperCsheet = 24,
        xlPaperDsheet = 25, xlPaperEsheet = 26, xlPaperEnvelopeDL = 27, xlPaperEnvelopeC5 = 28,
        xlPaperEnvelopeC3 = 29, xlPaperEnvelopeC4 = 30, xlPaperEnvelopeC6 = 31, xlPaperEnvelopeC65 = 32,
        xlPaperEnvelopeB4 = 33, xlPaperEnvelopeB5 = 34, xlPaperEnvelopeB6 = 35, xlPaperEnvelopeItaly = 36,
        xlPaperEnvelopeMonarch = 37, xlPaperEnvelopePersonal = 38, xlPaperFanfoldUS = 39,
        xlPaperFanfoldStdGerman = 40, xlPaperFanfoldLegalGerman = 41, xlPaperUser = 256,
    }

    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2,
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0,
        xlTypeXPS = 1,
    }

    public class PageSetup
    {
        XlPaperSize paperSize = XlPaperSize.xlPaperLetter;

        /// <summary>
        /// A size with no fixed dimensions (xlPaperUser) is refused, as Excel refuses a size the
        /// printer cannot take.
        /// </summary>
        public XlPaperSize PaperSize
        {
            get { return paperSize; }
            set
            {
                if (Size(value) == null)
                    throw new COMException("Unable to set the PaperSize property of the PageSetup class", unchecked((int)0x800A03EC));
                paperSize = value;
            }
        }

        public XlPageOrientation Orientation { get; set; } = XlPageOrientation.xlPortrait;

        internal FixedPage Lay(string label)
        {
            double[] size = Size(paperSize);
            return Orientation == XlPageOrientation.xlLandscape
                ? new FixedPage(size[1], size[0], label)
                : new FixedPage(size[0], size[1], label);
        }

        static double[] Size(XlPaperSize paper)
        {
            string name = Enum.GetName(typeof(XlPaperSize), paper);
            return name == null ? null : OfficeFixedFormat.PaperSize(name.Substring("xlPaper".Length));
        }
    }

    public class Worksheet
    {
        public Worksheet(string name) { Name = name; }

        public string Name { get; private set; }
        public PageSetup PageSetup { get; } = new PageSetup();
    }

    public class Window { }

    public class Workbook
    {
        readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Workbook(string fullName)
        {
            FullName = fullName;
            List<Dictionary<string, string>> found = OfficeFixedFormat.ReadElements(fullName, "xl/workbook.xml", "sheet")
                ?? OfficeFixedFormat.ReadElements(fullName, "content.xml", "table");
            if (found == null || found.Count == 0)
                sheets.Add(new Worksheet("Sheet1"));
            else
                foreach (Dictionary<string, string> sheet in found)
                    sheets.Add(new Worksheet(sheet.ContainsKey("name") ? sheet["name"] : "Sheet" + (sheets.Count + 1)));
        }

        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }
        public IEnumerable Worksheets { get { return sheets; } }

        public void Activate() { }

        /// <summary>
        /// Quality, IncludeDocProperties, IgnorePrintAreas, From, To and OpenAfterPublish are
        /// ignored, and every worksheet gives exactly one page. Excel exports only the pages from
        /// From to To, and with OpenAfterPublish true it opens the result in a viewer.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            List<FixedPage> pages = new List<FixedPage>();
            foreach (Worksheet sheet in sheets)
                pages.Add(sheet.PageSetup.Lay(Name + " - " + sheet.Name));
            OfficeFixedFormat.Write((string)Filename, Type == XlFixedFormatType.xlTypeXPS, pages, false);
        }

        /// <summary>
        /// SaveChanges, Filename and RouteWorkbook are ignored and nothing is written. Excel saves
        /// the workbook when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            OfficeFixedFormat.CheckFile(Filename);
            return new Workbook(Path.GetFullPath(Filename));
        }
    }

    public interface Application
    {
        string Version { get; }
        int Hwnd { get; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public string Version { get { return "16.0"; } }
        // No window is made here.
        public int Hwnd { get { return 0; } }
        public Workbooks Workbooks { get; } = new Workbooks();
        /// <summary>
        /// Empty, unlike Excel, where Quit closes the application.
        /// </summary>
        public void Quit() { }
    }
}
