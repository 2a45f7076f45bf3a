// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program, not to be had here).
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPaperSize
    {
        xlPaperLetter = 1,
        xlPaperA4 = 9,
    }

    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2,
    }

    public class PageSetup
    {
        public XlPaperSize PaperSize { get; set; }
        public XlPageOrientation Orientation { get; set; }
    }

    public class Worksheet
    {
        public PageSetup PageSetup { get { throw new NotImplementedException(); } }
    }

    public class Window { }

    public class Workbook
    {
        public IEnumerable Worksheets { get { throw new NotImplementedException(); } }
        public void Activate() { throw new NotImplementedException(); }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            throw new NotImplementedException();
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
        public string Version { get { throw new NotImplementedException(); } }
        public int Hwnd { get { throw new NotImplementedException(); } }
        public Workbooks Workbooks { get { throw new NotImplementedException(); } }
        public void Quit() { throw new NotImplementedException(); }
    }
}
