/*
 * Carries a severity level and a "needs to be shown" flag on exceptions. The four subclasses
 * InfoException, WarningException, ErrorException and CriticalException each fix the level through
 * their constructors. Show hands the exception to Tracer.TraceException with true.
 * IsThisCommonException tests any exception against this hierarchy, and ExceptionEventArgs wraps
 * an exception so it can be passed through events.
 */
using System;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
	/// <summary>
	/// Represent common kind of exception.
	/// Contains additional information about exception point.
	/// </summary>
	public class CommonException : Exception
	{
	    /// <summary>
	    /// Starts as true, so every constructor except the four-argument one leaves the exception
	    /// displayable; only that constructor or the NeedToShow setter can turn it off.
	    /// </summary>
	    private bool _need_to_show = true;
	    /// <summary>
	    /// Error is the default, so the single-string constructor produces an Error-level
	    /// exception.
	    /// </summary>
	    private ErrorLevel _level = ErrorLevel.Error;

        public CommonException(string message) : base(message) { }
        /// <summary>
        /// Sets only the level; NeedToShow stays true.
        /// </summary>
        public CommonException(string message, ErrorLevel level) : base(message) { _level = level;}
        public CommonException(string message, ErrorLevel level, Exception innerException)
            : base(message, innerException) { _level = level;}
        public CommonException(string message, ErrorLevel level, Exception innerException, bool show)
            : base(message, innerException) { _level = level; _need_to_show = show;}
	
	
        public bool NeedToShow
        {
            get { return _need_to_show; }
            set { _need_to_show = value; }
        }
        public ErrorLevel Level { get { return _level; } }
        
        /// <summary>
        /// Passes true to the tracer. SetAssociation in VistaFileAssociation calls the same tracer
        /// with false and an explicit level instead.
        /// </summary>
        public void Show()
        {
            Tracer.TraceException(this, true);
        }

        public override string ToString() { return base.ToString(); }
        /// <summary>
        /// Return true if e is instance of the CommonException class
        /// </summary>
        public static bool IsThisCommonException(Exception e)
        {
            bool isthis = false;
            // Walks from the runtime type up through BaseType until it reaches null, which comes
            // after Object. For a WarningException the walk visits WarningException, then
            // CommonException, and stops with true. e must not be null, because e.GetType() is
            // called first.
            for (Type type = e.GetType(); null != type; type = type.BaseType)
                if (typeof(CommonException) == type)
                {
                    isthis = true;
                    break;
                }
            return isthis;
        }
	}
    /// <summary>
    /// This subclass and the three below it differ only in the ErrorLevel they pass to the base
    /// constructor.
    /// </summary>
    public class InfoException : CommonException
    {
        public InfoException(string message) : base(message, ErrorLevel.Info) { }
        public InfoException(string message, Exception innerException) : base(message, ErrorLevel.Info, innerException) { }
        public InfoException(string message, Exception innerException, bool show) : base(message, ErrorLevel.Info, innerException, show) { }
    }
    public class WarningException : CommonException
    {
        public WarningException(string message) : base(message, ErrorLevel.Warning) { }
        public WarningException(string message, Exception innerException) : base(message, ErrorLevel.Warning, innerException) { }
        public WarningException(string message, Exception innerException, bool show) : base(message, ErrorLevel.Warning, innerException, show) { }
    }
    public class ErrorException : CommonException
    {
        public ErrorException(string message) : base(message, ErrorLevel.Error) { }
        public ErrorException(string message, Exception innerException) : base(message, ErrorLevel.Error, innerException) { }
        public ErrorException(string message, Exception innerException, bool show) : base(message, ErrorLevel.Error, innerException, show) { }
    }
    public class CriticalException : CommonException
    {
        public CriticalException(string message) : base(message, ErrorLevel.Critical) { }
        public CriticalException(string message, Exception innerException) : base(message, ErrorLevel.Critical, innerException) { }
        public CriticalException(string message, Exception innerException, bool show) : base(message, ErrorLevel.Critical, innerException, show) { }
    }

    /// <summary>
    /// Can hold any Exception, not only a CommonException.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        private Exception _exception;
        public ExceptionEventArgs(Exception e)
        {
            _exception = e;
        }

        public Exception Exception { get { return _exception; } }
    }
}
