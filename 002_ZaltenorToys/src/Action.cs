/*
 * Action wraps one unit of work with a title, images, a shortcut, progress, cancellation and error
 * state. Run picks the path. An action already started returns at once. An OnlySingle action is
 * queued through ActionManager.AddSingle while another action is current. An Asynchronous action
 * starts a BackgroundWorker that calls _Run. Otherwise _Run executes inline. _Run registers with
 * ActionManager, calls DoWork (by default raising EventDoWork), stores any failure, then reports
 * and unregisters. Once _bgwork exists, those notifications go through the shared static _notifier
 * instead of being called directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Zaltenor.Toys
{
	public class Action
	{
		/// <summary>
		/// Copied into _reportTimeout by each new instance's initializer, so changing it affects
		/// only actions constructed afterwards.
		/// </summary>
		public static TimeSpan DefaultReportTimeout = TimeSpan.FromMilliseconds(1000);

		public event EventHandler<ActionEventArgs> EventReportProgress;
		public event EventHandler<ActionEventArgs> EventDoWork;
		public event EventHandler<ActionEventArgs> EventException;

		string _title = "";
		string _description = "";
		Shortcut _shortcut;
		bool _canbe_canceled;
		bool _only_single;
		bool _async;
		Image _image;
		Image _large_image;

		ProgressStatus _progress = new ProgressStatus();

		private Exception _exception;
		object _exception_lock = new object();

		AutoResetEvent _notify = new AutoResetEvent(false);
		ManualResetEvent _canceled = new ManualResetEvent(false);
		/// <summary>
		/// Set on entry to _Run and reset in its finally block, so Started is true only while the
		/// work runs.
		/// </summary>
		ManualResetEvent _started = new ManualResetEvent(false);

		BackgroundWorker _bgwork;

		Stopwatch _report_sw = new Stopwatch();
		TimeSpan _reportTimeout = DefaultReportTimeout;

		public Action()
		{
			_Init("Unnamad", "", null, null);
		}

		public Action(string title)
		{
			_Init(title, "", null, null);
		}

		public Action(string title, string description)
		{
			_Init(title, description, null, null);
		}

		~Action()
		{
		}

		public bool Started
		{
			get
			{
				// A zero timeout polls the event without blocking.
				return _started.WaitOne(0, false);
			}
		}

		public bool Canceled
		{
			get
			{
				return _canceled.WaitOne(0, false);
			}

			set
			{
				// Assigning false is ignored, so once set, Canceled stays true for the life of the
				// object, including any later run.
				if(value)
					_canceled.Set();
			}
		}

		public bool CanBeCanceled
		{
			get
			{
				return _canbe_canceled;
			}

			protected set
			{
				_canbe_canceled = value;
			}
		}

		public bool OnlySingle
		{
			get
			{
				return _only_single;
			}

			protected set
			{
				_only_single = value;
			}
		}

		public bool Asynchronous
		{
			get
			{
				return _async;
			}

			set
			{
				_async = value;
			}
		}

		public Exception Exception
		{
			get
			{
				lock(_exception_lock)
				{
					return _exception;
				}
			}

			private set
			{
				lock(_exception_lock)
				{
					_exception = value;
				}
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}

			protected set
			{
				_description = value;
			}
		}

		public Image Image
		{
			get
			{
				// The 16x16 image is derived lazily from the large one and cached. Each setter
				// clears the other field so it is rebuilt from the new picture.
				if(_image == null && _large_image != null)
				{
					_image = ImageHelper.AdaptToSize(_large_image, 16, 16);
				}
				return _image;
			}

			protected set
			{
				_image = value;
				_large_image = null;
			}
		}

		public Image LargeImage
		{
			get
			{
				if(_large_image == null && _image != null)
				{
					_large_image = ImageHelper.AdaptToSize(_image, 32, 32);
				}
				return _large_image;
			}

			protected set
			{
				_large_image = value;
				_image = null;
			}
		}

		public Shortcut Shortcut
		{
			get
			{
				return _shortcut;
			}

			protected set
			{
				_shortcut = value;
			}
		}

		public ProgressStatus Progress
		{
			get
			{
				return _progress;
			}
		}

		// Summary:
		//     Returns flag whether is need to report to user
		public bool NeedToReport
		{
			get
			{
				// The stopwatch restarts on every ReportProgress. With the 1000 ms default, 1.2 s
				// after the last report this is true.
				return _report_sw.Elapsed >= _reportTimeout;
			}
		}

		// Summary:
		//     Returns or sets timeout for report time (if 1 sec - is need to report to user)
		// Remarks: 
		//     Default value is stored in TimeSpan.FromMilliseconds(1000), but you can change this
		public TimeSpan ReportTimeout
		{
			get
			{
				return _reportTimeout;
			}
			set
			{
				_reportTimeout = value;
			}
		}

		protected bool ReportProgress()
		{
			// Restarting before notifying makes NeedToReport measure from this report.
			_report_sw.Reset();
			_report_sw.Start();

			if(_bgwork == null)
				_NotifyReport(null);
			else
				_notifier.Notify(new SafeNoytifierFunc(_NotifyReport), null);

			// Returns false once canceled so a DoWork loop can stop.
			return !Canceled;
		}

		protected bool ReportProgressIfNeeded()
		{
			if(!NeedToReport)
				return true;
			return ReportProgress();
		}

		/// <summary>
		/// Blocks up to the given time and returns true early if the action is canceled, which
		/// makes it usable as a cancellable sleep.
		/// </summary>
		protected bool WaitCancel(int milliseconds)
		{
			return _canceled.WaitOne(milliseconds);
		}

		public void Run()
		{
			if(Started)
				return;
			if(OnlySingle)
			{
				if(ActionManager.CurrentAction == null)
					_Run();
				else
				{
					// Cleared before queueing, so a later Run on this instance takes the
					// non-single branch.
					OnlySingle = false;
					ActionManager.AddSingle(this);
				}
			}
			else
			{
				if(Asynchronous)
					_RunAsync();
				else
					_Run();
			}
		}

		void _NotifyAdd(object o)
		{
			ActionManager.Add(this);
		}

		void _NotifyDel(object o)
		{
			ActionManager.Del(this);
		}

		void _NotifyReport(object o)
		{
			// A stored exception takes precedence over progress. In the synchronous path, the
			// final report from _Run comes after _started.Reset, so it raises no progress event.
			if(Exception != null)
				_CoverException(Exception);
			else
				if(EventReportProgress != null && Started)
					EventReportProgress(this, new ActionEventArgs(this));
		}

		internal void _RunAsync()
		{
			// Each call creates a new worker. A non-null _bgwork switches every later notification
			// to _notifier.
			_bgwork = new BackgroundWorker();
			_bgwork.DoWork += new DoWorkEventHandler(_BackgroundWorker_DoWork);
			_bgwork.RunWorkerAsync(this);
		}

		void _Run()
		{
			// Checked again because _RunAsync reaches here from the worker without going through
			// Run's check.
			if(Started)
				return;
			_started.Set();
			// Clears the previous run's error so a rerun reports only its own.
			Exception = null;
			_report_sw.Start();
			if(_bgwork == null)
				_NotifyAdd(null);
			else
				_notifier.Notify(new SafeNoytifierFunc(_NotifyAdd), null);
			// A CancelException ends the work without recording an error. Any other exception is
			// stored and surfaced by the final report.
			try
			{
				DoWork();
			}
			catch(CancelException)
			{
			}
			catch(Exception e)
			{
				Exception = e;
			}
			finally
			{
				// Marks progress complete however DoWork ended.
				_progress.Step = _progress.Total;
				_notify.Set();
				_report_sw.Stop();

				_started.Reset();
				// Failures in notification or handlers are swallowed so the finally block always
				// completes.
				try
				{
					if(_bgwork == null)
						_NotifyReport(null);
					else
						_notifier.Notify(new SafeNoytifierFunc(_NotifyReport), null);

					if(_bgwork == null)
						_NotifyDel(null);
					else
						_notifier.Notify(new SafeNoytifierFunc(_NotifyDel), null);
				}
				catch
				{ }
			}
		}

		protected virtual void DoWork()
		{
			if(EventDoWork != null)
				EventDoWork(this, new ActionEventArgs(this));
		}

		void _CoverException(Exception e)
		{
			// Handlers receive only the action and read the error through its Exception property.
			if(EventException != null)
			{
				EventException(this, new ActionEventArgs(this));
			}
			else
			{
				Tracer.TraceException(e);
			}
		}

		void _BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			_Run();
		}

		void _Init(string title, string description, Image image, Image large_image)
		{
			Tracer.TraceDebug(GetType().ToString());

			_title = title;
			_description = description;
			_image = image;
			_large_image = large_image;
		}

		static SafeNoytifier _notifier = new SafeNoytifier();
	}
}
