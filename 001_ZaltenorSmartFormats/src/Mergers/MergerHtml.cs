/*
 * Merges two HTML documents into one UTF-8 page using MSHTML. Each input is read to text, stripped
 * of conditional-comment blocks and OBJECT elements, and parsed into a document. DoWork builds a
 * new page titled from Properties and moves each body into its own div with a generated id, with a
 * BR between the two parts. It copies each source's style sheets into the new page. A selector
 * already found among the new page's inline sheets is renamed with a generated suffix, together
 * with the matching classes in that part.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using mshtml;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Zaltenor;
using System.Collections.Generic;

namespace Zaltenor.SmartFormats.Mergers
{
	public class MergerHtml : MergerBase
	{
		public MergerHtml()
		{
			base.Properties = Factory.DefaultProperties("html");
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder shortPath, int shortPathLength);

		#region IMerger Member
		/// <summary>
		/// Both inputs are parsed before merging and closed only after DoWork has written the
		/// result into the MemoryStream.
		/// </summary>
		public override IConvData Merge(IConvData doc1, IConvData doc2)
		{
			//load
			mshtml.IHTMLDocument2 h1 = Load(doc1);
			mshtml.IHTMLDocument2 h2 = Load(doc2);
			//Save merged doc
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);

			DoWork(h1, h2, sw);

			h2.close();
			h1.close();
			h2 = null;
			h1 = null;
			return ConvData.CreateFromStream(ms);
		}
		#endregion IMerger Member

		#region static methods
		public static string LoadToString(string fileName)
		{
			string ret = string.Empty;
			StreamReader sr = null;
			string fileURI = GetValidURLForFile(fileName);
			using (WebClient wc = new WebClient())
			{
				sr = new StreamReader(wc.OpenRead(fileURI));
				using (sr)
				{
					ret = sr.ReadToEnd();
				}
			}
			return ret;
		}

		public static string LoadToString(IConvData data)
		{
			StreamReader sr = null;
			// Stream-backed data is read directly with byte order mark detection; file-backed data
			// goes through the URL-based overload.
			if ((data.Status & ConvDataState.Stream) != 0)
				sr = new StreamReader(data.Stream, true);
			else
				return LoadToString(data.FileName);
			string ret = string.Empty;
			using (sr)
			{
				ret = sr.ReadToEnd();
			}
			return ret;
		}

		public static mshtml.IHTMLDocument2 Load(IConvData data)
		{
			string html = LoadToString(data);
			return HtmlFromString(html);
		}

		public static string GetValidURLForFile(string htmlFile)
		{
			StringBuilder sb = new StringBuilder(htmlFile.Length * 2);

			GetShortPathName(htmlFile, sb, sb.Capacity);
			return "file://" + sb.ToString();
		}

		public static Encoding DetectHtmlStringEncoding(string html)
		{
			Encoding enc = null;

			mshtml.IHTMLDocument2 doc = new mshtml.HTMLDocumentClass();

			doc.write(new object[] { html });

			if (doc != null)
			{
				try
				{
					// If Encoding.GetEncoding does not know the charset name MSHTML reports, it
					// throws; the exception is swallowed and the result stays null.
					enc = System.Text.Encoding.GetEncoding(doc.charset);
				}
				catch
				{ }
				finally
				{
					doc.close();
					doc = null;
				}
			}

			return enc;
		}

		public static string HtmlStringFromFile(string filename)
		{
			try
			{
				StringBuilder sb = new StringBuilder();

				byte[] buffer = new byte[8192];

				string url = GetValidURLForFile(filename);

				WebRequest webRequest = WebRequest.Create(url);
				using WebResponse webResponse = webRequest.GetResponse();

				using Stream stream = webResponse.GetResponseStream();

				int bytesRead = 0;

				Encoding enc = null;

				do
				{
					// Bytes arrive in chunks of up to 8192. The encoding is fixed from the first
					// non-empty chunk and reused for every later chunk, each read with offset 0.
					bytesRead = stream.Read(buffer, 0, buffer.Length);  //Read

					int offset = 0;
					if (bytesRead != 0)
					{
						//Detect encoding
						if (enc == null)
						{
							// FF FE selects UTF-16 little-endian and EF BB BF selects UTF-8, and
							// offset skips the mark. With no mark, the system code page is used
							// and nothing is skipped. For example, a first chunk of 8192 bytes
							// starting EF BB BF decodes 8189 bytes from index 3.
							if (bytesRead >= 2 && buffer[0] == 0xFF && buffer[1] == 0xFE)
							{
								enc = Encoding.Unicode;
								offset = 2;
							}
							else if (bytesRead >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
							{
								enc = Encoding.UTF8;
								offset = 3;
							}
							else
							{
								enc = Encoding.Default;//default local page code
							}
						}

						sb.Append(enc.GetString(buffer, offset, bytesRead - offset)); //Append
					}
				} while (bytesRead > 0);
				return sb.ToString();
			}
			catch
			{ }
			// Any failure while opening or reading ends here and returns null.
			return null;
		}

		public static string HtmlStripVml(string html)
		{
			// IExplore does not support heap parsing for comments, it returns only up to 256 characters of document
			html = SaveMarkup(html, "<!--[", "]-->");
			// The first pass removes whole conditional comments: "<!--[if vml]>v<![endif]-->" goes
			// entirely, since its first "]-->" is at the close. The second pass removes each
			// remaining "<![...]>" tag on its own, so "<![if !vml]>t<![endif]>" leaves "t".
			html = SaveMarkup(html, "<![", "]>");
			return html;
		}

		/// <summary>
		/// Removes VML comments and objects from html, and loads html into a document
		/// </summary>
		/// <param name="html"></param>
		internal static mshtml.IHTMLDocument2 HtmlFromString(string html)
		{
			// strip vml
			string strip = HtmlStripVml(html);
			// strip objects
			strip = SaveMarkup(strip, "<OBJECT", "</OBJECT>");
			
			// The caller owns the returned document and closes it, as Merge does.
			mshtml.IHTMLDocument2 doc = new mshtml.HTMLDocumentClass();
			doc.write(new object[] { strip });

			return doc;
		}

		static Regex charsetRegex = new Regex(@"charset=((\w+)-?([0-9]+)?(-[0-9])?)(.*?)", RegexOptions.Multiline | RegexOptions.IgnoreCase);


		static string SaveMarkup(string html, string begin, string end) 
		{
			// The loop is limited to about four seconds. On timeout the exception is caught and
			// the text stripped so far is returned.
			HangGuardTime hangGuard = new HangGuardTime(4);

			try
			{
				int pos = 0;

				do
				{
					// The search restarts at pos after a removal, because the following text has
					// shifted into that position. Matching ignores case, so "<object" matches
					// "<OBJECT".
					pos = html.IndexOf(begin, pos, StringComparison.InvariantCultureIgnoreCase);
					if (pos != -1)
					{
						int pos2 = pos;
						pos2 = html.IndexOf(end, pos2, StringComparison.InvariantCultureIgnoreCase);
						if (pos2 != -1)
						{
							// Removes everything from the begin marker through the end marker, so
							// "a<OBJECT x></OBJECT>b" becomes "ab".
							html = html.Remove(pos, pos2 - pos + end.Length);
						}
						else
						{
							//Find imperfect ends
							pos2 = pos;
							// Without a full end, the end minus its last character is tried, so
							// "]-->" becomes "]--" and "</OBJECT>" becomes "</OBJECT". If that is
							// missing too, pos moves one past this begin marker so the loop does
							// not find it again.
							string imperfectEnd = end.Remove(end.Length - 1);

							pos2 = html.IndexOf(imperfectEnd, pos2, StringComparison.InvariantCultureIgnoreCase);
							if (pos2 != -1)
							{
								html = html.Remove(pos, pos2 - pos + imperfectEnd.Length);
							}
							else
								pos++;
						}
					}

					hangGuard.HangAssert();
				}
				while (pos != -1);
			}
			catch (HangGuardException)
			{
			}
			return html;
		}

		string RestoreMarkup(string html)
		{
			foreach (var item in saved_preprocessor)
			{
				html = html.Replace(item.Key, item.Value);
			}
			return html;
		}

		#endregion static methods

		/// preprocessor area
		Dictionary<string, string> saved_preprocessor = new Dictionary<string, string>();

		/// <summary>
		/// doc1's div goes before the BR and doc2's after it, each with its style sheets copied as
		/// its page is processed.
		/// </summary>
		protected void DoWork(mshtml.IHTMLDocument2 doc1, mshtml.IHTMLDocument2 doc2, StreamWriter writer)
		{
			mshtml.IHTMLDocument2 doc0 = new mshtml.HTMLDocumentClass();

			string content = "<html>" +
				"<head>" +
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
				"<meta name=\"Generator\" content=\"Zaltenor SmartFormats Lib\">" +
				"<title>" + Properties.GetPropertyValue("Title") + "</title>" +
				"</head>" +
				"<body>" +
				"</body>" +
				"</html>";
			doc0.write(new object[] { content });

			ProcessPage(doc0, doc1);

			(doc0.body as mshtml.IHTMLDOMNode).appendChild(doc0.createElement("BR") as mshtml.IHTMLDOMNode);

			ProcessPage(doc0, doc2);

			// The whole document element is serialized and written, including the head that holds
			// the copied sheets.
			string outerHTML = (doc0 as mshtml.HTMLDocumentClass).documentElement.outerHTML;

			writer.Write(outerHTML);
			writer.Flush();
			doc0.close();
			doc0 = null;
		}

		string GenNewClassName()
		{
			Guid g = Guid.NewGuid();
			// The "N" format gives 32 hex digits without hyphens. The name serves both as a div id
			// and as a class name.
			return "HtmlMerger_" + g.ToString("N");
		}

		bool IsSelectorExists(string selector, mshtml.IHTMLDocument2 doc)
		{
			// Only sheets without an href are searched, and selectorText must equal the selector
			// exactly, case included.
			foreach (IHTMLStyleSheet style in doc.styleSheets)
			{
				if (style.href == null)
				{
					for (int i = 0; i < style.rules.length; i++)
					{
						mshtml.HTMLStyleSheetRule rule = style.rules.item(i);
						if (rule.selectorText.Equals(selector))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Walks target and its descendants depth first. Children that are not elements, such as
		/// text nodes, cast to null and stop at the guard.
		/// </summary>
		void AddClassToTree(IHTMLElement target, string tag, string className)
		{
			if (target == null)
				return;

			// The class is added to those the element already has.
			if (target.tagName.Equals(tag, StringComparison.InvariantCultureIgnoreCase))
				target.className = string.IsNullOrEmpty(target.className) ? className : target.className + " " + className;

			//Begin child tags scan 
			mshtml.IHTMLDOMNode domNode = target as mshtml.IHTMLDOMNode;

			for (mshtml.IHTMLDOMNode child = domNode.firstChild; child != null; child = child.nextSibling)
			{
				AddClassToTree(child as mshtml.IHTMLElement, tag, className);
			}
			//End child tags scan
		}

		/// <summary>
		/// An empty tag matches every element, so a ".note" rule renames the class on any tag. The
		/// lookarounds match whole class tokens only: with className "note", "note big" becomes
		/// "note_HtmlMerger_… big", while "notes" is left alone.
		/// </summary>
		void RenameClassInTree(IHTMLElement target, string tag, string className, string newClassName)
		{
			if (target == null)
				return;

			// Renames the class among the element's classes, e.g. beside one added for a bare tag rule.
			if ((tag.Length == 0 || target.tagName.Equals(tag, StringComparison.InvariantCultureIgnoreCase)) && target.className != null)
				target.className = Regex.Replace(target.className, @"(?<!\S)" + Regex.Escape(className) + @"(?!\S)", newClassName, RegexOptions.IgnoreCase);

			//Begin child tags scan 
			mshtml.IHTMLDOMNode domNode = target as mshtml.IHTMLDOMNode;

			for (mshtml.IHTMLDOMNode child = domNode.firstChild; child != null; child = child.nextSibling)
			{
				RenameClassInTree(child as mshtml.IHTMLElement, tag, className, newClassName);
			}
			//End child tags scan
		}

		void ProcessCSS(mshtml.IHTMLDocument2 doc0, mshtml.IHTMLDocument2 doc1, IHTMLElement target)
		{
			//Ordering ignored
			mshtml.IHTMLStyleSheet new_style = doc0.createStyleSheet(string.Empty, -1);
			// Each call adds one new empty sheet to doc0 to collect doc1's rules. doc1 sheets that
			// have an href are linked again in doc0 by that href.
			foreach (IHTMLStyleSheet style in doc1.styleSheets)
			{
				//Mix imports
				if (style.href != null)
				{
					doc0.createStyleSheet(style.href, -1);
				}
				//Mix statics
				for (int j = 0; j < style.imports.length; j++)
				{
					// item takes its index by ref as an object, hence the boxed copy of j.
					object oj = j;
					new_style.addImport(((IHTMLStyleSheet)style.imports.item(ref oj)).href, -1);
				}
				//Mice rules
				for (int i = 0; i < style.rules.length; i++)
				{
					mshtml.HTMLStyleSheetRule rule = style.rules.item(i);
					string sel = rule.selectorText;
					IHTMLRuleStyle attrs = rule.style;
					string tag = null;
					string klassid = null;
					// The first piece becomes the tag and the second the class or id. "p.note"
					// gives "p" and "note", ".note" gives "" and "note", and "a:hover" gives "a"
					// and "hover".
					string[] ids = sel.Split('.', '#', ':');
					if (ids.Length > 1)
					{
						tag = ids[0];
						klassid = ids[1];
					}
					else
						tag = ids[0];

					// A bare tag rule such as "p" is given a generated class applied only inside
					// target, and is not copied as it stands, so it cannot style the other page's elements.
					if (ids.Length == 1 && !sel.StartsWith("."))
					{
						if (attrs != null)
						{
							string attrText = attrs.cssText;
							if (!string.IsNullOrEmpty(attrText))
							{
								// For example, a rule "p" with style text becomes
								// "p.HtmlMerger_…", and that class is added to every p element
								// inside target.
								string generic_cls = GenNewClassName();
								AddClassToTree(target, tag, generic_cls);
								string generic_sel = tag + "." + generic_cls;
								new_style.addRule(generic_sel, attrs.cssText, -1);
								continue;
							}
						}
					}

					//Check for the conflict with already added rule
					if (IsSelectorExists(sel, doc0))
					{
						//Conflict! Must redefine selectors
						if (!string.IsNullOrEmpty(klassid) && !string.IsNullOrEmpty(attrs.cssText) && klassid != "*")
						{
							string new_cls_id = GenNewClassName();
							string new_sel = sel + "_" + new_cls_id;
							new_cls_id = klassid + "_" + new_cls_id;

							new_style.addRule(new_sel, attrs.cssText, -1);

							RenameClassInTree(target, tag, klassid, new_cls_id);
						}
					}
					else
					{
						//No conflict, just copy
						//Copy rule
						if (!string.IsNullOrEmpty(attrs.cssText))
						{
							new_style.addRule(sel, attrs.cssText, -1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns without change when doc1, its body or its body style is missing, so that part
		/// contributes nothing.
		/// </summary>
		void ProcessPage(mshtml.IHTMLDocument2 doc0, mshtml.IHTMLDocument2 doc1)
		{
			//Verify empty body
			if (doc1 == null || doc1.body == null || doc1.body.style == null)
				return;
			//Create div and move there whole body contents

			mshtml.IHTMLElement div = doc0.createElement("div");
			div.id = GenNewClassName();
			//copy style
			object styles;
			styles = doc1.body.style.cssText;

			// Only the body's className and bgcolor are carried over to the div.
			styles = doc1.body.getAttribute("className", 0);
			if (styles != null)
				div.setAttribute("className", styles, 0);

			styles = doc1.body.getAttribute("bgcolor", 0);
			if (styles != null)
				div.style.backgroundColor = styles;

			//Append to doc0
			(doc0.body as mshtml.IHTMLDOMNode).appendChild(div as mshtml.IHTMLDOMNode);

			// The body markup is copied in before ProcessCSS runs, so its class changes reach the
			// copied elements inside div.
			div.innerHTML = doc1.body.innerHTML;

			//Style analizys begin
			ProcessCSS(doc0, doc1, div);
			
			//image resolving
			for (int i = 0; i < doc0.all.length; i++)
			{
				// Every element in doc0 is scanned, so first-part images are checked again on the
				// second call, when their prefix is already gone. A failure on one element is
				// swallowed and the scan continues.
				try
				{
					IHTMLElement elem = doc0.all.item(i, i) as mshtml.IHTMLElement;

					if (elem.tagName.ToUpper() == "IMG")
					{
						//resolve IMG
						object dataSrc = elem.getAttribute("src", 0);
						if (dataSrc is string)
						{
							string v = dataSrc as string;
							if (v != null)
							{
								// "about:blank" is tested before the shorter "about:", so both
								// "about:blankimg/a.png" and "about:img/a.png" become "img/a.png".
								if (v.StartsWith("about:blank"))
								{
									v = v.Replace("about:blank", string.Empty);
									elem.setAttribute("src", v, 0);
								}
								else if (v.StartsWith("about:"))
								{
									v = v.Replace("about:", string.Empty);
									elem.setAttribute("src", v, 0);
								}
									
							}
						}
					}
				}
				catch
				{}
			}
		}
	}
}
