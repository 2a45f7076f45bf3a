/*
 * Builds a display label for a language file from its name. The second dot-separated part, or the
 * whole name if there is no dot, is taken as a culture name. The label becomes that culture's
 * native name, with its first letter upper-cased, followed by " - " and its English name.
 */
using System;
using System.Globalization;

namespace Zaltenor.Toys
{
	public class LanguageItem
	{
		string _fileName;
		string _displayName;
		CultureInfo _cultInfo;

		public LanguageItem(string fileName)
		{
			_fileName = fileName;

			string[] words = _fileName.Split('.');
			string cultName;

			if (words.Length > 1)
			{
				_displayName = words[0];
				cultName = words[1];
			}
			else
			{
				cultName = _fileName;
			}

			try
			{
				_cultInfo = CultureInfo.GetCultureInfo(cultName);
				_displayName = _cultInfo.NativeName;

				// Bad, Russian only
				if (!string.IsNullOrEmpty(_displayName))
				{
					string str = _displayName.ToUpper(_cultInfo);
					if (str[0] != _displayName[0])
					{
						_displayName = str[0] + _displayName.Substring(1);
					}
				}	

				if (_cultInfo != null)
				{
					_displayName += " - " + _cultInfo.EnglishName;
				}
			}
			catch
			{
				// An unknown culture name throws, so the label falls back to the first
				// dot-separated part of the file name.
				_displayName = words[0];
			}
		}

		public override string ToString()
		{
			return _displayName;
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public string DisplayName
		{
			get { return _displayName; }
		}

		public CultureInfo CultureInfo
		{
			get { return _cultInfo; }
		}
	}
}
