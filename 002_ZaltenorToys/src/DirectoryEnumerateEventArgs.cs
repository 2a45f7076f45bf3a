using System;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Arguments of DirectoryEnumerator.EnumetareStep; setting Cancel ends the whole walk.
    /// </summary>
    public class DirectoryEnumerateEventArgs : EventArgs
    {
        DirectoryEnumerator _enumerator;
        bool _cancel;

        public DirectoryEnumerateEventArgs(DirectoryEnumerator enumerator) { _enumerator = enumerator; }

        public DirectoryEnumerator Enumerator { get { return _enumerator; } }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }
}
