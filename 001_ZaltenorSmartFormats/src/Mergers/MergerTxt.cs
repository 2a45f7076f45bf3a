using System.Text;
using System.IO;

namespace Zaltenor.SmartFormats.Mergers
{
	/// <summary>
	/// Merger for IConvData with textual content.
	/// Simply places doc2 after doc1
	/// </summary>
	class MergerTxt : MergerBase
	{
		/// <summary>
		/// Blank lines are dropped from both inputs and one empty line is written after each, so
		/// the output ends with a blank line.
		/// </summary>
		public override IConvData Merge(IConvData doc1, IConvData doc2)
		{
			MemoryStream str = new MemoryStream();
			// Input and output both use the system ANSI code page, so text outside it may not
			// round-trip.
			StreamWriter writer = new StreamWriter(str, Encoding.Default);
			IConvData[] dataArray = new IConvData[] { doc1, doc2 };
			foreach (IConvData data in dataArray)
			{
				StreamReader reader = null;
				if ((data.Status & ConvDataState.Stream) != 0)
				{
					//read from input stream, from its start; the caller's stream is left open
					data.Stream.Position = 0;
					reader = new StreamReader(data.Stream, Encoding.Default, true, 1024, true);
				}
				else
				{
					//read from file
					reader = new StreamReader(data.FileName, Encoding.Default);
				}
				using (reader)
				{
					string line = null;
					while ((line = reader.ReadLine()) != null)
					{
						if (!string.IsNullOrEmpty(line))
						{
							writer.WriteLine(line);
						}
					}
					reader.Close();
				}
				writer.WriteLine();
			}
			writer.Flush();
			// The writer is flushed but left open, because closing it would also close the memory
			// stream being returned.
			return ConvData.CreateFromStream(str);
		}
	}
}
