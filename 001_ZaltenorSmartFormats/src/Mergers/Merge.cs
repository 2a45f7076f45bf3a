/*
 * Holds a shared stop flag for merges and a helper that gives a parsed HTML document a head
 * element, holding a style rule, when it has none.
 */
using System.Windows.Forms;
using HtmlAgilityPack;
using System.Security.Cryptography.X509Certificates;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Support;
using Itenso.Rtf.Converter.Html;

namespace Zaltenor.SmartFormats.Mergers
{
    public static class MergeStatus
    {
        public static bool stopped { get; set; }

    }

    public class HTMLHelper
    {
        public static void FixMissingHead(HtmlAgilityPack.HtmlDocument doc)
        {
            // Only acts when no head element exists anywhere, so repeated calls add at most one.
            if (doc.DocumentNode.SelectSingleNode("//head") == null)
            {
                var htmlNode = doc.DocumentNode.SelectSingleNode("//html");
                //The body element has to be the last element in the html node, so grab it first.
                var bodyNode = htmlNode.SelectSingleNode("//body");
                var headNode = HtmlNode.CreateNode("<head><style type=\"text/css\">*{white-space: normal;}</style></head>\r\n");
                // Placing the head before the body keeps the body last inside the html node.
                htmlNode.InsertBefore(headNode, bodyNode);
            }
        }
    }
}
