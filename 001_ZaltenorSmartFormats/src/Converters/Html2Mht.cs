using CDO;
using System;
using ADODB;
using System.Text;
using System.Threading;
using System.IO;
using Zaltenor.Toys;
using System.Text.RegularExpressions;
using Zaltenor.SmartFormats.Mergers;

namespace Zaltenor.SmartFormats.Converters
{
  internal class Html2Mht : BaseConverter
	{
    public override IConvData Convert(IConvData data, DateTime maxExportTime)
    { 
      string fileName = string.Empty;
      IConvData holdedFile = null;
      string outFile = string.Empty;
      try
      {
        // Data that is not already in a file is saved to a temp html file, placed in the directory
        // from the Path property when that is set.
        if ((data.Status & ConvDataState.File) == 0)
        {
          fileName = GetTmpFileName("html");
          string path = Properties.GetPropertyValue("Path");
          if (!string.IsNullOrEmpty(path))
              fileName = Path.Combine(path, Path.GetFileName(fileName));

          data.Save(fileName);
          holdedFile = Zaltenor.SmartFormats.ConvData.HoldFile(fileName);
        }
        else
        {
          // The html is rewritten below, so a copy beside the caller's file is used: the caller's
          // file stays as it was, and its relative links still resolve.
          fileName = Path.Combine(Path.GetDirectoryName(data.FileName), Path.GetRandomFileName() + ".html");
          data.Save(fileName);
          holdedFile = Zaltenor.SmartFormats.ConvData.HoldFile(fileName);
        }
      }
      catch (Exception e)
      {
        string errorMessage = "HTML2Mht convert 1";
        Zaltenor.Toys.Tracer.TraceException(e, errorMessage, false, ErrorLevel.HighLevelError);
        throw new Exception(errorMessage, e);
      }

      CDO.IMessage msg = null;
      string url = "";

      Encoding encoding = null;
      MergerHtml merger = null;
      string html = string.Empty;

      try
      {
        msg = new CDO.Message();
        merger = new Zaltenor.SmartFormats.Mergers.MergerHtml();
        html = merger.LoadToStringUsingFileStream(fileName);
      }
      catch (Exception e)
      {
        string errorMessage = "HTML2Mht convert 2";
        Zaltenor.Toys.Tracer.TraceException(e, errorMessage, false, ErrorLevel.HighLevelError);
        throw new Exception(errorMessage, e);
      }

      try
      {
        html = merger.HtmlStripVml(html);

        encoding = merger.DetectHtmlStringEncoding(html);

        // UTF-16 is replaced by UTF-8 for the rewritten file and the CDO charset; other detected
        // encodings are kept as they are.
        if (encoding == Encoding.Unicode)
          encoding = Encoding.UTF8;

        // update html file in contents with new link, using the same encoding
        string pathName = Path.GetDirectoryName(fileName);
        if (!Directory.Exists(pathName))
          Directory.CreateDirectory(pathName);

        File.Delete(fileName);  // since old file might have been encoded with different encoding
        using (StreamWriter sw = new StreamWriter(fileName, false, encoding))
        {
          sw.Write(html);
          sw.Flush();
        }

        url = "file://" + fileName.Replace(@"\", "/");
      }
      catch (Exception e)
      {
        string errorMessage = string.Format("HTML2Mht convert 3. url={0}, tmpName={1}.", url, fileName);
        Zaltenor.Toys.Tracer.TraceException(e, errorMessage, false, ErrorLevel.HighLevelError);
        throw new Exception(errorMessage, e);
      }
     
      try
      {
        // The charset is set here before the body is built and again on the output stream, so both
        // match the encoding used to rewrite the file.
        msg.BodyPart.Charset = encoding.WebName;

        try
        {
          // A false result means the timeout was reached, and Convert returns null, while the
          // finally block still releases the held input file. Any other error from building the
          // body goes to the catch below.
          if (!CreateMHTMLBody(data, maxExportTime, msg, url, CdoMHTMLFlags.cdoSuppressNone, string.Empty, string.Empty))
              return null;
        } catch
        {
            // Singleline mode lets .*? span lines, and the lazy match removes each script element
            // from its opening tag to the nearest closing tag. The rewritten file is loaded again
            // through the same URL; a second failure is not caught here and ends as the stage 5
            // error.
            Regex rx = new Regex(@"(?s)<script.*?(</script>)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            html = rx.Replace(html, ""); // delete <script> elements from source

            // (re)write html file in contents with new link, using the same encoding
            if (File.Exists(fileName))
            {
                File.Delete(fileName);  // since old file might have been encoded with different encoding
            }
            using (StreamWriter sw = new StreamWriter(fileName, false, encoding))
            {
                sw.Write(html);
                sw.Flush();
            }
            
            if (!CreateMHTMLBody(data, maxExportTime, msg, url, CdoMHTMLFlags.cdoSuppressNone, string.Empty, string.Empty))
                return null;
        }

        ADODB.Stream stmContent = msg.GetStream();
        stmContent.Charset = encoding.WebName;

        outFile = GetTmpFileName("mht");
        // The stream is rewound before saving so that the whole message is written out.
        stmContent.Position = 0;
        stmContent.SaveToFile(outFile, SaveOptionsEnum.adSaveCreateOverWrite);
      }
      catch (Exception e)
      {
        string errorMessage = string.Format("HTML2Mht convert 5. url={0}, outName={1}.", url, outFile);
        Zaltenor.Toys.Tracer.TraceException(e, errorMessage, false, ErrorLevel.HighLevelError);
        throw new Exception(errorMessage, e);
      }
      finally
      {
        if (holdedFile != null)
          holdedFile.Dispose();
      }
      return Zaltenor.SmartFormats.ConvData.HoldFile(outFile);
    }


    private bool CreateMHTMLBody(
        IConvData data, DateTime maxExportTime, CDO.IMessage message, string url, CDO.CdoMHTMLFlags flags,
        string userName, string password
    )
    {
        bool result = true;
        try
        {
            // The flags, userName and password parameters are not passed on; fixed values are
            // used.
            // An error on the worker thread is kept and thrown again here, so the caller's fallback
            // runs instead of the process ending.
            Exception error = null;
            Thread t = new Thread(() => { try { message.CreateMHTMLBody(url, CdoMHTMLFlags.cdoSuppressNone, string.Empty, string.Empty); } catch (Exception ex) { error = ex; } });
            t.Start();
            // The wait is the time left until maxExportTime; with 100 ms or less left, the thread
            // is aborted at once without waiting.
            TimeSpan ts = maxExportTime - DateTime.Now;
            if (!(ts.TotalMilliseconds > 100) || !t.Join(ts))
            {
                t.Abort();
                throw new TimeoutException("HTML to MHT timeout");
            }
            if (error != null)
                throw new Exception("CreateMHTMLBody", error);
        }
        catch (TimeoutException e)
        {
            // Only a timeout becomes a false result after tracing; the rethrown worker error and
            // any other exception reach the caller.
            result = false;
            Tracer.TraceException(e, "CreateMHTMLBody timeout", false, ErrorLevel.HighLevelError);
        }
        return result;
    }

  }
}
