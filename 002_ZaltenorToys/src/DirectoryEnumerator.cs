using System;
using System.IO;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Enumerator class
    /// </summary>
    public class DirectoryEnumerator
    {
        /// <summary>
        /// Callback event handler for directory enumerating
        /// </summary>
        public event EventHandler<DirectoryEnumerateEventArgs> EnumetareStep;

        /// <summary>
        /// Callback event handler for exceptions
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ExceptionHappened;

        /// <summary>
        /// True - parse all subdirs of directories, otherwise - don't
        /// </summary>
        internal bool _foldersWithSubfolders = false;

        /// <summary>
        /// Throw eception or continue to enumerate further
        /// </summary>
        internal bool _continueIfExceptions = true;

        /// <summary>
        /// Event arguments
        /// </summary>
        internal DirectoryEnumerateEventArgs _args;

        /// <summary>
        /// Root directory for enumerating
        /// </summary>
        internal string _rootFolder;

        /// <summary>
        /// Current enumerted directory
        /// </summary>
        private string _currFolder = string.Empty;

        /// <summary>
        /// Collection of directories
        /// </summary>
        internal StringCollection _directories = new StringCollection();
        /// <summary>
        /// Collection of files
        /// </summary>
        internal StringCollection _files = new StringCollection();

        /// <summary>
        /// Without a root, the walk starts at the root of the drive that holds the system folder.
        /// </summary>
        public DirectoryEnumerator()
        {
            _rootFolder = Path.GetPathRoot( Environment.GetFolderPath(Environment.SpecialFolder.System));
            _args = new DirectoryEnumerateEventArgs(this);
        }

        public DirectoryEnumerator(string root)
        {
            _rootFolder = root;
            _args = new DirectoryEnumerateEventArgs(this);
        }

        /// <summary>
        /// Gets or sets whether to enumerate sub folders
        /// </summary>
        public bool FoldersWithSubfolders
        {
            get
            {
                return _foldersWithSubfolders;
            }
            set
            {
                _foldersWithSubfolders = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to continue enumerating after exceptions
        /// </summary>
        public bool ContinueIfExceptions
        {
            get
            {
                return _continueIfExceptions;
            }
            set
            {
                _continueIfExceptions = value;
            }
        }

        /// <summary>
        /// Gets or sets directory to enumerate
        /// </summary>
        public string RootFolder
        {
            get
            {
                return _rootFolder;
            }
            set
            {
                _rootFolder = value;
            }
        }

        /// <summary>
        /// Gets currently enumerating folder
        /// </summary>
        public string CurrentFolder
        {
            get
            {
                return _currFolder;
            }
        }

        /// <summary>
        /// Gets directories collection
        /// </summary>
        public StringCollection Directories
        {
            get
            {
                return _directories;
            }
        }

        /// <summary>
        /// Gets files collection
        /// </summary>
        public StringCollection Files
        {
            get
            {
                return _files;
            }
        }

        /// <summary>
        /// Start enumerating
        /// </summary>
        /// <returns>Number of items</returns>
        public long Enumerate(string root)
        {
            _rootFolder = root;
            return Enumerate();
        }

        /// <summary>
        /// Handles shell folder names that are not file paths. Only this one name is recognised;
        /// any other yields 0 without touching the collections.
        /// </summary>
        public static long EnumerateSpecialFolder(string folder, DirectoryEnumerator enumerator)
        {
            long res = 0;

            if (folder == Folders.MyComputer)
            {
                // enumerate drives
                string[] drives = Environment.GetLogicalDrives();
                foreach (string drive in drives)
                {
                    // Every drive adds to the same collections, and they are not cleared between
                    // drives, so the count of the last drive's walk is the total.
                    res = enumerator.Enumerate(drive);
                }
                enumerator.RootFolder = folder;
            }

            return res;
        }

        /// <summary>
        /// Start enumerating
        /// </summary>
        /// <returns>Number of items</returns>
        public long Enumerate()
        {
            // Walks RootFolder and appends to Directories and Files. The count returned includes
            // entries left from earlier calls unless Clear was called.
            long num = 0;
            DirectoryInfo di = null;
            bool diOK = false;

            try
            {
                // DirectoryInfo rejects names such as a shell folder name with ArgumentException,
                // which routes the call to EnumerateSpecialFolder.
                di = new DirectoryInfo(RootFolder);
                diOK = true;
            }
            catch (ArgumentException)
            {
                // Something like "My Computer"
                return EnumerateSpecialFolder(RootFolder, this); 
            }
            catch (Exception e)
            {
                // Logged at Error level without showing, so the process keeps running. With a
                // handler the error is only reported; without one it is rethrown wrapped.
                Tracer.TraceException(e, false, ErrorLevel.Error);

                if (ExceptionHappened != null)
                {
                    ExceptionHappened(this, new ExceptionEventArgs(e));
                }
                else
                {
                    throw new ErrorException(e.Message, e);
                }
            }

            // Reached only when a handler consumed the error above.
            if (!diOK)
            {
                return 0;
            }

            try
            {
                // Start enumerating
                _Enumerate(di);

                // Return summary number of items
                num = _directories.Count + _files.Count;
            }
            catch (CancelException)
            {
                // A cancelled walk returns 0, because num is assigned only after a full walk.
                // Entries found before the cancel stay in the collections.
                return num;
            }

            return num;
        }

        /// <summary>
        /// Clear collections
        /// </summary>
        public void Clear()
        {
            _directories.Clear();
            _files.Clear();
        }

        /// <summary>
        /// Do enumerate
        /// </summary>
        /// <param name="di">Parent directory to enumerate</param>
        private void _Enumerate(DirectoryInfo di)
        {
            FileSystemInfo[] entries;

            try
            {
                // Get current dir name
                _currFolder = di.FullName;

                // Get current dir elements
                entries = di.GetFileSystemInfos();
            }
            //NOTE: System.IO.DirectoryNotFoundException exc for removable CD with no disk
            catch (Exception e)
            {
                Tracer.TraceException(e, false, ErrorLevel.Error);

                // With a handler the walk always goes on. Without one it stops only when
                // ContinueIfExceptions is false.
                if (ExceptionHappened != null)
                {
                    ExceptionHappened(this, new ExceptionEventArgs(e));
                }
                // W/o GUI stop on any error
                else if(!_continueIfExceptions)
                {
                    throw new Zaltenor.Toys.CancelException();
                }
                return;
            }

            // Process current dir elements
            _ProcessEntries(entries);

            // Callback hook - enumerating step
            if (null != EnumetareStep)
            {
                // The recursion above left the last subfolder walked as the current one.
                _currFolder = di.FullName;

                // The same args object is passed at every step. Setting Cancel ends the whole walk
                // through CancelException, which unwinds every recursion level.
                EnumetareStep(this, _args);

                if (_args.Cancel)
                {
                    throw new Zaltenor.Toys.CancelException();
                }
            }
        }

        /// <summary>
        /// Process directory entries
        /// </summary>
        /// <param name="entries">Entries to process</param>
        private void _ProcessEntries(FileSystemInfo[] entries)
        {
            // For each entry in current dir...
            foreach (FileSystemInfo entry in entries)
            {
                // ...is this a FILE entry?
                if (entry is FileInfo)
                {
                    // Simply add entry path to 'files' collection
                    _files.Add(entry.FullName);
                }
                // ... else, is this a DIRECTORY entry?
                else
                {
                    // Anything that is not a FileInfo counts as a directory. Only IOException is
                    // caught here; listing failures inside the recursion are handled in
                    // _Enumerate.
                    try
                    {
                        // Add again info entry path to 'dirs' collection
                        this._directories.Add(entry.FullName);

                        // If we need subfolders also, recursion!
                        if (this._foldersWithSubfolders)
                        {
                            // Do recursion for current dir
                            _Enumerate(entry as DirectoryInfo);
                        }
                    }
                    catch (IOException e)
                    {
                        // Here a handler does not prevent the cancel check, and break skips the
                        // remaining entries of this folder.
                        if (ExceptionHappened != null)
                        {
                            ExceptionHappened(this, new ExceptionEventArgs(e));
                        }

                        // W/o GUI stop on any error
                        if (!_continueIfExceptions)
                        {
                            throw new Zaltenor.Toys.CancelException();
                        }
                        break;
                    }
                }
            }
        }
    }
}
