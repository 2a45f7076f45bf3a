/*
 * Resolves the application's own folders and prepares names for the file system. Static fields fix
 * the executable folder and CompanyName\ProductName subfolders of the roaming application data and
 * temp folders before first use, creating those two subfolders if absent. The other helpers work
 * only on their inputs: they test for directories, find free file names, turn wildcard masks into
 * regular expressions and percent-encode characters that a file name or path may not hold.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Zaltenor.Toys
{
	public static class Folders
	{
		/// <summary>
		/// Created during type initialization, so a failure to create the folder surfaces as a
		/// TypeInitializationException on first use of Folders.
		/// </summary>
		internal static readonly string _app_data = GetSpecificPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), true);
		internal static readonly string _app_folder = Path.GetDirectoryName(Application.ExecutablePath);
		internal static readonly string _temp_folder = GetSpecificPath(Path.GetTempPath(), true);

		public static string ApplicationFolder { get { return _app_folder; } }
		public static string ApplicationPath { get { return Application.ExecutablePath; } }
		public static string DataFolder { get { return _app_data; } }
		public static string TempFolder { get { return _temp_folder; } }

		/// <summary>
		/// Shell parsing names of the form ::{CLSID}; ControlPanel is nested beneath MyComputer
		/// with a backslash.
		/// </summary>
		public const string MyComputer = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
		public const string RecycleBin = "::{645FF040-5081-101B-9F08-00AA002F954E}";
		public const string MyNeworkPlaces = "::{208D2C60-3AEA-1069-A2D7-08002B30309D}";
		public const string ControlPanel = MyComputer + @"\" + "::{21EC2020-3AEA-1069-A2DD-08002B30309D}";

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetModuleFileName(IntPtr hModule, StringBuilder strFullPath, int nSize);
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr GetModuleHandle(string ModuleName);

		/// <summary>
		/// Throws when the path does not exist, since attributes are read without an existence
		/// check.
		/// </summary>
		public static bool IsThisDirectory(string path)
		{
			FileAttributes attrs = File.GetAttributes(path);
			return (0 != (int)(FileAttributes.Directory & attrs));
		}
		/// <summary>
		/// Characters the default encoding cannot represent come back as '?' after the byte round
		/// trip, and those, along with any literal '?', are replaced by '_'.
		/// </summary>
		public static string GetEncodingSafePath(string path)
		{
			byte[] bytes = Encoding.Default.GetBytes(path);
			for (int i = 0; i < bytes.Length; i++)
				if (bytes[i] == '?')
					bytes[i] = (byte)'_';
			return Encoding.Default.GetString(bytes);
		}
		/// <summary>
		/// Appends 0, 1, 2 and so on before the extension until no file has that name, e.g. if
		/// report.txt exists it tries report0.txt, then report1.txt; a free path is returned
		/// unchanged. Only files are checked, not directories.
		/// </summary>
		public static string GetUniquePathWithIndex(string path)
		{
			string dir = Path.GetDirectoryName(path);
			string name = Path.GetFileNameWithoutExtension(path);
			string ext = Path.GetExtension(path);

			string tmp = path;
			for (int i = 0; File.Exists(tmp); i++)
				tmp = Path.Combine(dir, name + i.ToString() + ext);

			return tmp;
		}
		/// <summary>
		/// Finds a module already loaded into this process and returns its folder; the file name
		/// buffer holds 1024 characters, so a longer name is cut off.
		/// </summary>
		public static string GetModulePath(string module)
		{
			IntPtr handle = GetModuleHandle(module);
			StringBuilder sb = new StringBuilder(1024);
			GetModuleFileName(handle, sb, 1024);
			return Path.GetDirectoryName(sb.ToString());
		}
		/// <summary>
		/// Builds root\CompanyName\ProductName from the application's assembly attributes, creating
		/// the folder only when asked and missing.
		/// </summary>
		public static string GetSpecificPath(string root, bool create)
		{
			string result = Path.Combine(root, Application.CompanyName);
			result = Path.Combine(result, Application.ProductName);

			if (create && !Directory.Exists(result))
				Directory.CreateDirectory(result);

			return result;
		}
		internal static readonly string _regexEscape = @"\^$|?*+()[]{}.";
		/// <summary>
		/// Each * becomes \w*, each ? becomes \w and regex metacharacters are escaped; a backslash
		/// keeps the next metacharacter literal and is dropped otherwise. For example *.txt gives
		/// \b\w*\.txt\b. An empty mask yields an empty string rather than \b\b.
		/// </summary>
		public static string ConvertMask2Regex(string mask)
		{
			string res = "";
			for (int i = 0; i < mask.Length; i++)
			{
				char curr = mask[i];
				if ('*' == curr)
					res += (@"\w*");
				else if ('?' == curr)
					res += (@"\w");
				else if ('\\' == curr)
				{
					int next = i + 1;
					if (next < mask.Length && -1 < _regexEscape.IndexOf(mask[next]))
					{
						res += (@"\");
						res += (mask[next]);
						++i;
					}
					// else skip it
				}
				else if (-1 < _regexEscape.IndexOf(curr))
				{
					res += (@"\");
					res += (curr);
				}
				else
					res += curr;
			}

			if (string.IsNullOrEmpty(res))
				return string.Empty;

			return @"\b" + res + @"\b";
		}
		public static string ConvertMask2RegexAdvanced(string mask)
		{
			return ConvertMask2Regex(mask);
		}

		/// <summary>
		/// Percent-encodes characters illegal in a file name, plus colons and both slashes, as hex,
		/// e.g. a:b gives a%3Ab.
		/// </summary>
		public static string NormalizeFileName(string filename)
		{
			char[] invalidCharsForFileName = Path.GetInvalidFileNameChars();
			List<char> list = new List<char>(invalidCharsForFileName);
			list.AddRange(new char[] { ':', '*', '?', '/', '\\', });
			char[] forbiddenChars = list.ToArray();
			return _NormalizeFilePath(filename, forbiddenChars);
		}
		/// <summary>
		/// Unlike NormalizeFileName it adds no ':' or '\' to the forbidden set, so C:\a*b gives
		/// C:\a%2Ab.
		/// </summary>
		public static string NormalizePath(string path)
		{
			char[] invalidCharsForPath = Path.GetInvalidPathChars();
			List<char> list = new List<char>(invalidCharsForPath);
			list.AddRange(new char[] { '*', '?', '/' });
			char[] forbiddenChars = list.ToArray();
			return _NormalizeFilePath(path, forbiddenChars);
		}
		/// <summary>
		/// Builds the result one character at a time, replacing each forbidden one with '%' and its
		/// code in at least two uppercase hex digits.
		/// </summary>
		private static string _NormalizeFilePath(string src, char[] forbiddenChars)
		{
			string dst = String.Empty;
			foreach (char c in src)
			{
				string escaped = null;
				foreach (char a in forbiddenChars)
				{
					if (c == a)
					{
						escaped = "%" + ((int)c).ToString("X2");
						break;
					}
				}
				if (escaped == null)
					dst += c;
				else
					dst += escaped;
			}
			return dst;
		}
	}
}
