/*
 * Renders an HTML document to a BMP image with the EvoPdf HtmlToImageConverter. Convert makes sure
 * the HTML is on disk, writing in-memory data to a temp file that is held until the conversion
 * returns. It then reads the Width property into minWidth, and ConvertHTMLToBitmap does the
 * rendering, retrying after a failure.
 */
using Zaltenor.Toys;
using System;

namespace Zaltenor.SmartFormats.Converters
{
  internal class Html2Bmp : BaseConverter
  {   
	/// <summary>
	/// Viewer width in pixels. It starts at 800 and is replaced by a positive Width property value
	/// on each Convert, so a later Convert with an invalid Width keeps the last width used.
	/// </summary>
	int minWidth = 800;

    public Html2Bmp() :
      base()
    {
      Properties.Add("Width", new Property(minWidth, "Width in pixels, set it as you prefer to view on screen"));
    }

    public override IConvData Convert(IConvData data, DateTime maxExportTime)
    {
      string fileName = string.Empty;
      IConvData holdedFile = null;
      if ((data.Status & ConvDataState.File) == 0)
      {
        fileName = GetTmpFileName("html");
        string path = Properties.GetPropertyValue("Path");
        if (!string.IsNullOrEmpty(path))
          fileName = System.IO.Path.Combine(path, System.IO.Path.GetFileName(fileName));

        data.Save(fileName);
        holdedFile = ConvData.HoldFile(fileName);
      }
      else
        fileName = data.FileName;

	    int w = 0;
	    if(int.TryParse(Properties["Width"].Value, out w) && w>0){
		    minWidth = w;
	    }


      try
      {
        return ConvertHTMLToBitmap(fileName, 1);
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        if (holdedFile != null)
          holdedFile.Dispose();
      }
    }

    static object convertHTMLToBitmapLocker = new object();

    /// <summary>
    /// Tries at most three times: a failure on iteration 1 calls iteration 2, and so on. Iteration
    /// 4 returns null, so Convert can return null instead of throwing.
    /// </summary>
    private IConvData ConvertHTMLToBitmap(string tmpName, int iteration)
    {
      if (iteration > 3)
        return null;
      try
      {
        EvoPdf.HtmlToImageConverter cv = new EvoPdf.HtmlToImageConverter();
        cv.LicenseKey = "YOUR-EVOPDF-LICENSE-KEY";
        cv.HtmlViewerWidth = minWidth;

        if (!string.IsNullOrEmpty(Factory.PdfProxyHost) && Factory.PdfProxyPort > 0 && Factory.PdfProxyPort <= 65535)
        {
          cv.ProxyOptions.Type = EvoPdf.NetworkProxyType.Http;
          cv.ProxyOptions.HostName = Factory.PdfProxyHost;
          cv.ProxyOptions.PortNumber = Factory.PdfProxyPort;
          if (!string.IsNullOrEmpty(Factory.PdfProxyUser))
            cv.ProxyOptions.Username = Factory.PdfProxyUser;
          if (!string.IsNullOrEmpty(Factory.PdfProxyPassword))
            cv.ProxyOptions.Password = Factory.PdfProxyPassword;
        }

        string outFile = GetTmpFileName("bmp");

        // The static lock makes every instance in the process run the converter call one at a
        // time.
        lock (convertHTMLToBitmapLocker)
        {
          cv.ConvertHtmlFileToFile(tmpName, System.Drawing.Imaging.ImageFormat.Bmp, outFile);
        }

        return Zaltenor.SmartFormats.ConvData.CreateFromFile(outFile, "");
      }
      catch
      {
        return ConvertHTMLToBitmap(tmpName, iteration + 1); /* should run again */
      }
    }
  }
}
