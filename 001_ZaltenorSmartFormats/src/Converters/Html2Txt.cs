using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Extracts the readable text of an HTML page: entities decoded, one line per block element,
    /// table cells separated by tabs. The head, scripts and styles are dropped. The result is UTF-8.
    /// </summary>
    internal class Html2Txt : BaseConverter
    {
        static readonly HashSet<string> blockTags = new HashSet<string>(("p div h1 h2 h3 h4 h5 h6 li tr table ul ol dl dt dd pre blockquote " +
            "section article header footer nav aside main form fieldset address figure figcaption hr center caption").Split(' '));
        static readonly HashSet<string> skippedTags = new HashSet<string>("head title script style noscript template".Split(' '));

        public override IConvData Convert(IConvData data)
        {
            HtmlDocument doc = new HtmlDocument();
            // A byte order mark decides the encoding when there is one.
            if ((data.Status & ConvDataState.Stream) != 0)
            {
                data.Stream.Position = 0;
                doc.Load(data.Stream, true);
            }
            else
            {
                doc.Load(data.FileName, true);
            }

            StringBuilder sb = new StringBuilder();
            AppendText(doc.DocumentNode, sb, false);

            // Blank lines left between blocks are dropped, and lines are trimmed.
            List<string> lines = new List<string>();
            foreach (string line in sb.ToString().Split('\n'))
            {
                string trimmed = line.Trim(' ', '\t');
                if (trimmed.Length > 0)
                    lines.Add(trimmed);
            }
            return ConvData.CreateFromString(string.Join("\r\n", lines.ToArray()));
        }

        static void AppendText(HtmlNode node, StringBuilder sb, bool pre)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                string name = child.Name.ToLower();
                if (child.NodeType == HtmlNodeType.Text)
                {
                    string text = ((HtmlTextNode)child).Text;
                    // Outside <pre> runs of white space count as one space, as a browser shows them.
                    if (!pre)
                        text = Regex.Replace(text, @"\s+", " ");
                    sb.Append(HtmlEntity.DeEntitize(text).Replace('\u00A0', ' '));
                }
                else if (child.NodeType != HtmlNodeType.Element || skippedTags.Contains(name))
                {
                    continue;
                }
                else if (name == "br")
                {
                    sb.Append('\n');
                }
                else if (blockTags.Contains(name))
                {
                    sb.Append('\n');
                    AppendText(child, sb, pre || name == "pre");
                    sb.Append('\n');
                }
                else
                {
                    AppendText(child, sb, pre);
                    if (name == "td" || name == "th")
                        sb.Append('\t');
                }
            }
        }
    }
}
