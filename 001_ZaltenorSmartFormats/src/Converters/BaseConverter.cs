using System;
using System.Collections.Generic;
using Redemption;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Common part of the converters: the IConverter members and the two Convert forms, of which a
    /// converter overrides one; each form reaches the other.
    /// </summary>
    public abstract class BaseConverter : IConverter
    {
        PropertyStorage _properties = new PropertyStorage();

        public string TempFolder { get; set; }

        public PropertyStorage Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public Microsoft.Office.Interop.Outlook._Application App { get; set; }
        public RDOSession RdoSession { get; set; }
        public ExportToHTMLDelegate ExportToHTML { get; set; }
        public Func<string, RDOMail, List<AttachmentInfo>> SaveAttachments { get; set; }
        public string PdfFileName { get; set; }
        public Func<IConvData, string, List<AttachmentInfo>, RDOMail, IConvData> IncludeAttachments { get; set; }

        /// <summary>
        /// Converts with no time limit. A converter without a Convert of its own converts nothing
        /// and gives null.
        /// </summary>
        public virtual IConvData Convert(IConvData data)
        {
            return Overrides(typeof(IConvData), typeof(DateTime)) ? Convert(data, DateTime.MaxValue) : null;
        }

        /// <summary>
        /// Converts, giving up after maxExportTime where the converter can.
        /// </summary>
        public virtual IConvData Convert(IConvData data, DateTime maxExportTime)
        {
            return Overrides(typeof(IConvData)) ? Convert(data) : null;
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A random file name inside a fresh temporary folder, with the given format as extension.
        /// </summary>
        protected static string GetTmpFileName(string format)
        {
            string path = Zaltenor.Toys.TempFolder.CreateFolder();
            return System.IO.Path.Combine(path, System.IO.Path.GetRandomFileName() + "." + format);
        }

        /// <summary>
        /// The file that holds the data, for programs that open files only. Data held in memory is
        /// saved to a temporary file with the given extension; held then holds that file, so
        /// disposing it when the conversion ends deletes the file.
        /// </summary>
        protected static string SaveToFile(IConvData data, string format, out IConvData held)
        {
            held = null;
            if ((data.Status & ConvDataState.File) != 0)
                return data.FileName;
            string fileName = GetTmpFileName(format);
            data.Save(fileName);
            held = ConvData.HoldFile(fileName);
            return fileName;
        }

        bool Overrides(params Type[] parameters)
        {
            return GetType().GetMethod("Convert", parameters).DeclaringType != typeof(BaseConverter);
        }
    }
}
