/*
 * Contract for a single conversion step. It also carries the Outlook and Redemption session
 * objects and the mail hooks that mail converters need.
 */
using System;
using System.Collections.Generic;
using Zaltenor.Toys;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats
{
    public interface IConverter : IDisposable
    {
        string TempFolder { get; set; }
        PropertyStorage Properties { get; set; }

        IConvData Convert(IConvData data);

        Microsoft.Office.Interop.Outlook._Application App { get; set; }
        Redemption.RDOSession RdoSession { get; set; }

        /// <summary>
        /// Msg2Pdf calls these three hooks in order: export the HTML, save the attachments, then
        /// include the attachments together with PdfFileName.
        /// </summary>
        ExportToHTMLDelegate ExportToHTML { get; set; }
        Func<string, Redemption.RDOMail, List<AttachmentInfo>> SaveAttachments { get; set; }
        string PdfFileName { get; set; }
        Func<IConvData, string, List<AttachmentInfo>, Redemption.RDOMail, IConvData> IncludeAttachments { get; set; }
    }
}
