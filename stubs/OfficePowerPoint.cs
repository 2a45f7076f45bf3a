// Stand-in for Microsoft.Office.Interop.PowerPoint and the MsoTriState of Microsoft.Office.Core
// (PowerPoint is a host program, not to be had here): an installed PowerPoint 16.0 that opens a
// presentation (slide count and size read from a pptx-like or odp package; otherwise one 10 x 7.5 in
// slide) and exports one page per slide showing the file's name (see OfficeFixedFormat.cs). Slides
// are not rendered. Only the parameters the library passes are declared.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;
using Zaltenor.Stubs;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateMixed = -2,
        msoTriStateToggle = -3,
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType
    {
        ppFixedFormatTypeXPS = 1,
        ppFixedFormatTypePDF = 2,
    }

    public class Presentation
    {
        internal Presentation(string fullName) { FullName = fullName; }

        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }

        public void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, bool UseISO19005_1 = false)
        {
            double width = 720, height = 540;
            List<Dictionary<string, string>> size = OfficeFixedFormat.ReadElements(FullName, "ppt/presentation.xml", "sldSz");
            if (size != null && size.Count > 0)
            {
                // English Metric Units, 12700 a point
                width = OfficeFixedFormat.Parse(size[0]["cx"]) / 12700;
                height = OfficeFixedFormat.Parse(size[0]["cy"]) / 12700;
            }
            List<Dictionary<string, string>> slides = OfficeFixedFormat.ReadElements(FullName, "ppt/presentation.xml", "sldId")
                ?? OfficeFixedFormat.ReadElements(FullName, "content.xml", "page");
            int count = slides == null ? 1 : slides.Count;
            List<FixedPage> pages = new List<FixedPage>();
            for (int i = 1; i <= count; i++)
                pages.Add(new FixedPage(width, height, Name + " - " + i));
            OfficeFixedFormat.Write(Path, FixedFormatType == PpFixedFormatType.ppFixedFormatTypeXPS, pages, UseISO19005_1);
        }

        public void Close() { }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
            MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            OfficeFixedFormat.CheckFile(FileName);
            return new Presentation(System.IO.Path.GetFullPath(FileName));
        }
    }

    public interface Application
    {
        string Version { get; }
        Presentations Presentations { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public string Version { get { return "16.0"; } }
        public Presentations Presentations { get; } = new Presentations();
        public void Quit() { }
    }
}
