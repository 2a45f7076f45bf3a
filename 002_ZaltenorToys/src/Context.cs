/*
 * Holds process-wide state for a Windows Forms program: the design and console mode flags, the
 * main form, exit codes and error-report settings. Init is meant to run at startup. It clears
 * design mode, optionally hooks the UI-thread and app-domain exception events, and calls
 * LocalizerContext.Init. UI-thread exceptions are only traced. An unhandled app-domain exception
 * is traced, NotifyBox.ShowCritical is called, and the process exits with
 * ExitCode_UnhandledException.
 */
using System;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
	public static class Context
	{
		public static bool DesignMode { get { return _designMode; } }
		private static bool _consoleMode = false;

		public static bool ConsoleMode { get { return _consoleMode; } set {_consoleMode = value; } }

		public static int ExitCode_Ok = 0;
		public static int ExitCode_CriticalException = 100;
		public static int ExitCode_UnhandledException = 101;

		static bool _designMode = true;
		static Form _mainForm = null;
		public static Form MainForm
		{
			get { return _mainForm; }
			set 
			{
				// Assigning a non-null form switches console mode off, while assigning null leaves
				// ConsoleMode unchanged.
				_mainForm = value;

				if (_mainForm != null)
					ConsoleMode = false;
			}
		}

		public static string AssemblyCopyright
		{
			get
			{
				object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
				
				if (attrs.Length == 0)
					return "";
				
				return ((System.Reflection.AssemblyCopyrightAttribute)attrs[0]).Copyright;
			}
		}

		public static string ErrorReportSubject = Application.ProductName + " Incident Report!!!";
		public static string ErrorSupportEmails = "<errorreports@vendor.example>";
		
		public static void Init()
		{
			Init(true);
		}

		public static void Init(bool cover_exceptions)
		{
			_designMode = false;

			if (cover_exceptions)
			{
				Application.ThreadException += _Application_ThreadException;
				AppDomain.CurrentDomain.UnhandledException += _CurrentDomain_UnhandledException;
			}

			LocalizerContext.Init();
		}

		public static void ReleaseAllReferences()
		{
			// Collect, wait, then collect again: the second pass reclaims objects that only became
			// unreachable after their finalizers ran.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		public static void Yield()
		{
			// It's bad: need DoEvents there, otherwise - deadlock
			Application.DoEvents();
		}

		private static void _Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			Tracer.TraceException(e.Exception);
		}

		private static void _CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Tracer.TraceLine(e.ExceptionObject.ToString());

			NotifyBox.ShowCritical();

			Environment.Exit(ExitCode_UnhandledException);
		}

	}
}
