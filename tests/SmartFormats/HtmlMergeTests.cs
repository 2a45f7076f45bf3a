/*
 * Checks how the HTML merger joins two pages. Each body goes into its own div, and classes and
 * bare tag rules from the two pages are kept apart by renaming and scoping. Merge gets the merger
 * through Factory.GetMerger, feeds it two pages as strings and parses the result with
 * HtmlAgilityPack; Css and P pull out the style text and single paragraphs for the assertions. The
 * last two tests call the VML, charset and missing-head helpers directly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Xunit;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Mergers;

namespace Zaltenor.Tests
{
    public class HtmlMergeTests
    {
        // Merges two pages given as streams, as a caller of Factory.GetMerger does; returns the merged page.
        static HtmlDocument Merge(string page1, string page2, string title = null)
        {
            // Title is set only when given; otherwise the merger's default applies.
            IMerger merger = new Factory().GetMerger("htm");
            if (title != null)
                merger.Properties.SetPropertyValue("Title", title);
            using (IConvData res = merger.Merge(ConvData.CreateFromString(page1), ConvData.CreateFromString(page2)))
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(new StreamReader(res.Stream).ReadToEnd());
                return doc;
            }
        }

        static string Css(HtmlDocument doc)
        {
            // All style elements are joined, so a rule counts wherever the merger placed it.
            return string.Join("\n", doc.DocumentNode.Descendants("style").Select(s => s.InnerHtml));
        }

        static HtmlNode P(HtmlDocument doc, string text)
        {
            // Single throws unless exactly one paragraph has this text, so a lost or duplicated
            // page fails here.
            return doc.DocumentNode.Descendants("p").Single(p => p.InnerText == text);
        }

        [Fact]
        public void BodiesInOrderEachInItsDivWithBrBetween()
        {
            HtmlDocument doc = Merge(
                "<html><body bgcolor=\"#ff0000\" class=\"first\"><p>One</p><img src=\"pics/a.png\"></body></html>",
                "<html><head><title>Two</title></head><body><p>Two</p></body></html>", "Both pages");

            // The Title property replaces both pages' titles, including the second page's own
            // "Two".
            Assert.Equal("Both pages", doc.DocumentNode.SelectSingleNode("//title").InnerText);
            var parts = doc.DocumentNode.SelectSingleNode("//body").ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element).ToList();
            Assert.Equal(new[] { "div", "br", "div" }, parts.Select(n => n.Name));
            Assert.Equal("One", parts[0].SelectSingleNode(".//p").InnerText);
            Assert.Equal("Two", parts[2].SelectSingleNode(".//p").InnerText);
            // Each page's div gets its own id.
            Assert.NotEqual(parts[0].Id, parts[2].Id);
            // the div takes the body's class and colour; image sources stay as written
            Assert.Equal("first", parts[0].GetAttributeValue("class", ""));
            Assert.Contains("background-color: #ff0000", parts[0].GetAttributeValue("style", ""));
            Assert.Equal("pics/a.png", parts[0].SelectSingleNode(".//img").GetAttributeValue("src", ""));
        }

        [Fact]
        public void ClashingClassIsRenamedInTheSecondPage()
        {
            HtmlDocument doc = Merge(
                "<html><head><link rel=\"stylesheet\" href=\"site.css\"><style>.note { color: red }</style></head>" +
                "<body><p class=\"note\">A</p></body></html>",
                "<html><head><style>@import url(\"extra.css\"); .note { color: blue }</style></head>" +
                "<body><p class=\"note\">B</p></body></html>");

            Assert.Equal("note", P(doc, "A").GetAttributeValue("class", ""));
            string renamed = P(doc, "B").GetAttributeValue("class", "");
            Assert.StartsWith("note_", renamed);
            string css = Css(doc);
            // The first page's rule must remain a selector of its own, after the start, a space or
            // a closing brace. The second page's rule must follow its class to the new name.
            Assert.Matches(@"(^|\s|\})\.note\s*\{\s*color: red", css);
            Assert.Matches(Regex.Escape("." + renamed) + @"\s*\{\s*color: blue", css);
            // linked and imported sheets are carried over by their address
            Assert.NotNull(doc.DocumentNode.SelectSingleNode("//head/link[@href='site.css']"));
            Assert.Matches(@"@import url\(""extra\.css""\)", css);
        }

        [Fact]
        public void BareTagRuleStaysInsideItsOwnPage()
        {
            HtmlDocument doc = Merge(
                "<html><head><style>p { color: green }</style></head><body><p>A</p></body></html>",
                "<html><body><p>B</p></body></html>");

            string cls = P(doc, "A").GetAttributeValue("class", "");
            // Left bare, a p rule would also reach the other page's paragraphs. So the first
            // page's p elements get an HtmlMerger_ class, the rule becomes p.<class>, and no bare
            // p selector remains; the second page's p gets no class.
            Assert.StartsWith("HtmlMerger_", cls);
            Assert.Null(P(doc, "B").Attributes["class"]);
            string css = Css(doc);
            Assert.Matches(@"p\." + cls + @"\s*\{\s*color: green", css);
            Assert.DoesNotMatch(@"(^|\s|\})p\s*\{", css);
        }

        [Fact]
        public void BareTagRuleKeepsTheClassesElementsHave()
        {
            HtmlDocument doc = Merge(
                "<html><head><style>p { color: green } .note { color: red }</style></head><body><p class=\"note\">A</p></body></html>",
                "<html><head><style>p { color: gray } .note { color: blue }</style></head><body><p class=\"note\">B</p></body></html>");

            // The element now carries several classes, so the attribute is split on spaces.
            string[] a = P(doc, "A").GetAttributeValue("class", "").Split(' ');
            Assert.Contains("note", a);
            Assert.Contains(a, c => c.StartsWith("HtmlMerger_"));
            // the clashing class is renamed beside the added one
            string[] b = P(doc, "B").GetAttributeValue("class", "").Split(' ');
            Assert.Contains(b, c => c.StartsWith("note_"));
            Assert.Contains(b, c => c.StartsWith("HtmlMerger_"));
            Assert.DoesNotContain("note", b);
        }

        [Fact]
        public void StripVmlThenDetectCharset()
        {
            string html = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"></head><body>" +
                "<!--[if gte vml 1]><v:shape id=\"s1\"><v:imagedata src=\"x.png\"/></v:shape><![endif]-->" +
                "<![if !vml]><img src=\"y.png\"><![endif]><p>text</p></body></html>";

            // The VML conditional comment is removed whole, while the <![if !vml]> and <![endif]>
            // markers are dropped but the img between them stays.
            string stripped = MergerHtml.HtmlStripVml(html);
            Assert.DoesNotContain("v:shape", stripped);
            Assert.DoesNotContain("<![", stripped);
            Assert.Contains("<img src=\"y.png\"><p>text</p>", stripped);
            // The charset is read from the meta tag of the stripped page: windows-1251 gives code
            // page 1251.
            Assert.Equal(1251, MergerHtml.DetectHtmlStringEncoding(stripped).CodePage);
            // a charset .NET does not know gives null
            Assert.Null(MergerHtml.DetectHtmlStringEncoding("<meta charset=\"x-no-such-set\"><p>a</p>"));
        }

        [Fact]
        public void FixMissingHeadPutsAHeadBeforeTheBody()
        {
            var doc = new HtmlDocument();
            doc.LoadHtml("<html><body><p>x</p></body></html>");
            // The page has no head; FixMissingHead must add one before body, holding a style with
            // white-space: normal.
            HTMLHelper.FixMissingHead(doc);

            var html = doc.DocumentNode.SelectSingleNode("//html").ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element);
            Assert.Equal(new[] { "head", "body" }, html.Select(n => n.Name));
            Assert.Contains("white-space: normal", doc.DocumentNode.SelectSingleNode("//head/style").InnerText);
        }
    }
}
