// Stand-in for Redemption (a paid COM library for Outlook messages): RDOSession opens .msg files and
// makes new messages that Import fills from .eml files; RDOMail holds what a caller reads of a mail.
// Reading .msg and .eml is done by MsgReader. Only RFC 822 import (type 1030) is supported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MsgReader.Mime.Header;
using MsgReader.Outlook;

namespace Redemption
{
    public class RDOMail
    {
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        /// <summary>Display names of the To and Cc recipients, joined by "; " as Outlook shows them.</summary>
        public string To { get; set; }
        public string CC { get; set; }
        public DateTime SentOn { get; set; }
        public string HTMLBody { get; set; }
        public string Body { get; set; }
        public RDOAttachments Attachments { get; } = new RDOAttachments();

        /// <summary>Fills this mail from the file; 1030 (olRFC822) reads an .eml file.</summary>
        public void Import(string path, int type)
        {
            if (type != 1030)
                throw new NotSupportedException("Import supports only RFC 822 files (type 1030)");

            var eml = MsgReader.Mime.Message.Load(new FileInfo(path));
            MessageHeader h = eml.Headers;
            Subject = h.Subject;
            SenderName = h.From?.DisplayName;
            SenderEmailAddress = h.From?.Address;
            To = Names(h.To.Select(a => Name(a.DisplayName, a.Address)));
            CC = Names(h.Cc.Select(a => Name(a.DisplayName, a.Address)));
            SentOn = h.DateSent.LocalDateTime;
            HTMLBody = eml.HtmlBody?.GetBodyAsText();
            Body = eml.TextBody?.GetBodyAsText();
            foreach (var part in eml.Attachments)
            {
                byte[] data = part.Body;
                Attachments.Add(new RDOAttachment(part.FileName, p => File.WriteAllBytes(p, data)));
            }
        }

        internal static RDOMail FromMsg(string fileName)
        {
            var mail = new RDOMail();
            using (var msg = new Storage.Message(fileName))
            {
                mail.Subject = msg.Subject;
                mail.SenderName = msg.Sender?.DisplayName;
                mail.SenderEmailAddress = msg.Sender?.Email;
                mail.To = Names(msg.Recipients.Where(r => r.Type == RecipientType.To).Select(r => Name(r.DisplayName, r.Email)));
                mail.CC = Names(msg.Recipients.Where(r => r.Type == RecipientType.Cc).Select(r => Name(r.DisplayName, r.Email)));
                mail.SentOn = msg.SentOn?.LocalDateTime ?? DateTime.MinValue;
                mail.HTMLBody = msg.BodyHtml;
                mail.Body = msg.BodyText;
                foreach (object item in msg.Attachments)
                {
                    if (item is Storage.Attachment att)
                    {
                        byte[] data = att.Data;
                        mail.Attachments.Add(new RDOAttachment(att.FileName, p => File.WriteAllBytes(p, data)));
                    }
                    else if (item is Storage.Message inner)
                    {
                        // An embedded mail is kept as a .msg file of its own.
                        var ms = new MemoryStream();
                        inner.Save(ms);
                        mail.Attachments.Add(new RDOAttachment(inner.FileName, p => File.WriteAllBytes(p, ms.ToArray())));
                    }
                }
            }
            return mail;
        }

        static string Name(string displayName, string email)
        {
            return string.IsNullOrEmpty(displayName) ? email : displayName;
        }

        static string Names(IEnumerable<string> names)
        {
            return string.Join("; ", names);
        }
    }

    public class RDOAttachment
    {
        readonly Action<string> save;

        public string FileName { get; private set; }

        internal RDOAttachment(string fileName, Action<string> save)
        {
            FileName = fileName;
            this.save = save;
        }

        public void SaveAsFile(string path)
        {
            save(path);
        }
    }

    /// <summary>The mail's attachments; as in the COM library, the index starts at 1.</summary>
    public class RDOAttachments : IEnumerable
    {
        readonly List<RDOAttachment> items = new List<RDOAttachment>();

        public int Count { get { return items.Count; } }

        public RDOAttachment this[int index] { get { return items[index - 1]; } }

        internal void Add(RDOAttachment item) { items.Add(item); }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class RDOSession
    {
        /// <summary>Opens a .msg file; create (making a missing file) is not used here.</summary>
        public RDOMail GetMessageFromMsgFile(string fileName, object create)
        {
            return RDOMail.FromMsg(fileName);
        }

        /// <summary>
        /// Gives a new, empty message for fileName, to be filled by Import. The stand-in keeps it in
        /// memory and writes no file.
        /// </summary>
        public RDOMail CreateMessageFromMsgFile(string fileName, object messageClass, object format)
        {
            return new RDOMail();
        }
    }
}
