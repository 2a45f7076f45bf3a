/*
 * Treats the public static fields of registered types as named localized texts, reading and
 * writing them by reflection. LoadLanguage switches the thread cultures, then looks for lang.loc
 * in SourceFolder, parses its name:value lines and pushes the values into every registered type,
 * raising EventUpdate. SaveSource writes the current field values back in the same format, with
 * line breaks escaped so each entry stays on one line. Types must be registered through Init or
 * AddLocalizer before loading or saving.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Zaltenor.Toys
{
	public static class LocalizerContext
	{
		internal static void Init()
		{
			AddLocalizer(typeof(Zaltenor.Toys.Localizer));
		}

		/// <summary>
		/// Duplicates are ignored; registration order decides which type wins when GetItems meets
		/// the same field name twice.
		/// </summary>
		public static void AddLocalizer(Type localizer)
		{
			if (-1 == _locs.IndexOf(localizer))
				_locs.Add(localizer);
		}

		/// <summary>
		/// Merges all registered types into one sorted map; a later type overwrites an earlier
		/// type's field of the same name.
		/// </summary>
		public static IDictionary<string, string> GetItems()
		{
			SortedDictionary<string, string> result = new SortedDictionary<string, string>();
			foreach (Type loc in _locs)
				GetItems(loc, result);
			return result;
		}
		/// <summary>
		/// Every type with a matching field name receives the value, and EventUpdate is raised once
		/// after all types.
		/// </summary>
		public static void SetItems(IDictionary<string, string> dict)
		{
			foreach (Type loc in _locs)
				SetItems(loc, dict, false);

			_OnUpdate();
		}

		/// <summary>
		/// Non-string fields read as null.
		/// </summary>
		private static void GetItems(Type loc, IDictionary<string, string> out_dict)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			FieldInfo[] fields = loc.GetFields(BindingFlags.Public | BindingFlags.Static);
			foreach (FieldInfo f in fields)
				result.Add(f.Name, f.GetValue(null) as string);
			foreach (KeyValuePair<string, string> item in result)
				out_dict[item.Key] = item.Value;
		}
		/// <summary>
		/// Fields without a key keep their value; TrimEnd also strips the '\r' that LoadSource
		/// leaves at line ends.
		/// </summary>
		private static void SetItems(Type loc, IDictionary<string, string> in_dict, bool notify)
		{
			FieldInfo[] fields = loc.GetFields(BindingFlags.Public | BindingFlags.Static);
			foreach (FieldInfo f in fields)
				if(in_dict.ContainsKey(f.Name))
					f.SetValue(loc, in_dict[f.Name].TrimEnd());

			if (notify)
				_OnUpdate();
		}

		public static string SourceFolder
		{
			get { return _src_folder; }
			set { _src_folder = value; }
		}
		/// <summary>
		/// Any error, such as an empty or missing folder, yields an empty list; the extension test
		/// is case-sensitive, so .LOC files are skipped.
		/// </summary>
		public static IList<string> GetSourceList()
		{
			List<string> sources = new List<string>();
			try
			{
				string[] arr = Directory.GetFiles(SourceFolder);
				foreach (string sfile in arr)
				{
					if (".loc" == Path.GetExtension(sfile))
						sources.Add(sfile);
				}
			}
			catch { }
			return sources;
		}

		/// <summary>
		/// Cultures are set even when no file is found; true only if the file is listed and yields
		/// at least one entry, and errors are traced and give false.
		/// </summary>
		public static bool LoadLanguage(string lang)
		{
			bool bSucceeded = false;
			try
			{
				LanguageItem item = new LanguageItem(lang);
				if (item.CultureInfo != null)
				{
					try
					{
						Thread.CurrentThread.CurrentCulture = item.CultureInfo;
						Thread.CurrentThread.CurrentUICulture = item.CultureInfo;
					}
					catch { }
				}

				string path = Path.Combine(SourceFolder, lang) + ".loc";
				IList<string> sources = GetSourceList();
				// Exact string match against Directory.GetFiles output, so SourceFolder must be
				// spelled as GetFiles returns it.
				int idx = sources.IndexOf(path);

				if (-1 < idx)
				{
					IDictionary<string, string> items = LoadSource(path);
					SetItems(items);
					bSucceeded = (items.Count > 0);
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceException(ex, false, ErrorLevel.Error);
			}
			return bSucceeded;
		}
		public static IDictionary<string, string> LoadSource(string path)
		{
			SortedDictionary<string, string> source = new SortedDictionary<string, string>();
			FileStream src = File.Open(path, FileMode.Open, FileAccess.Read);
			StreamReader reader = new StreamReader(src, Encoding.Unicode);
			string text = reader.ReadToEnd();
			reader.Close();

			// '.' does not match '\n', so each match stays on one line: the name runs to the first
			// colon and the value to the line end. Lines without a colon are skipped.
			Regex r = new Regex(@"(.*?):(.*)");
			for (Match m = r.Match(text); m.Success; m = m.NextMatch())
			{
				try
				{
					string name = m.Groups[1].Captures[0].ToString();
					string value = UnescapeLine(m.Groups[2].Captures[0].ToString());
					// A repeated name throws here and is swallowed, so the first occurrence wins.
					source.Add(name, value);
				}
				catch { }
			}
			return source;
		}

		/// <summary>
		/// FileMode.Create truncates any existing file; on an exception it is traced and the writer
		/// still closed, so a partial file may remain.
		/// </summary>
		public static void SaveSource(string path)
		{
			StreamWriter writer = null;
			try
			{
				FileStream target = File.Open(path, FileMode.Create, FileAccess.Write);
				writer = new StreamWriter(target, Encoding.Unicode);
				FieldInfo[] fields;
				foreach (Type loc in _locs)
				{
					fields = loc.GetFields(BindingFlags.Public | BindingFlags.Static);
					for (int j = 0; j < fields.Length; j++)
						writer.Write(fields[j].Name + ":" + EscapeLine(fields[j].GetValue(null).ToString()) + writer.NewLine);
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceException(ex, false, ErrorLevel.Error);
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
		}
		public static string EscapeLine(string line)
		{
			string src = line;
			// \r\n is replaced first so no stray \r is left behind; e.g. a\r\nb\nc becomes
			// a<%CRLF%>b<%CRLF%>c.
			src = src.Replace("\r\n", EndLineString);
			src = src.Replace("\n", EndLineString);
			return src;
		}
		public static string UnescapeLine(string line)
		{
			// Loading therefore turns every escaped break into Environment.NewLine, whatever it
			// was on save.
			return line.Replace(EndLineString, Environment.NewLine);
		}
		private static string _src_folder = "";

		/// <summary>
		/// Files must be read with the same marker they were written with.
		/// </summary>
		public static string EndLineString = "<%CRLF%>";
		static private List<System.Type> _locs = new List<System.Type>();

		/// <summary>
		/// Raised with a null sender.
		/// </summary>
		public static event EventHandler EventUpdate;
		private static void _OnUpdate()
		{
			if (null != EventUpdate)
				EventUpdate(null, EventArgs.Empty);
		}
	}
}
