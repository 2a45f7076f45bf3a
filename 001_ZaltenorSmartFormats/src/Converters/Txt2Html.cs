/*
 * Turns plain text, read from the input's stream or file, into a UTF-8 HTML page held in memory.
 * Each source line becomes one paragraph, placed between a fixed head with inline CSS and the
 * closing tags. An IOException yields null.
 */
using System;
using System.IO;
using System.Text;

namespace Zaltenor.SmartFormats.Converters
{
	internal class Txt2Html : BaseConverter
	{
		#region IConverter Member

		public override IConvData Convert(IConvData data)
		{
			IConvData conv_data = null;
			try
			{
				MemoryStream ms = new MemoryStream();
				StreamWriter rw = new StreamWriter(ms, System.Text.Encoding.UTF8);

				WriteProlog(rw);

				StreamReader reader = null;
				// The stream is used when the Stream flag is set, and the file is opened
				// otherwise. Encoding.Default is only a fallback, because a byte order mark at the
				// start overrides it.
				if ((data.Status & ConvDataState.Stream) != 0)
				{
					reader = new StreamReader(data.Stream, System.Text.Encoding.Default, true);
				}
				else
				{
					reader = new StreamReader(data.FileName, System.Text.Encoding.Default, true);
				}

				using (reader)
				{
					string line = null;
					while ((line = reader.ReadLine()) != null)
					{
						if (string.IsNullOrEmpty(line))
						{
							// An empty line becomes a non-breaking space entity, left unescaped,
							// so its paragraph keeps its height.
							line = " &nbsp; ";
						}
						else
						{
							line = line.Replace("\t", "    ");
							// Leading spaces become U+00A0 so the browser does not collapse
							// indentation. Tabs have already become four spaces, so "\t x" starts
							// with five.
							if (line.IndexOf(' ', 0) == 0)
							{
								char[] chars = line.ToCharArray();
								for (int i = 0; chars.Length > i && chars[i] == ' '; i++)
								{
									chars[i] = '\xA0';
								}
								line = new string(chars);
							}

							line = EscapeString(line);
						}

						line = "<p class=\"SmartFormatsPlainText\"><span>" + line + "</span></p>";

						rw.WriteLine(line);
					}
					reader.Close();
				}
				WriteEpilog(rw);
				// Flush pushes the buffered text into the MemoryStream before it is wrapped.
				rw.Flush();

				conv_data = ConvData.CreateFromStream(ms);
			}
			catch (IOException)
			{
				// Only IOException is caught; any other exception reaches the caller.
				conv_data = null;
			}
			return conv_data;
		}

		#endregion

		#region private methods
		private string EscapeString(string line)
		{
			// & is replaced first, so the &lt; and &gt; entities added next are not escaped a
			// second time.
			return line.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		private void WriteProlog(StreamWriter rw)
		{
			rw.WriteLine("<html><head>");
			rw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset="+Encoding.UTF8.WebName+"\">");
			rw.WriteLine("<meta name=\"Generator\" content=\"Zaltenor SmartFormats Lib\">");
			rw.WriteLine("<title>SmartFormats TXT to HTML</title>");
			rw.WriteLine("<style type=\"text/css\">");
			rw.WriteLine("p.SmartFormatsPlainText");
			rw.WriteLine("{ margin: 0; font-size: 10.0pt; font-family: sans-serif; line-height: normal; text-autospace: none; word-wrap: break-word; }");
			rw.WriteLine("span.SmartFormatsPlainText");
			rw.WriteLine("{ font-size: 10.0pt; font-family: sans-serif; word-wrap: break-word; } ");
			rw.WriteLine("pre { white-space: pre-wrap; white-space: -moz-pre-wrap; word-wrap: break-word; }");
			rw.WriteLine("</style></head><body><div>");
		}

		private void WriteEpilog(StreamWriter rw)
		{
			rw.WriteLine("</div></body></html>");
		}
		#endregion
	}
}
