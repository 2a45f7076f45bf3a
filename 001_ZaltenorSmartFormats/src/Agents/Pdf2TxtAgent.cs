/*
 * Registers a PDF-to-text conversion route: it reports its source and target format names and a
 * weight from ConversionWeights, and builds a new PDFToText converter on each Create call.
 */
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
  internal class Pdf2TxtAgent : IAgent
	{
    public string Description
    {
      get
      {
        return "PDF to TXT converter ";
      }
    }

    public string From
    {
      get
      {
        return "pdf";
      }
    }
    
    public string To
    {
      get
      {
        return "txt";
      }
    }


    public int Weight
    {
      get
      {
        return (int)ConversionWeights.DOCUMENT_TO_TEXT;
      }
    }


    public IConverter Create()
    {
      return new PDFToText();
    }
	}
}
