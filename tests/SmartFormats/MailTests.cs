/*
 * Converts EML and MSG mail to PDF through a Factory's agents. Caller delegates render a minimal
 * HTML page, save the attachments and record which attachments reach the embedding step and in
 * what order. The PDF is then read back as text through the pdf-to-txt agent. The last two tests
 * call PdfHelper.IncludeAttachment directly, on a new default PDF.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Redemption;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Converters;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    /// <summary>
    /// Mail to PDF through the agents a Factory registers, with the delegates a library caller hands
    /// in: a short HTML rendering of the mail, attachments saved as they are, and the library's
    /// EmbedAttachmentList to add them.
    /// </summary>
    public class MailTests
    {
        /// <summary>
        /// Set by the IncludeAttachments delegate during Convert to each attachment's RelativePath,
        /// in the order the converter hands them over.
        /// </summary>
        List<string> included;

        IConvData ToPdf(string file, string from)
        {
            IConverter conv = Agents.Create(new Factory(), from, "pdf");
            // The converter gets its own RDOSession, and the delegates receive the mail as RDO
            // objects.
            conv.RdoSession = new RDOSession();
            // Only subject, sender, recipients and plain body are rendered; the text checks look
            // for nothing else.
            conv.ExportToHTML = (html, mail, body) => File.WriteAllText(html, "<html><body><h1>" + mail.Subject +
                "</h1><p>From " + mail.SenderName + " to " + mail.To + "</p><pre>" + mail.Body + "</pre></body></html>");
            conv.SaveAttachments = (folder, mail) =>
            {
                var atts = new List<AttachmentInfo>();
                foreach (RDOAttachment a in mail.Attachments)
                {
                    a.SaveAsFile(Path.Combine(folder, a.FileName));
                    // The file name goes in as the second argument, which RelativePath reports
                    // later.
                    atts.Add(new AttachmentInfo(Path.Combine(folder, a.FileName), a.FileName, false));
                }
                return atts;
            };
            conv.IncludeAttachments = (pdf, name, atts, mail) =>
            {
                included = atts.Select(a => a.RelativePath).ToList();
                // The list is recorded before embedding, so included is set even if
                // EmbedAttachmentList throws.
                return new PdfHelper(Agents.TempDir()).EmbedAttachmentList(pdf, atts);
            };
            return conv.Convert(ConvData.CreateFromFile(file));
        }

        static string Text(IConvData pdf)
        {
            using (IConvData txt = Agents.Create(new Factory(), "pdf", "txt").Convert(pdf))
                return new StreamReader(txt.Stream).ReadToEnd();
        }

        [Fact]
        public void EmlToPdf()
        {
            string eml = Path.Combine(Agents.TempDir(), "mail.eml");
            File.WriteAllText(eml, "From: Ann <ann@example.org>\r\nTo: Bob <bob@example.org>\r\n" +
                "Subject: Quarterly figures\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"B\"\r\n\r\n" +
                "--B\r\nContent-Type: text/plain\r\n\r\nSee the attached notes.\r\n" +
                "--B\r\nContent-Type: text/plain\r\nContent-Disposition: attachment; filename=\"notes.txt\"\r\n\r\nnotes\r\n--B--\r\n");

            using (IConvData pdf = ToPdf(eml, "eml"))
            {
                string text = Text(pdf);
                Assert.Contains("Quarterly figures", text);
                Assert.Contains("See the attached notes.", text);
            }
            // Only notes.txt reaches the delegate; the text/plain body part is not passed on as an
            // attachment.
            Assert.Equal(new[] { "notes.txt" }, included);
        }

        /// <summary>
        /// The attached mails (.MSG in capitals, .eml) go after the other attachments, which keep
        /// their order.
        /// </summary>
        [Fact]
        public void MsgToPdf_MailAttachmentsLast()
        {
            string dir = Agents.TempDir();
            string[] files = { "Old.MSG", "plan.txt", "fwd.eml", "costs.csv" };
            foreach (string f in files)
                File.WriteAllText(Path.Combine(dir, f), f);
            string msg = Path.Combine(dir, "mail.msg");
            using (var email = new MsgKit.Email(new MsgKit.Sender("ann@example.org", "Ann"), "Budget review"))
            {
                email.Recipients.AddTo("bob@example.org", "Bob");
                email.BodyText = "Figures for March are in.";
                foreach (string f in files)
                    email.Attachments.Add(Path.Combine(dir, f));
                email.Save(msg);
            }

            using (IConvData pdf = ToPdf(msg, "msg"))
            {
                string text = Text(pdf);
                Assert.Contains("Budget review", text);
                Assert.Contains("Figures for March are in.", text);
            }
            Assert.Equal(new[] { "plan.txt", "costs.csv", "Old.MSG", "fwd.eml" }, included);
        }

        static IConvData Include(string attachment)
        {
            // The mail PDF is a new default PDF made from empty properties, and every argument
            // after the properties is null.
            IConvData mailPdf = Factory.CreateNewPDFData(new PropertyStorage());
            return new PdfHelper(Agents.TempDir()).IncludeAttachment("mail.pdf", mailPdf, ConvData.CreateFromFile(attachment),
                new PropertyStorage(), null, null, null, null, null, null);
        }

        [Fact]
        public void IncludeAttachment_PdfOntoDefaultPdf_GivesTheAttachment()
        {
            string file = Path.Combine(Agents.TempDir(), "report.pdf");
            File.WriteAllText(file, "%PDF-1.4\n%%EOF\n");
            IConvData res = Include(file);
            // A PDF attachment on a default mail PDF comes back as the attachment itself: both
            // FileName and Source are its path.
            Assert.Equal(file, res.FileName);
            Assert.Equal(file, res.Source);
        }

        [Fact]
        public void IncludeAttachment_WithoutExtension_GivesNull()
        {
            string file = Path.Combine(Agents.TempDir(), "README");
            File.WriteAllText(file, "text");
            // A file named without an extension gives null instead of a PDF.
            Assert.Null(Include(file));
        }
    }
}
