// Stand-in for BComLib (a COM HTML-to-EMF renderer that is not to be had).
// ConvertToEMF reads the page at the address (an MHT's HTML part through MsgReader), takes its
// text through HtmlAgilityPack and writes a valid EMF of the requested size in pixels at 96 dpi:
// header, the text (UTF-8) in one comment record, end record. It draws nothing and makes no GDI
// handle, so hMetaFile is 0; the EMF is in the file.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace BComLib
{
    public class HTMLConverterClass
    {
        const int Dpi = 96;

        public void ConvertToEMF(string address, string fileName, out long hMetaFile, int sizeX, int sizeY, out int resX, out int resY)
        {
            byte[] text = Encoding.UTF8.GetBytes(PageText(address));
            int pad = (4 - text.Length % 4) % 4;
            using (BinaryWriter w = new BinaryWriter(File.Create(fileName)))
            {
                // EMR_HEADER (108 bytes, no description). Bounds in pixels, Frame in 0.01 mm,
                // both inclusive. The reference device, 1920x1440 pixels on 508x381 mm, is 96 dpi.
                w.Write(1); w.Write(108);
                w.Write(0); w.Write(0); w.Write(sizeX - 1); w.Write(sizeY - 1);
                w.Write(0); w.Write(0); w.Write((sizeX - 1) * 2540 / Dpi); w.Write((sizeY - 1) * 2540 / Dpi);
                w.Write(0x464D4520); w.Write(0x10000);
                w.Write(108 + 12 + text.Length + pad + 20); w.Write(3);
                w.Write((short)1); w.Write((short)0);
                w.Write(0); w.Write(0); w.Write(0);
                w.Write(1920); w.Write(1440); w.Write(508); w.Write(381);
                w.Write(0); w.Write(0); w.Write(0); w.Write(508000); w.Write(381000);
                // EMR_COMMENT with the page's text
                w.Write(70); w.Write(12 + text.Length + pad); w.Write(text.Length);
                w.Write(text); w.Write(new byte[pad]);
                // EMR_EOF
                w.Write(14); w.Write(20); w.Write(0); w.Write(16); w.Write(20);
            }
            hMetaFile = 0;
            resX = resY = Dpi;
        }

        static string PageText(string address)
        {
            Uri uri;
            string path = Uri.TryCreate(address, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : address;
            byte[] raw = File.ReadAllBytes(path);
            MsgReader.Mime.MessagePart part = new MsgReader.Mime.Message(raw).HtmlBody;
            HtmlDocument doc = new HtmlDocument();
            if (part != null)
                doc.LoadHtml(part.GetBodyAsText());
            else
                doc.Load(new MemoryStream(raw), Encoding.UTF8);
            HtmlNodeCollection unseen = doc.DocumentNode.SelectNodes("//script|//style|//title");
            if (unseen != null)
                foreach (HtmlNode n in unseen)
                    n.Remove();
            string text = HtmlEntity.DeEntitize(doc.DocumentNode.InnerText);
            return Regex.Replace(text, @"\s+", " ").Trim();
        }
    }
}
