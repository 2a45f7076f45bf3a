/*
 * Converts spreadsheets to PDF or XPS through Excel automation. The constructor records the source
 * and target formats. For a PDF target it also adds page size, custom page size and orientation
 * settings. Convert writes the input to a file and starts Excel on first use, then reuses it. It
 * opens the workbook, applies the settings to every worksheet, exports, and closes the workbook
 * without saving. Dispose quits the Excel instance.
 */
using System;
using System.Collections.Generic;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Mergers;
using Zaltenor.Toys;
using Office = Microsoft.Office.Interop.Excel;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    internal class ExcelConverter : BaseConverter
    {
        private string _format_to;
        private string _format_from;
        /// <summary>
        /// Created by the first Convert and kept for later calls until Dispose quits it.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application excel;
        private bool disposed;
        /// <summary>
        /// Set by HandleProperties from the StandardSubset and PDF/A settings.
        /// </summary>
        private bool genPdfA;

        public ExcelConverter(string from, string to)
        {
            _format_from = from;
            _format_to = to;
            Initialize();
        }

        /// <summary>
        /// The finalizer path only marks the object disposed. Excel is quit only through an
        /// explicit Dispose().
        /// </summary>
        ~ExcelConverter()
        {
            Dispose(false);
        }

        #region Initialize code
        void Initialize()
        {
            // Only a PDF target gets these page-setup settings.
            if (_format_to == "pdf")
            {
                // Enum names such as xlPaperA4 lose their prefix and are upper-cased to A4.
                // HandleProperties puts the prefix back and parses case-insensitively, so the
                // stored name maps back to the same enum value.
                Type pageSizeEnum = typeof(Office.XlPaperSize);
                string[] names = Enum.GetNames(pageSizeEnum);
                List<string> pageSizes = new List<string>(names.Length);
                foreach (string name in names)
                {
                    pageSizes.Add(
                        name.Replace("xlPaper","").ToUpper()
                        );
                }

                // The names are upper-cased, so Letter is looked up as "LETTER". If it is not found
                // in the list, the first entry becomes the default.
                int defaultPageSize = pageSizes.IndexOf("LETTER");
                if (defaultPageSize == -1)
                {
                    defaultPageSize = 0;
                }
                Properties.Add(
                    "Pagesize",
                    new Property(
                        defaultPageSize,
                        pageSizes.ToArray(),
                        Localizer.Desc_Pagesize
                    )
                );

                Properties.Add(
                	"Custom pagesize",
                	new Property(
                		"",
                		Localizer.Desc_CustomPagesize
                	)
                );

                // Index 0 makes Portrait the default orientation.
                string[] orientations = { "Portrait", "Landscape" };
                Properties.Add(
                    "Orientation",
                    new Property(
                        0,
                        orientations,
                        Localizer.Desc_Orientation
                    )
                );
            }
        }
        #endregion

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (excel != null)
                    {
                        excel.Quit();
                        excel = null;
                    }
                }
                disposed = true;
            }
        }

        private Microsoft.Office.Interop.Excel.Workbook OpenDocument(string filename)
        {
            object missing = System.Type.Missing;
            object readOnly = false;
            object isVisible = true;
            object password = "tryme";

            // Workbooks.Open takes fifteen positional arguments. The workbook opens writable, with
            // a password, and every other argument is passed as Missing.
            Office.Workbook workBook = this.excel.Workbooks.Open(
                filename, readOnly, isVisible, missing, password, missing,
                missing, missing, missing, missing, missing, missing, missing, missing, missing);
            workBook.Activate();

            return workBook;
            
        }

        /// <summary>
        /// Opens the workbook in this converter's Excel, applies the settings and exports it to a
        /// temporary file that the result holds. A setting HandleProperties refuses gives null. Data
        /// held in memory is first written to a temporary file with the source extension, as Excel
        /// opens files only. Excel's export takes no PDF/A switch, so genPdfA is not passed on.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            IConvData holdedFile;
            // holdedFile is set when the data had to be written to a temporary file, and the
            // finally block disposes it.
            string fileName = SaveToFile(data, _format_from, out holdedFile);

            object missing = System.Type.Missing;
            Office.Workbook workBook = null;
            try
            {
                if (this.excel == null)
                {
                    this.excel = new Office.ApplicationClass();
                }
                workBook = OpenDocument(fileName);
                // Returning null here still runs the finally block, which closes the workbook and
                // releases the temporary file.
                if (!HandleProperties(workBook))
                {
                    return null;
                }

                string outFile = GetTmpFileName(_format_to);
                // Any target other than "xps" exports as PDF.
                Office.XlFixedFormatType type = (_format_to == "xps") ?
                    Office.XlFixedFormatType.xlTypeXPS : Office.XlFixedFormatType.xlTypePDF;
                // The arguments are, in order: format, file name, default quality, include
                // document properties, honour print areas, all pages, and do not open after
                // publishing.
                workBook.ExportAsFixedFormat(
                    type, outFile, missing, true, false, missing, missing, false, missing);
                return ConvData.HoldFile(outFile);
            }
            finally
            {
                if (workBook != null)
                {
                    // Closing with false discards the page-setup changes, so the opened file is
                    // left as it was.
                    workBook.Close(false, missing, missing);
                }
                if (holdedFile != null)
                {
                    holdedFile.Dispose();
                }
            }
        }

        public void CloseDocument(Microsoft.Office.Interop.Excel.Workbook workBook)
        {
        }

        public void AppEvents_WorkbookOpenEventHandler( Microsoft.Office.Interop.Excel.Workbook Wb )
        {        
        }

        public void AppEvents_WindowActivateEventHandler( 
            Microsoft.Office.Interop.Excel.Workbook Wb,
            Microsoft.Office.Interop.Excel.Window Wn )
        {
        }

        /// <summary>
        /// Applies the settings in order, and a later setting overrides an earlier one. A non-empty
        /// "ISO 19005-1 (PDF/A)" value therefore decides genPdfA over StandardSubset, and only
        /// "true" sets it. A Pagesize such as "a4" is parsed as xlPaperA4. A name outside the enum,
        /// or a sheet that rejects the size, returns false. Orientation is landscape only for
        /// "landscape"; an empty or other value gives portrait. If any sheet refuses it, the method
        /// returns false.
        /// </summary>
        private bool HandleProperties( Microsoft.Office.Interop.Excel.Workbook workBook )
        {
            string value = Properties["StandardSubset"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                if (value.ToLower() == "pdf/a")
                {
                    genPdfA = true;
                }
                else
                {
                    genPdfA = false;
                }
            }

            value = Properties["ISO 19005-1 (PDF/A)"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                if (value.ToLower() == "true")
                {
                    genPdfA = true;
                }
                else
                {
                    genPdfA = false;
                }
            }

            value = Properties["Pagesize"].Value;
            if (!string.IsNullOrEmpty(value)) 
            {
                Type paperSizeEnum = typeof(Microsoft.Office.Interop.Excel.XlPaperSize);
                try {
                    Microsoft.Office.Interop.Excel.XlPaperSize paperSize = 
                        (Microsoft.Office.Interop.Excel.XlPaperSize) Enum.Parse(
                            paperSizeEnum, "xlPaper" + value, true);

                    foreach (Microsoft.Office.Interop.Excel.Worksheet wsh in workBook.Worksheets)
                    {                       
                        wsh.PageSetup.PaperSize = paperSize;
                    }
                } catch {
                    return false;       
                }
            }

            Microsoft.Office.Interop.Excel.XlPageOrientation orientation = 
                Microsoft.Office.Interop.Excel.XlPageOrientation.xlPortrait;

            value = Properties["Orientation"].Value;
            if (!string.IsNullOrEmpty(value))
            {
                if (value.ToLower() == "landscape")
                {
                    orientation = Microsoft.Office.Interop.Excel.XlPageOrientation.xlLandscape;
                }
            }

            try
            {
                foreach (Microsoft.Office.Interop.Excel.Worksheet wsh in workBook.Worksheets)
                {
                    wsh.PageSetup.Orientation = orientation;
                }
            }
            catch
            {
                return false;
            }

            return true;         
        }
    }
}
