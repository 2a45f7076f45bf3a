using System;
using System.Collections.Generic;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Arguments of the Action events; handlers read the state (progress, exception) from Action.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        Action _action;

        public ActionEventArgs(Action action) { _action = action; }

        public Action Action { get { return _action; } }
    }

    /// <summary>
    /// Keeps the running actions. A single-instance action runs only when no action is current;
    /// otherwise it waits here and runs when the running actions have ended.
    /// </summary>
    public static class ActionManager
    {
        static List<Action> _actions = new List<Action>();
        static Queue<Action> _singles = new Queue<Action>();
        static object _lock = new object();

        /// <summary>
        /// The action that runs now, or null when none does.
        /// </summary>
        public static Action CurrentAction
        {
            get
            {
                lock (_lock)
                {
                    return _actions.Count > 0 ? _actions[_actions.Count - 1] : null;
                }
            }
        }

        public static void Add(Action action)
        {
            lock (_lock)
            {
                if (!_actions.Contains(action))
                    _actions.Add(action);
            }
        }

        public static void Del(Action action)
        {
            Action next = null;
            lock (_lock)
            {
                _actions.Remove(action);
                if (_actions.Count == 0 && _singles.Count > 0)
                    next = _singles.Dequeue();
            }
            if (next != null)
                next.Run();
        }

        /// <summary>
        /// Queues a single-instance action until the current actions end.
        /// </summary>
        public static void AddSingle(Action action)
        {
            lock (_lock)
            {
                _singles.Enqueue(action);
            }
        }
    }
}
