/*
 * Formats log messages with a per-instance name prefix and forwards them to static events, one per
 * severity. Subscribers decide where the text goes, and with no subscriber a message is dropped.
 * Exceptions are flattened to text, with inner exceptions included by recursion. When bounds is
 * on, the constructor, Dispose and the finalizer each log a fixed message, and Dispose suppresses
 * finalization so only one closing message is written.
 */
using System;
using System.Text;
using System.Windows.Forms;
using log4net.Config;
using log4net;

namespace Zaltenor.Toys{
  public class Log : IDisposable{
    public delegate void LogDelegate(string message);

    /// <summary>
    /// Static events are shared by every Log instance, so one subscription receives messages from
    /// all of them.
    /// </summary>
    public static event LogDelegate LogErrorEvent;

    public static event LogDelegate LogWarningEvent;
    
    public static event LogDelegate LogInformationEvent;
    
    private bool   bounds;
    private string name;
    
    /// <summary>
    /// The result is the instance name, then the bl.bo.BO() string, then the message.
    /// </summary>
    private string CorrectMessagePreffix(string message)
    {
	    return name + bl.bo.BO() + message;
    }


    /// <summary>
    /// Bounds defaults to true, so this constructor logs the opening message.
    /// </summary>
    public Log(string name) : this(name, true){
    }
    
    public Log(string name, bool bounds){
      this.name   = name;
      this.bounds = bounds;
      if(this.bounds){
        Info(bl.bo.BX());
      }
    }
		
    ~Log(){
      if(bounds){
        Info(bl.bo.Bx());
      }
    }
    
    public void Info(string message){
      Info(message, null);
    }

    public void Info(string message, Exception e){
      // Without subscribers the message is neither formatted nor delivered.
      if(LogInformationEvent != null){
        LogInformationEvent(MessageExceptionToString(message, e));
      }
    }
    
    public void Warning(string message){
      Warning(message, null);
    }
    public void Warning(string message, Exception e){
      if(LogWarningEvent != null){
        LogWarningEvent(MessageExceptionToString(message, e));
      }
    }

    public void Error(string message){
      Error(message, null);
    }

    public void Error(string message, Exception e){
      if(LogErrorEvent != null){
        LogErrorEvent(MessageExceptionToString(message, e));
      }
    }

    public string MessageExceptionToString(string message, Exception e){
      StringBuilder builder = new StringBuilder();
      builder.Append(CorrectMessagePreffix(message));
      if(e != null){
        builder.Append(Environment.NewLine);
        builder.Append(ExceptionToString(e));
      }
      return builder.ToString();
    }
    
    /// <summary>
    /// Each non-null field adds one line, and an inner exception adds an extra newline before its
    /// own block, so a chain of three exceptions gives three blocks.
    /// </summary>
    public static string ExceptionToString(Exception e){
      StringBuilder builder = new StringBuilder();
      if(e != null){
        builder.Append(AppendStringArg(e.Message));
        builder.Append(AppendStringArg(e.Source));
        builder.Append(AppendStringArg(e.HelpLink));
        builder.Append(AppendStringArg(e.StackTrace));
        if(e.InnerException != null){
          builder.Append(Environment.NewLine + ExceptionToString(e.InnerException));
        }
      }
      return builder.ToString();
    }

    public static string AppendStringArg(string arg){
      // A null field contributes bl.bo.A() instead of a line.
      string res = bl.bo.A();
      if(arg != null){res = arg + Environment.NewLine;}
      return res;
    }

    public void Dispose(){
      if(bounds){
        Info(bl.bo.BY());
      }
      // Once Dispose has run the finalizer is skipped, so the closing message is not logged twice.
      GC.SuppressFinalize(this);
    }
  }
}
