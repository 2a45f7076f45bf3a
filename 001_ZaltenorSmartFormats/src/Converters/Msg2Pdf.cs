/*
 * Converts a mail file to PDF. It opens the message through RdoSession and exports it to an HTML
 * file in a new temporary folder. The base Html2Pdf conversion then turns that HTML into PDF.
 * Finally the attachments are saved to a second temporary folder, the mail attachments are moved
 * to the end, and the list is passed with the PDF result to IncludeAttachments. RdoSession,
 * ExportToHTML, SaveAttachments, IncludeAttachments and PdfFileName must all be set on the
 * converter before Convert runs.
 */
using System;
using System.IO;
using Zaltenor.Toys;
using System.Runtime.InteropServices;
using Redemption;
using System.Security;
using System.Collections.Generic;
using System.Linq;

namespace Zaltenor.SmartFormats.Converters
{
    internal class Msg2Pdf : Html2Pdf
    {
        public override IConvData Convert(IConvData data)
        {
            Redemption.RDOMail mail = null;

            try
            {
                // The test is case-insensitive and checks only the trailing letters "eml", without
                // the dot.
                if (data.FileName.ToLower().EndsWith("eml"))
                {
                    // A new message is created at the lowercased path with every ".eml" replaced
                    // by ".msg", and the content is then imported from the original file. For
                    // example, "C:\In\Note.EML" creates "c:\in\note.msg".
                    mail = RdoSession.CreateMessageFromMsgFile(data.FileName.ToLower().Replace(".eml",".msg"),
                                                               System.Reflection.Missing.Value,                        
                                                               System.Reflection.Missing.Value);

                    mail.Import(data.FileName, 1030);
                }
                else 
                {
                    mail = RdoSession.GetMessageFromMsgFile(data.FileName, false);
                }

                string tempFolder = Zaltenor.Toys.TempFolder.CreateFolder();

                // The HTML file takes the input's name without its extension. For example,
                // "report.msg" becomes "report.html" in the new temporary folder.
                string htmlFilename = Path.Combine(tempFolder,
                                                   Path.GetFileNameWithoutExtension(data.FileName) +
                                                   ".html");

                // The character substitution applies to the whole path, folder included, so the
                // folder is created again under its possibly changed name.
                htmlFilename = ModifyHTMLPath(htmlFilename);
                string htmlPath = Path.GetDirectoryName(htmlFilename);
                Directory.CreateDirectory(htmlPath);
                
                List<string> mailBody = new List<string>();
                
                ExportToHTML.Invoke(htmlFilename, mail, mailBody);

                IConvData htmlData = ConvData.CreateFromFile(htmlFilename);
                
                // Copying the breadcrumb lets the base conversion report the same position as the
                // mail it came from.
                htmlData.BrCumbElem = data.BrCumbElem;

                IConvData mailData = base.Convert(htmlData);
                // The result is traced back to the original mail file, not to the intermediate
                // HTML file.
                mailData.Source = data.FileName;

                string attachmentFolder = Zaltenor.Toys.TempFolder.CreateFolder();

                List<AttachmentInfo> atts = SaveAttachments.Invoke(attachmentFolder, mail);
                // Mail attachments go last, while the other attachments keep their relative order.
                atts = AttachmentInfo.MoveMsgAttachmentsToEnd(atts);

                // The value IncludeAttachments returns is the final result of the conversion.
                mailData = IncludeAttachments.Invoke(mailData, PdfFileName, atts, mail);

                return mailData;
            }
            finally
            {
                // Released even when conversion throws, so the COM object is not left held by the
                // runtime. A mail that is not a COM object (the stand-in) has nothing to release.
                if (mail != null && Marshal.IsComObject(mail))
                {
                    Marshal.ReleaseComObject(mail);
                    mail = null;
                }
            }
        }

        /// <summary>
        /// Replaces three specific non-ASCII characters and '%' anywhere in the path. For example,
        /// "café%1.html" becomes "cafe_1.html".
        /// </summary>
        private string ModifyHTMLPath(string htmlfilename)
        {
            htmlfilename = htmlfilename.Replace('ґ', '_');
            htmlfilename = htmlfilename.Replace('і', '_');
            htmlfilename = htmlfilename.Replace('é', 'e');
            htmlfilename = htmlfilename.Replace('%', '_');

            return htmlfilename;
        }
    }

    public class AttachmentInfo
    {
        public string Path { get; set; }
        public string RelativePath { get; set; }
        public bool IsFromArchive { get; set; }

        public AttachmentInfo(string path, string relativePath, bool isFromArchive)
        {
            Path = path;
            RelativePath = relativePath;
            IsFromArchive = isFromArchive;
        }

        /// <summary>
        /// Performs a stable partition into a new list. Attachments whose extension is not .msg or
        /// .eml, compared case-insensitively, come first, followed by the mail attachments, and
        /// each group keeps its original order. For example, [a.msg, b.pdf, c.EML, d.txt] gives
        /// [b.pdf, d.txt, a.msg, c.EML].
        /// </summary>
        public static List<AttachmentInfo> MoveMsgAttachmentsToEnd(List<AttachmentInfo> atts)
        {
            List<AttachmentInfo> msgs = atts.Where(x => System.IO.Path.GetExtension(x.Path).ToLower() == ".msg" || System.IO.Path.GetExtension(x.Path).ToLower() == ".eml").ToList();
            List<AttachmentInfo> others = atts.Where(x => System.IO.Path.GetExtension(x.Path).ToLower() != ".msg" && System.IO.Path.GetExtension(x.Path).ToLower() != ".eml").ToList();

            others.AddRange(msgs);

            return others;
        }
    }
}
