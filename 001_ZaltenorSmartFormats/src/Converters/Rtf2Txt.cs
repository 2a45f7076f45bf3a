/*
 * Loads "test2.rtf" from the working folder into a RichTextBox to get its plain text. It shows
 * that text in a message box and writes it to "output.txt".
 */
using System.IO;
using System.Windows.Forms;

namespace Zaltenor.SmartFormats.Converters
{
	internal class Rtf2Txt 
	{

		static void Test()
		{
			string rtfFilename="test2.rtf";

			// The control strips the RTF markup: the file is set through the Rtf property and read
			// back through Text.
			RichTextBox rtb=new System.Windows.Forms.RichTextBox();
			

			string s=File.ReadAllText(rtfFilename);
			rtb.Rtf =s;
			string txt=rtb.Text;
			
			MessageBox.Show(txt);
			File.WriteAllText("output.txt",txt);

			
		}
		
	}
}
