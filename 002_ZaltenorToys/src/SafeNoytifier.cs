using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Allow to call CrossThreadOperation syncroniously!
    /// It need to create thred safe GUI operations when delegate based or safeinvoke based GUI operations are not allowed.
    /// Some kind of audomat.
    /// </summary>
    /// <remarks>
    /// If main GUI thread is in idle state it can call handler.
    /// Thred safe is synchroniously with main GUI thread.
    /// The SafeNotiifer's EventNotify functions while called by main GUI thread only.
    /// </remarks>
    public class SafeNoytifier : IDisposable
    {
        /// <summary>
        /// A FIFO queue filled from any thread and drained on the UI thread, guarded by _lock.
        /// </summary>
        private List<SafeNoytifierArgs> _queue;
        private object _lock;
        public event EventHandler<SafeNoytifierArgs> EventNotify;

        public SafeNoytifier()
        {
            _lock = new object();
            _queue = new List<SafeNoytifierArgs>();
            // Subscribing in the constructor ties this instance to the thread that builds it; Idle
            // fires for the message loop of that thread only.
            Application.Idle += new EventHandler(_Application_Idle);
        }

        /// <summary>
        /// Call external handler syncronously with main GUI thread only when GUI thread is in idle state.
        /// </summary>
        public void Notify() { Notify(new SafeNoytifierArgs(null, null)); }
        /// <summary>
        /// Call external handler syncronously with main GUI thread only when GUI thread is in idle state.
        /// </summary>
        public void Notify(object value) { Notify(new SafeNoytifierArgs(null, value)); }
        /// <summary>
        /// Call external handler or func syncronously with main GUI thread only when GUI thread is in idle state.
        /// </summary>
        public void Notify(SafeNoytifierFunc func, object value) { Notify(new SafeNoytifierArgs(func, value)); }
        /// <summary>
        /// Call external handler syncronously with main GUI thread only when GUI thread is in idle state.
        /// </summary>
        public void Notify(SafeNoytifierFunc func) { Notify(new SafeNoytifierArgs(func, null)); }
        public void Notify(SafeNoytifierArgs args)
        {
            lock (_lock)
            {
                _queue.Add(args);
            }
        }

        /// <summary>
        /// Removes from the front so items run in the order they were queued; returns null when the
        /// queue is empty.
        /// </summary>
        internal SafeNoytifierArgs Pop()
        {
            SafeNoytifierArgs args = null;
            lock (_lock)
            {
                if (_queue.Count > 0)
                {
                    args = _queue[0];
                    // RemoveAt(0) shifts the whole list, so cost grows with the number of waiting
                    // items.
                    _queue.RemoveAt(0);
                }
            }
            return args;
        }

        /// <summary>
        /// Handles at most one item per Idle event, so a long queue is spread across several idle
        /// passes.
        /// </summary>
        internal void _Application_Idle(object sender, EventArgs e)
        {
            SafeNoytifierArgs args = Pop();
            if (null != args)
            {
                // A handler that sets Handled keeps Function from running; if no handler is
                // attached, Function always runs.
                if (null != EventNotify && !args.Handled) EventNotify(null, args);
                if (null != args.Function && !args.Handled) args.Function(args.Value);
            }
        }

        public void Dispose()
        {
            // A new delegate over the same instance method compares equal, so this removes the
            // subscription made in the constructor. Without it, Application.Idle keeps the
            // instance alive.
            Application.Idle -= new EventHandler(_Application_Idle);
        }
    }


    /// <summary>
    /// There is two kind of handler. 
    /// Delegate SafeNoytifierFunc orand import event .EventNotify method
    /// </summary>
    public class SafeNoytifierArgs : EventArgs
    {
        private SafeNoytifierFunc _func;
        private object _value;
        private bool _handled;
        
        public SafeNoytifierArgs() { }
        public SafeNoytifierArgs(SafeNoytifierFunc func, object value) { _func = func; _value = value; }
        public SafeNoytifierFunc Function { get { return _func; } }
        public object Value { get { return _value; } }
        /// <summary>
        /// If EventNotify, then
        /// set Hanled = true when EventNotify method is call directly.
        /// EventNotify method syncronize with gui thread.
        /// Other threads are blocked while EventNotify handler is in progress.
        /// If Handled is false then could( not syq) need to call Function too.
        /// </summary>
        public bool Handled { get { return _handled; } set { _handled = value; } }
    }
}
