// Stand-in for mshtml (the browser's HTML document engine, Windows only).
// Only the interfaces and members that MergerHtml calls. Filled in by the HTML merging work.
using System;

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
        object backgroundColor { get; set; }
    }

    public interface IHTMLRuleStyle
    {
        string cssText { get; set; }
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

    public interface IHTMLStyleSheetsCollection : System.Collections.IEnumerable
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
        string charset { get; set; }
        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
        IHTMLElement createElement(string eTag);
    }

    public class HTMLDocumentClass : IHTMLDocument2
    {
        public IHTMLElement documentElement { get { throw new NotImplementedException(); } }
        public void write(params object[] psarray) { throw new NotImplementedException(); }
        public void close() { throw new NotImplementedException(); }
        public IHTMLElement body { get { throw new NotImplementedException(); } }
        public IHTMLElementCollection all { get { throw new NotImplementedException(); } }
        public IHTMLStyleSheetsCollection styleSheets { get { throw new NotImplementedException(); } }
        public string charset { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex) { throw new NotImplementedException(); }
        public IHTMLElement createElement(string eTag) { throw new NotImplementedException(); }
    }
}
