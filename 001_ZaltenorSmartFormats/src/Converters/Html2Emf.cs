using System;
using System.IO;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Renders an HTML or MHT page to an EMF through BComLib, on a page 800 pixels wide and as
    /// tall as an A4 sheet of that width. Memory-held input is written to a temporary HTML file
    /// first. The result is the EMF file, held so that disposing the data deletes it.
    /// </summary>
    internal class Html2Emf : BaseConverter
    {
        const int PageWidth = 800;
        const int PageHeight = PageWidth * 297 / 210;

        public override IConvData Convert(IConvData data)
        {
            IConvData holdedFile;
            string fileName = SaveToFile(data, "html", out holdedFile);

            try
            {
                string outFile = GetTmpFileName("emf");
                long hMetaFile;
                int resX, resY;
                MetafileHelper.ConvertToEMF(fileName, outFile, out hMetaFile, PageWidth, PageHeight, out resX, out resY);
                // The EMF is in outFile; a metafile handle given back as well is not needed.
                if (hMetaFile != 0)
                    Win32NativeMethods.DeleteEnhMetaFile(new IntPtr(hMetaFile));
                return ConvData.HoldFile(outFile);
            }
            finally
            {
                if (holdedFile != null)
                    holdedFile.Dispose();
            }
        }
    }
}
