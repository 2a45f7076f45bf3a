// Stand-in for Itenso.Rtf (RTF parser, interpreter, HTML and image converters).
// Only the types and members that Rtf2Html and Merge.cs name, over our own small RTF reader:
// the parser turns the text into groups, control words and text; the interpreter walks them into
// paragraphs of formatted runs, line breaks and pictures; the converters in ItensoRtfConverters.cs
// write the pictures as image files and the document as HTML.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Itenso.Rtf
{
    public interface IRtfGroup { }
    public interface IRtfDocument { }

    public interface IRtfVisualImageAdapter
    {
        string ResolveFileName(int index, ImageFormat format);
    }

    public interface IRtfConvertedImageInfo
    {
        string FileName { get; }
    }

    // A group holds, in order, subgroups, control words, text (string) and \bin data (byte[]).
    internal sealed class RtfGroup : IRtfGroup
    {
        public readonly List<object> Items = new List<object>();
        public RtfGroup Parent;
    }

    // A control word (\b0, \par, \u8364) or control symbol (\'e9, \~, \*); Param is null when absent.
    internal sealed class RtfTag
    {
        public string Name;
        public int? Param;
    }

    // The document: paragraphs, each a list of RtfRun, RtfLineBreak and RtfPicture.
    internal sealed class RtfDocument : IRtfDocument
    {
        public readonly List<List<object>> Paragraphs = new List<List<object>>();
    }

    internal sealed class RtfRun
    {
        public StringBuilder Text = new StringBuilder();
        /// <summary>
        /// Runs carry only bold, italic and underline; Itenso's text format also keeps font, size,
        /// colours and alignment, which this interpreter drops.
        /// </summary>
        public bool Bold, Italic, Underline;
    }

    internal sealed class RtfLineBreak { }

    internal sealed class RtfPicture
    {
        public int Index, Width, Height;
        public ImageFormat Format;
    }
}

namespace Itenso.Rtf.Support
{
    public class RtfSource
    {
        internal readonly string Text;

        // RTF is 7-bit text with escapes, so each byte is kept as one char; \bin data stays intact.
        public RtfSource(Stream stream)
        {
            MemoryStream mem = new MemoryStream();
            stream.CopyTo(mem);
            Text = Encoding.GetEncoding(28591).GetString(mem.ToArray());
        }
    }
}

namespace Itenso.Rtf.Parser
{
    public class RtfParserListenerStructureBuilder
    {
        RtfGroup current, root;

        public IRtfGroup StructureRoot { get { return root; } }

        internal void GroupBegin()
        {
            RtfGroup group = new RtfGroup { Parent = current };
            if (current != null) current.Items.Add(group);
            else root = group;
            current = group;
        }

        internal void GroupEnd() { current = current.Parent; }

        internal void Add(object item) { current.Items.Add(item); }
    }

    public class RtfParser
    {
        readonly RtfParserListenerStructureBuilder listener;

        public RtfParser(RtfParserListenerStructureBuilder listener)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            this.listener = listener;
        }

        // When false, anything but white space after the root group's end is an error.
        public bool IgnoreContentAfterRootGroup { get; set; }

        public void Parse(Itenso.Rtf.Support.RtfSource source)
        {
            string s = source.Text;
            if (!s.StartsWith("{\\rtf", StringComparison.Ordinal))
                throw new InvalidDataException("Not RTF: the data does not begin with {\\rtf");
            int depth = 0, i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (depth == 0 && i > 0)
                {
                    if (IgnoreContentAfterRootGroup) return;
                    if (!char.IsWhiteSpace(c) && c != '\0') throw new InvalidDataException("Content after the root group");
                    i++;
                }
                else if (c == '{') { listener.GroupBegin(); depth++; i++; }
                else if (c == '}') { listener.GroupEnd(); depth--; i++; }
                else if (c == '\\') i = ReadControl(s, i + 1);
                else if (c == '\r' || c == '\n') i++;
                else
                {
                    int start = i;
                    while (i < s.Length && "{}\\\r\n".IndexOf(s[i]) < 0) i++;
                    listener.Add(s.Substring(start, i - start));
                }
            }
            if (depth != 0) throw new InvalidDataException("Unbalanced groups: " + depth + " left open");
        }

        // Reads what follows a backslash at i; returns the index after it.
        int ReadControl(string s, int i)
        {
            if (i >= s.Length) throw new InvalidDataException("Backslash at the end of the data");
            char c = s[i];
            if (c == '{' || c == '}' || c == '\\') { listener.Add(c.ToString()); return i + 1; }
            if (c == '\r' || c == '\n') { listener.Add(new RtfTag { Name = "par" }); return i + 1; }
            if (c == '\'')
            {
                if (i + 2 >= s.Length) throw new InvalidDataException("Truncated \\' escape");
                listener.Add(new RtfTag { Name = "'", Param = System.Convert.ToInt32(s.Substring(i + 1, 2), 16) });
                return i + 3;
            }
            if (!IsLetter(c)) { listener.Add(new RtfTag { Name = c.ToString() }); return i + 1; }
            int start = i;
            while (i < s.Length && IsLetter(s[i])) i++;
            RtfTag tag = new RtfTag { Name = s.Substring(start, i - start) };
            int numStart = i;
            if (i < s.Length && s[i] == '-') i++;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i > numStart) tag.Param = int.Parse(s.Substring(numStart, i - numStart));
            if (i < s.Length && s[i] == ' ') i++;
            listener.Add(tag);
            if (tag.Name == "bin" && tag.Param > 0)
            {
                int n = Math.Min(tag.Param.Value, s.Length - i);
                listener.Add(Encoding.GetEncoding(28591).GetBytes(s.Substring(i, n)));
                i += n;
            }
            return i;
        }

        static bool IsLetter(char c) { return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'); }
    }
}

namespace Itenso.Rtf.Interpreter
{
    using Itenso.Rtf.Converter.Image;

    public static class RtfInterpreterTool
    {
        // settings (the interpreter's own) are not used. Without an image converter pictures are left out.
        public static IRtfDocument BuildDoc(IRtfGroup rtfDocument, object settings, RtfImageConverter imageConverter)
        {
            RtfGroup root = rtfDocument as RtfGroup;
            if (root == null) throw new ArgumentNullException("rtfDocument");
            Interpreter it = new Interpreter { Images = imageConverter };
            it.Walk(root, new Format { Uc = 1 });
            it.EndParagraph(false);
            return it.Doc;
        }

        struct Format
        {
            public bool Bold, Italic, Underline;
            public int Uc, Skip;
        }

        sealed class Interpreter
        {
            /// <summary>
            /// The font and colour tables and the info group are skipped, so the built document
            /// holds none of them, while Itenso's document exposes its font table, colour table and
            /// document info.
            /// </summary>
            static readonly HashSet<string> Skipped = new HashSet<string> {
                "fonttbl", "colortbl", "stylesheet", "info", "listtable", "listoverridetable", "revtbl",
                "rsidtbl", "generator", "filetbl", "fldinst", "nonshppict", "header", "headerl", "headerr",
                "headerf", "footer", "footerl", "footerr", "footerf", "footnote", "object" };
            static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> {
                { "tab", "\t" }, { "cell", "\t" }, { "~", "\u00A0" }, { "_", "\u2011" }, { "emdash", "\u2014" },
                { "endash", "\u2013" }, { "bullet", "\u2022" }, { "lquote", "\u2018" }, { "rquote", "\u2019" },
                { "ldblquote", "\u201C" }, { "rdblquote", "\u201D" }, { "emspace", "\u2003" }, { "enspace", "\u2002" } };
            static readonly HashSet<string> Underlines = new HashSet<string> {
                "ul", "uld", "uldb", "ulw", "uldash", "ulth", "ulwave" };

            public readonly RtfDocument Doc = new RtfDocument();
            public RtfImageConverter Images;
            List<object> paragraph = new List<object>();
            readonly List<byte> pending = new List<byte>();
            Encoding encoding = GetEncoding(1252);

            public void Walk(RtfGroup group, Format f)
            {
                RtfTag first = group.Items.Count > 0 ? group.Items[0] as RtfTag : null;
                if (first != null)
                {
                    if (Skipped.Contains(first.Name)) return;
                    if (first.Name == "*")
                    {
                        RtfTag next = group.Items.Count > 1 ? group.Items[1] as RtfTag : null;
                        if (next == null || next.Name != "shppict") return;
                    }
                    if (first.Name == "pict") { Picture(group); return; }
                }
                foreach (object item in group.Items)
                {
                    RtfTag tag = item as RtfTag;
                    if (tag == null || tag.Name != "'") Flush(f);
                    if (item is RtfGroup) Walk((RtfGroup)item, f);
                    else if (item is string) Text((string)item, ref f);
                    else if (tag != null) Tag(tag, ref f);
                }
                Flush(f);
            }

            void Tag(RtfTag tag, ref Format f)
            {
                string text;
                bool on = tag.Param != 0;
                switch (tag.Name)
                {
                    case "'":
                        if (f.Skip > 0) f.Skip--;
                        else pending.Add((byte)tag.Param.GetValueOrDefault());
                        return;
                    case "u":
                        int code = tag.Param.GetValueOrDefault();
                        Append(((char)(code < 0 ? code + 65536 : code)).ToString(), f);
                        f.Skip = f.Uc;
                        return;
                    case "uc": f.Uc = tag.Param.GetValueOrDefault(1); break;
                    case "ansicpg": encoding = GetEncoding(tag.Param.GetValueOrDefault(1252)); break;
                    case "par": case "sect": case "row": EndParagraph(true); break;
                    case "line": paragraph.Add(new RtfLineBreak()); break;
                    case "b": f.Bold = on; break;
                    case "i": f.Italic = on; break;
                    case "ulnone": f.Underline = false; break;
                    case "plain": f.Bold = f.Italic = f.Underline = false; break;
                    default:
                        if (Underlines.Contains(tag.Name)) f.Underline = on;
                        else if (Symbols.TryGetValue(tag.Name, out text)) Append(text, f);
                        break;
                }
                f.Skip = 0;
            }

            void Text(string text, ref Format f)
            {
                int skip = Math.Min(f.Skip, text.Length);
                f.Skip -= skip;
                Append(text.Substring(skip), f);
            }

            void Flush(Format f)
            {
                if (pending.Count == 0) return;
                Append(encoding.GetString(pending.ToArray()), f);
                pending.Clear();
            }

            void Append(string text, Format f)
            {
                if (text.Length == 0) return;
                RtfRun run = paragraph.Count > 0 ? paragraph[paragraph.Count - 1] as RtfRun : null;
                if (run == null || run.Bold != f.Bold || run.Italic != f.Italic || run.Underline != f.Underline)
                {
                    run = new RtfRun { Bold = f.Bold, Italic = f.Italic, Underline = f.Underline };
                    paragraph.Add(run);
                }
                run.Text.Append(text);
            }

            // \par ends a paragraph, even an empty one; at the document's end only a non-empty one is kept.
            public void EndParagraph(bool always)
            {
                if (always || paragraph.Count > 0) Doc.Paragraphs.Add(paragraph);
                paragraph = new List<object>();
            }

            void Picture(RtfGroup group)
            {
                if (Images == null) return;
                string kind = null;
                int picw = 0, pich = 0, goalw = 0, goalh = 0, scalex = 100, scaley = 100;
                StringBuilder hex = new StringBuilder();
                MemoryStream data = new MemoryStream();
                foreach (object item in group.Items)
                {
                    RtfTag tag = item as RtfTag;
                    if (item is string) hex.Append((string)item);
                    else if (item is byte[]) data.Write((byte[])item, 0, ((byte[])item).Length);
                    else if (tag == null) continue;
                    else if (tag.Name == "pngblip" || tag.Name == "jpegblip" || tag.Name == "emfblip" || tag.Name == "wmetafile") kind = tag.Name;
                    else if (tag.Name == "picw") picw = tag.Param.GetValueOrDefault();
                    else if (tag.Name == "pich") pich = tag.Param.GetValueOrDefault();
                    else if (tag.Name == "picwgoal") goalw = tag.Param.GetValueOrDefault();
                    else if (tag.Name == "pichgoal") goalh = tag.Param.GetValueOrDefault();
                    else if (tag.Name == "picscalex") scalex = tag.Param.GetValueOrDefault(100);
                    else if (tag.Name == "picscaley") scaley = tag.Param.GetValueOrDefault(100);
                }
                string digits = hex.ToString();
                for (int i = 0; i + 1 < digits.Length; )
                {
                    if (Uri.IsHexDigit(digits[i]) && Uri.IsHexDigit(digits[i + 1]))
                    {
                        data.WriteByte((byte)System.Convert.ToInt32(digits.Substring(i, 2), 16));
                        i += 2;
                    }
                    else i++;
                }
                // Goal sizes are in twips (1440 an inch); shown at 96 pixels an inch.
                RtfPicture picture = Images.Convert(kind, data.ToArray(), picw, pich,
                    goalw * scalex / 1500, goalh * scaley / 1500);
                if (picture != null) paragraph.Add(picture);
            }

            static Encoding GetEncoding(int codePage)
            {
                try { return Encoding.GetEncoding(codePage); }
                catch (Exception) { return Encoding.GetEncoding(28591); }
            }
        }
    }
}
