using System;
using System.Threading;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
	public class GlobalLocker: IDisposable
	{
		private static string _mutex_name = "__global" + Application.ProductName + "_F6BC6777-0041-4918-8D10-86949F966580__";

		private Mutex _mutex;

		public GlobalLocker()
		{
			bool created;
			_mutex = new Mutex(false, _mutex_name, out created);
			// Blocks until no other holder of this named mutex, keyed by product name, remains;
			// Dispose releases it.
			_mutex.WaitOne();
		}

		~GlobalLocker()
		{
			// The finalizer thread does not own the mutex, so it only closes the handle.
			if (_mutex != null)
				_mutex.Close();
		}

		public void Dispose()
		{
			if (_mutex != null)
			{
				_mutex.ReleaseMutex();
				_mutex.Close();
				_mutex = null;
			}
		}
	}
}
