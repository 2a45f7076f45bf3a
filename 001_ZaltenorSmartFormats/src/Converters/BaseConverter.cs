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

        bool Overrides(params Type[] parameters)
        {
            return GetType().GetMethod("Convert", parameters).DeclaringType != typeof(BaseConverter);
        }
    }
}
