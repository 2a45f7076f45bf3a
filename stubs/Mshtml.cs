// Stand-in for mshtml (the browser's HTML document engine, Windows only), over HtmlAgilityPack.
// Only the interfaces and members that MergerHtml calls. A plain stand-in: it parses and edits the
// markup; style rules come from the page's <style> blocks, linked sheets keep only their href.
// No layout, no scripts, nothing is loaded from anywhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode firstChild { get; }
        IHTMLDOMNode nextSibling { get; }
    }

    public interface IHTMLStyle
    {
        string cssText { get; set; }
        object backgroundColor { set; }
    }

    public interface IHTMLRuleStyle
    {
        string cssText { get; }
    }

    public interface IHTMLElement
    {
        string id { get; set; }
        string className { get; set; }
        string tagName { get; }
        string innerHTML { get; set; }
        string outerHTML { get; }
        IHTMLStyle style { get; }
        object getAttribute(string strAttributeName, int lFlags);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
    }

    public interface IHTMLElementCollection
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface HTMLStyleSheetRule
    {
        string selectorText { get; }
        IHTMLRuleStyle style { get; }
    }

    public interface IHTMLStyleSheetRulesCollection
    {
        int length { get; }
        HTMLStyleSheetRule item(int index);
    }

    public interface IHTMLStyleSheetsCollection : IEnumerable
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface IHTMLStyleSheet
    {
        string href { get; }
        IHTMLStyleSheetRulesCollection rules { get; }
        IHTMLStyleSheetsCollection imports { get; }
        int addRule(string bstrSelector, string bstrStyle, int lIndex);
        int addImport(string bstrURL, int lIndex);
    }

    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
        void close();
        IHTMLElement body { get; }
        IHTMLElementCollection all { get; }
        IHTMLStyleSheetsCollection styleSheets { get; }
        string charset { get; }
        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
        IHTMLElement createElement(string eTag);
    }

    public class HTMLDocumentClass : IHTMLDocument2
    {
        static readonly string[] HeadTags = { "title", "meta", "link", "style", "base" };
        HtmlDocument doc;
        StringBuilder markup = new StringBuilder();
        bool closed;

        public HTMLDocumentClass() { Parse(); }

        HtmlNode Html { get { return doc.DocumentNode.Element("html"); } }

        /// <summary>Adds to the page's markup and parses it again; after close a write starts a new page.</summary>
        public void write(params object[] psarray)
        {
            if (closed)
                markup.Clear();
            closed = false;
            foreach (object o in psarray)
                markup.Append(o);
            Parse();
        }

        public void close() { closed = true; }

        // As a browser does, every page gets an html element with a head and a body.
        void Parse()
        {
            doc = new HtmlDocument();
            doc.LoadHtml(markup.ToString());
            HtmlNode root = doc.DocumentNode, html = Html;
            if (html == null)
            {
                html = doc.CreateElement("html");
                foreach (HtmlNode n in root.ChildNodes.Where(c => c.NodeType != HtmlNodeType.Comment).ToList())
                    html.AppendChild(Node.Detach(n));
                root.AppendChild(html);
            }
            HtmlNode head = html.Element("head") ?? html.PrependChild(doc.CreateElement("head"));
            if (html.Element("body") == null)
            {
                HtmlNode body = doc.CreateElement("body");
                foreach (HtmlNode n in html.ChildNodes.Where(c => c != head).ToList())
                    (HeadTags.Contains(n.Name) ? head : body).AppendChild(Node.Detach(n));
                html.AppendChild(body);
            }
        }

        public IHTMLElement documentElement { get { return new Element(Html); } }
        public IHTMLElement body { get { return new Element(Html.Element("body")); } }

        public IHTMLElementCollection all
        {
            get { return new Elements(doc.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element).ToList()); }
        }

        public IHTMLStyleSheetsCollection styleSheets
        {
            get
            {
                return new Sheets(doc.DocumentNode.Descendants()
                    .Where(n => n.Name == "style" || n.Name == "link" && n.GetAttributeValue("rel", "").ToLowerInvariant().Contains("stylesheet"))
                    .Select(n => (IHTMLStyleSheet)new StyleSheet(n, n.Name == "link" ? n.GetAttributeValue("href", "") : null)));
            }
        }

        /// <summary>The charset named by the page's meta, else the system's default, as a browser takes it.</summary>
        public string charset
        {
            get
            {
                foreach (HtmlNode meta in doc.DocumentNode.Descendants("meta"))
                {
                    string cs = meta.GetAttributeValue("charset", null);
                    if (cs == null && meta.GetAttributeValue("http-equiv", "").Equals("content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        Match m = Regex.Match(meta.GetAttributeValue("content", ""), @"charset\s*=\s*([^\s;""']+)", RegexOptions.IgnoreCase);
                        cs = m.Success ? m.Groups[1].Value : null;
                    }
                    if (!string.IsNullOrWhiteSpace(cs))
                        return cs.Trim();
                }
                return Encoding.Default.WebName;
            }
        }

        /// <summary>An empty href makes a style block, another a link; either goes at the end of the head.</summary>
        public IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex)
        {
            bool linked = !string.IsNullOrEmpty(bstrHref);
            HtmlNode node = doc.CreateElement(linked ? "link" : "style");
            if (linked)
            {
                node.SetAttributeValue("rel", "stylesheet");
                node.SetAttributeValue("href", bstrHref);
            }
            else
                node.SetAttributeValue("type", "text/css");
            Html.Element("head").AppendChild(node);
            return new StyleSheet(node, linked ? bstrHref : null);
        }

        public IHTMLElement createElement(string eTag)
        {
            return new Element(doc.CreateElement(eTag.ToLowerInvariant()));
        }
    }

    class Node : IHTMLDOMNode
    {
        internal readonly HtmlNode HtmlNode;

        internal Node(HtmlNode n) { HtmlNode = n; }

        // Elements answer IHTMLElement too; text and comments are plain nodes.
        internal static Node Wrap(HtmlNode n)
        {
            if (n == null)
                return null;
            return n.NodeType == HtmlNodeType.Element ? new Element(n) : new Node(n);
        }

        internal static HtmlNode Detach(HtmlNode n)
        {
            n.Remove();
            return n;
        }

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            HtmlNode.AppendChild(Detach(((Node)newChild).HtmlNode));
            return newChild;
        }

        public IHTMLDOMNode firstChild { get { return Wrap(HtmlNode.FirstChild); } }
        public IHTMLDOMNode nextSibling { get { return Wrap(HtmlNode.NextSibling); } }
    }

    class Element : Node, IHTMLElement, IHTMLStyle
    {
        internal Element(HtmlNode n) : base(n) { }

        // With lFlags 0 the browser reads the property of that name: className is the class attribute.
        static string Attr(string name)
        {
            return name == "className" ? "class" : name.ToLowerInvariant();
        }

        public string id { get { return HtmlNode.GetAttributeValue("id", null); } set { HtmlNode.SetAttributeValue("id", value); } }
        public string className { get { return HtmlNode.GetAttributeValue("class", null); } set { HtmlNode.SetAttributeValue("class", value); } }
        public string tagName { get { return HtmlNode.Name.ToUpperInvariant(); } }
        public string innerHTML { get { return HtmlNode.InnerHtml; } set { HtmlNode.InnerHtml = value; } }
        public string outerHTML { get { return HtmlNode.OuterHtml; } }
        public IHTMLStyle style { get { return this; } }

        /// <summary>
        /// lFlags is ignored, and the value is always a string or null. mshtml with lFlags 0 can
        /// return the property's typed value instead.
        /// </summary>
        public object getAttribute(string strAttributeName, int lFlags)
        {
            return HtmlNode.GetAttributeValue(Attr(strAttributeName), null);
        }

        /// <summary>
        /// lFlags is ignored, and the name is always lowercased before it is written. mshtml with
        /// lFlags 1 matches the name case-sensitively.
        /// </summary>
        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags)
        {
            HtmlNode.SetAttributeValue(Attr(strAttributeName), Convert.ToString(AttributeValue));
        }

        // IHTMLStyle: the element's style attribute
        public string cssText { get { return HtmlNode.GetAttributeValue("style", null); } set { HtmlNode.SetAttributeValue("style", value); } }

        public object backgroundColor
        {
            set
            {
                string rest = Regex.Replace(cssText ?? "", @"(^|;)\s*background-color\s*:[^;]*", "", RegexOptions.IgnoreCase).Trim().Trim(';');
                cssText = (rest.Length > 0 ? rest + "; " : "") + "background-color: " + value;
            }
        }
    }

    /// <summary>
    /// item reads its name argument as a position and ignores index. A name that is not a number,
    /// such as an element id, throws in Convert.ToInt32 here, whereas mshtml looks the element up
    /// by id or name.
    /// </summary>
    class Elements : IHTMLElementCollection
    {
        readonly List<HtmlNode> list;

        internal Elements(List<HtmlNode> list) { this.list = list; }

        public int length { get { return list.Count; } }

        /// <summary>By position, as MergerHtml asks.</summary>
        public object item(object name, object index) { return Node.Wrap(list[Convert.ToInt32(name)]); }
    }

    class Sheets : IHTMLStyleSheetsCollection
    {
        readonly List<IHTMLStyleSheet> list;

        internal Sheets(IEnumerable<IHTMLStyleSheet> sheets) { list = sheets.ToList(); }

        public int length { get { return list.Count; } }
        public object item(ref object pvarIndex) { return list[Convert.ToInt32(pvarIndex)]; }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    class Rule : HTMLStyleSheetRule, IHTMLRuleStyle
    {
        public string selectorText { get; internal set; }
        public string cssText { get; internal set; }
        public IHTMLRuleStyle style { get { return this; } }
    }

    class Rules : IHTMLStyleSheetRulesCollection
    {
        internal readonly List<HTMLStyleSheetRule> list = new List<HTMLStyleSheetRule>();

        public int length { get { return list.Count; } }
        public HTMLStyleSheetRule item(int index) { return list[index]; }
    }

    /// <summary>
    /// A style block (href null), a linked sheet or an imported one (only their href: nothing is loaded).
    /// Rules are read from the block's text each time; added rules and imports are written into it.
    /// </summary>
    class StyleSheet : IHTMLStyleSheet
    {
        static readonly Regex Comment = new Regex(@"/\*.*?\*/|<!--|-->", RegexOptions.Singleline);
        static readonly Regex Import = new Regex(@"@import\s+(?:url\(\s*)?[""']?([^""')\s;]+)[^;]*;", RegexOptions.IgnoreCase);
        static readonly Regex Statement = new Regex(@"@[\w-]+[^{;]*;");
        readonly HtmlNode node;

        internal StyleSheet(HtmlNode node, string href)
        {
            this.node = node;
            this.href = href;
        }

        public string href { get; private set; }

        string Text
        {
            get { return node != null && node.Name == "style" ? node.InnerHtml : ""; }
            set
            {
                node.RemoveAllChildren();
                node.AppendChild(node.OwnerDocument.CreateTextNode(value));
            }
        }

        static string Squeeze(string s) { return Regex.Replace(s, @"\s+", " ").Trim(); }

        // Grouped selectors become one rule each; at-rule blocks (@media, @font-face, @page) are not style rules.
        public IHTMLStyleSheetRulesCollection rules
        {
            get
            {
                Rules all = new Rules();
                string css = Statement.Replace(Comment.Replace(Text, " "), " ");
                for (int i = 0, open; i < css.Length && (open = css.IndexOf('{', i)) >= 0; )
                {
                    int close = open, depth = 0;
                    for (; close < css.Length; close++)
                        if (css[close] == '{')
                            depth++;
                        else if (css[close] == '}' && --depth == 0)
                            break;
                    string sel = css.Substring(i, open - i).Trim();
                    string body = Squeeze(css.Substring(open + 1, Math.Min(close, css.Length) - open - 1));
                    if (!sel.StartsWith("@"))
                        foreach (string s in sel.Split(',').Select(Squeeze).Where(s => s.Length > 0))
                            all.list.Add(new Rule { selectorText = s, cssText = body });
                    i = close + 1;
                }
                return all;
            }
        }

        public IHTMLStyleSheetsCollection imports
        {
            get
            {
                return new Sheets(Import.Matches(Comment.Replace(Text, " ")).Cast<Match>()
                    .Select(m => (IHTMLStyleSheet)new StyleSheet(null, m.Groups[1].Value)));
            }
        }

        /// <summary>
        /// lIndex is ignored and the rule always goes at the end of the block, whereas mshtml
        /// inserts it at lIndex unless that is -1. The return value is the index of the last parsed
        /// rule, so for a grouped selector it is the index of the rule made from its last part.
        /// </summary>
        public int addRule(string bstrSelector, string bstrStyle, int lIndex)
        {
            Text = Text + bstrSelector + " { " + bstrStyle + " }\n";
            return rules.length - 1;
        }

        /// <summary>Imports must come before the rules: the new one goes after the last import.</summary>
        public int addImport(string bstrURL, int lIndex)
        {
            string text = Text;
            Match last = Import.Matches(text).Cast<Match>().LastOrDefault();
            int at = last == null ? 0 : last.Index + last.Length;
            Text = text.Insert(at, "@import url(\"" + bstrURL + "\");\n");
            return imports.length - 1;
        }
    }
}
