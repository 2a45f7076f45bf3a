/*
 * Keeps a process-wide trace log in memory, capped at LogMaxLen lines, and appends each line to
 * LogFile once one is set. The header is built once, at type initialization, from time, culture
 * and reflected properties of Application, SystemInformation and Environment. TraceException logs
 * an exception and then reports it through NotifyBox or the console, depending on
 * Context.ConsoleMode. At Critical level it ends the process. The overloads only choose the show
 * flag and level, falling back to CommonException values when they are available.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace Zaltenor.Toys
{
    public static class Tracer
    {
        /// <summary>
        /// Built at static initialization, so its timestamps record when Tracer was first touched,
        /// not when a log file is set.
        /// </summary>
        private static string _header = _InitHeader();
        private static List<string> _log = new List<string>();
        private static int _log_max_len = 1000;
        /// <summary>
        /// While this is null or empty, lines are kept only in memory.
        /// </summary>
        private static string _log_file = null;
        private static string _last_line = string.Empty;

        public static int LogMaxLen
        {
            get
            {
                return _log_max_len;
            }
            set
            {
                _log_max_len = value;
            }
        }

        public static string LastLine
        {
            get
            {
                return _last_line;
            }
        }

        /// <summary>
        /// Write trace line in to the log with removing previous elements if neccessary.
        /// </summary>
        /// <param name="text">Line Text</param>
        public static void TraceLine(string text)
        {
            _log.Add(text);
            // Trims the oldest lines down to the cap: with 1000 stored and the cap lowered to 10,
            // the next add removes 991 lines. With a cap of 0, each line is dropped right after
            // being added, yet LastLine and the file still receive it.
            if (_log.Count > _log_max_len)
            {
                _log.RemoveRange(0, _log.Count - _log_max_len);
            }
            _last_line = text;
            // The file gets every line regardless of in-memory trimming.
            _WriteFile(text);
        }

        public static void TraceDebug()
        {
            // Frame 0 is the three-argument overload and frame 1 is this overload, so skipping 1
            // extra frame names the method that called TraceDebug().
            TraceDebug(null, 1);
        }

        public static void TraceDebug(string text)
        {
            TraceDebug(text, 1);
        }

        public static void TraceDebug(string text, int skipFrames)
        {
            try
            {
                string temp = "";
                StackFrame sf = new StackFrame(1 + skipFrames, true);
                // Produces "Type.Method: text", or just "Type.Method" without text. Any failure
                // during the stack lookup is swallowed and the line is silently dropped.
                temp += sf.GetMethod().ReflectedType.Name + "." + sf.GetMethod().Name;
                if (!String.IsNullOrEmpty(text))
                {
                    temp += ": ";
                }
                TraceLine(temp + text);
            }
            catch { }
        }

        public static void TraceException(Exception e)
        {
            if (CommonException.IsThisCommonException(e))
            {
               CommonException commonException = e as CommonException;
                TraceException(e, commonException.NeedToShow, commonException.Level);
            }
            else
            {
                // A non-CommonException passed to this overload is treated as Critical, which
                // terminates the process.
                TraceException(e, true, ErrorLevel.Critical);
            }
        }

        public static void TraceException(Exception e, ErrorLevel level)
        {
            if (CommonException.IsThisCommonException(e))
            {
                CommonException commonException = e as CommonException;
                // The explicit level overrides the exception's own level, while its NeedToShow
                // flag is kept.
                TraceException(e, commonException.NeedToShow, level);
            }
            else
            {
                TraceException(e, true, level);
            }
        }

        public static void TraceException(Exception e, bool show)
        {
            if (CommonException.IsThisCommonException(e))
            {
                CommonException commonException = e as CommonException;
                // The explicit show flag overrides NeedToShow, while the exception's own level is
                // kept.
                TraceException(e, show, commonException.Level);
            }
            else
            {
                TraceException(e, show, ErrorLevel.Critical);
            }
        }

        public static void TraceException(CommonException e)
        {
            TraceException(e, e.NeedToShow, e.Level);
        }

        /// <summary>
        /// Write exception info to the log, show it and exit application on critical level
        /// </summary>
        /// <param name="e">Exception</param>
        public static void TraceException(Exception e, bool show, ErrorLevel level)
        {
            // Logged before any display, so the log file holds the exception even when the process
            // exits below.
            TraceLine(e.ToString());

            // Critical ignores the show flag: it always reports the error and then exits with
            // Context.ExitCode_CriticalException.
            if (ErrorLevel.Critical == level)
            {
                if (!Context.ConsoleMode)
                {
                    NotifyBox.ShowCritical();
                }
                else
                {
                    Console.WriteLine(e.Message);
                }
                Environment.Exit(Context.ExitCode_CriticalException);
            }
            else if(show)
            {
                if (!Context.ConsoleMode)
                {
                    switch (level)
                    {
                        case ErrorLevel.Info:
                            NotifyBox.ShowInfo(e.Message);
                            break;
                        case ErrorLevel.Warning:
                            NotifyBox.ShowWarning(e.Message);
                            break;
                        case ErrorLevel.Error:
                        // Any level other than Info or Warning is shown as an error.
                        default:
                            NotifyBox.ShowError(e.Message);
                            break;
                    }
                }
                else
                {
                    // Console output is prefixed by level, e.g. a Warning with message "disk full"
                    // prints "Warning: disk full".
                    string temp = "";

                    switch (level)
                    {
                        case ErrorLevel.Info:
                            temp += "Information: ";
                            temp += e.Message;
                            break;
                        case ErrorLevel.Warning:
                            temp += "Warning: ";
                            temp += e.Message;
                            break;
                        case ErrorLevel.Error:
                        default:
                            temp += "Error: ";
                            temp += e.Message;
                            break;
                    };

                    Console.WriteLine(temp);
                }
            }
        }

        /// <summary>
        /// Log header
        /// </summary>
        public static string LogHeader
        {
            get
            {
                return _header;
            }
            set
            {
                // A replaced header affects Log and any header written when a file is first
                // assigned later.
                _header = value;
            }
        }

        /// <summary>
        /// Log body
        /// </summary>
        public static string LogBody
        {
            get
            {
                string result = "";

                foreach (string item in _log)
                {
                    result += item;
                    // Lines already ending in "\n" get no extra break, so "a" followed by "b\n"
                    // joins as "a" + Environment.NewLine + "b\n".
                    if (!item.EndsWith("\n"))
                    {
                        result += Environment.NewLine;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Log
        /// </summary>
        public static string Log
        {
            get
            {
                return LogHeader + LogBody;
            }
        }

        /// <summary>
        /// Log file name
        /// </summary>
        public static string LogFile
        {
            set
            {
                string temp = _log_file;
                _log_file = value;
                // The header is written only when going from no file to a file. Switching from one
                // file to another writes no header to the second, and lines traced earlier are
                // never copied into the file.
                if (String.IsNullOrEmpty(temp))
                {
                    _WriteFile(LogHeader);
                }
            }
            get
            {
                return _log_file;
            }
        }

        /// <summary>
        /// Init header
        /// </summary>
        /// <returns>Header text</returns>
        private static string _InitHeader()
        {
            // Header layout: product name and version between rule lines, then the system info,
            // then a dashed separator.
            return ""
                + "==============================================================" + Environment.NewLine
                + Application.ProductName + " " + Application.ProductVersion.ToString() + Environment.NewLine
                + "==============================================================" + Environment.NewLine
                + Environment.NewLine
                + _GenerateSystemInfo() + Environment.NewLine
                + Environment.NewLine
                + "--------------------------------------------------------------" + Environment.NewLine
                + Environment.NewLine;
        }

        /// <summary>
        /// Write text into the log file
        /// </summary>
        /// <param name="text">Text to write</param>
        private static void _WriteFile(string text)
        {
            if (!String.IsNullOrEmpty(_log_file))
            {
                try
                {
                    // Each call opens, appends and closes the file in UTF-16. Every write is
                    // prefixed "> ", including the header, which gets the prefix only before its
                    // first line. Any I/O failure is ignored so tracing never throws.
                    using (FileStream stream = File.Open(_log_file, FileMode.Append, FileAccess.Write))
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode))
                    {
                        writer.WriteLine("> " + text);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Generate system info to log into the journal
        /// </summary>
        /// <returns>System info</returns>
        private static string _GenerateSystemInfo()
        {
            StringBuilder temp = new StringBuilder();

            //Time info
            temp.Append(_GetTimeInfo());

            //Culture info
            temp.Append(_GetCultureInfo());

            temp.Append(Environment.NewLine);

            //Info from Application class
            temp.Append(_GenerateClassPropInfo(typeof(Application)));

            temp.Append(Environment.NewLine);

            //Info from SystemInformation class
            temp.Append(_GenerateClassPropInfo(typeof(SystemInformation)));

            temp.Append(Environment.NewLine);

            //Info from Environment class
            temp.Append(_GenerateClassPropInfo(typeof(Environment)));

            temp.Append(Environment.NewLine);
            return temp.ToString();
        }

        /// <summary>
        /// Get time information
        /// </summary>
        /// <returns>Info about time</returns>
        private static string _GetTimeInfo()
        {
            StringBuilder temp = new StringBuilder();

            temp.Append("Local date / time: ");
            temp.Append(DateTime.Now.ToLongDateString());
            temp.Append(" / ");
            temp.Append(DateTime.Now.ToLongTimeString());

            temp.Append(Environment.NewLine);

            temp.Append("UTC date / time: ");
            // Local time uses the long date and time formats, while UTC uses the short ones.
            temp.Append(DateTime.UtcNow.ToShortDateString());
            temp.Append(" / ");
            temp.Append(DateTime.UtcNow.ToShortTimeString());

            temp.Append(Environment.NewLine);

            return temp.ToString();
        }

        /// <summary>
        /// Get information about current culture
        /// </summary>
        /// <returns>Culture info</returns>
        private static string _GetCultureInfo()
        {
            StringBuilder temp = new StringBuilder();

            // The same culture is written in four forms: its culture code, English, display and
            // native names.
            CultureInfo ci = CultureInfo.CurrentCulture;
            temp.Append("Culture name: ");
            temp.Append(ci.Name);
            temp.Append(" / ");
            temp.Append(ci.EnglishName);
            temp.Append(" / ");
            temp.Append(ci.DisplayName);
            temp.Append(" / ");
            temp.Append(ci.NativeName);

            temp.Append(Environment.NewLine);

            return temp.ToString();
        }

        /// <summary>
        /// Generate class properties report
        /// </summary>
        /// <param name="type">Type of info class</param>
        /// <returns>Info about class</returns>
        private static string _GenerateClassPropInfo(Type type)
        {
            string temp = "";
            try
            {
                temp += "Information from class: " + type.FullName + Environment.NewLine;
                PropertyInfo[] pis = type.GetProperties();
                for (int i = 0; i < pis.Length; i++)
                {
                    // These classes' public properties are static, so the target object is
                    // ignored. Because the catch sits outside the loop, a getter that throws ends
                    // the report and keeps only the lines gathered before it.
                    object val = pis[i].GetValue(SystemInformation.PowerStatus, null);
                    temp = temp + pis[i].Name + ": " + val + Environment.NewLine;
                }
            }
            catch { }
            return temp;
        }
    }
}
