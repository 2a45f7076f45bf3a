/*
 * Reads and writes the properties of a shell shortcut through a COM shell link object. The
 * constructor creates the object and, when the file already exists, loads it through IPersistFile.
 * Each property getter or setter calls straight into the link, and nothing reaches disk until Save
 * writes back to the path given at construction. Dispose releases the COM object and sets the
 * reference to null, and the finalizer also calls Dispose, so the instance must not be used after
 * disposal.
 */
using System;
using ShellDll;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Shortcut file class
    /// </summary>
    public class ShortcutFile : IShortcut, IDisposable
    {
        #region Private Declarations
        private class Native
        {
            [DllImport("shell32", CharSet = CharSet.Auto)]
            public extern static IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

            [DllImport("user32.dll")]
            public static extern bool DestroyIcon(IntPtr hIcon);
        }

        /// <summary>
        /// StringBuilder capacities passed to the link getters; the capacity is the character limit
        /// the link is told it may write.
        /// </summary>
        private const int INFOTIPSIZE = 1024;
        private const int MAX_PATH = 260;
        /// <summary>
        /// Show-command values that WindowStyle maps to and from ProcessWindowStyle.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_SHOWMINNOACTIVE = 7;
        private ShellDll.IShellLinkW _Link;
        private string _Path;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linkPath">Path to file</param>
        internal ShortcutFile(string linkPath)
        {
            _Path = linkPath;
            // The link starts empty, so a path with no file yields a blank shortcut that is filled
            // through the setters and written by Save.
            _Link = (ShellDll.IShellLinkW)new ShellLink();
            // An existing shortcut is loaded so its current values can be read and edited in
            // place.
            if (File.Exists(linkPath))
            {
                ShellDll.IPersistFile pf = (ShellDll.IPersistFile)_Link;
                pf.Load(linkPath, 0);
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ShortcutFile()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (_Link != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_Link);
                _Link = null;
            }
        }

        /// <summary>
        /// Create shortcut file
        /// </summary>
        /// <param name="path">File to create</param>
        /// <returns>Instance of ShortcutFile</returns>
        public static ShortcutFile Create(string path)
        {
            return new ShortcutFile(path);
        }

        /// <summary>
        /// Open to file
        /// </summary>
        /// <param name="path">File to open</param>
        /// <returns>Instance of ShortcutFile</returns>
        public static ShortcutFile Open(string path)
        {
            // Unlike Create, Open requires the shortcut to exist already and reports a missing
            // file as an IOException.
            if (!File.Exists(path))
                throw new IOException("Unable to find file " + path);
            return new ShortcutFile(path);
        }

        /// <summary>
        /// Gets or sets arguments of link
        /// </summary>
        public string Arguments
        {
            set
            {
                _Link.SetArguments(value);
            }
            get
            {
                // Arguments and description use the larger INFOTIPSIZE buffer, while paths use
                // MAX_PATH.
                System.Text.StringBuilder p = new System.Text.StringBuilder(INFOTIPSIZE);
                _Link.GetArguments(p, p.Capacity);
                return p.ToString();
            }
        }

        /// <summary>
        /// Gets or sets description of link
        /// </summary>
        public string Description
        {
            set
            {
                _Link.SetDescription(value);
            }
            get
            {
                System.Text.StringBuilder d = new System.Text.StringBuilder(INFOTIPSIZE);
                _Link.GetDescription(d, d.Capacity);
                return d.ToString();
            }
        }

        /// <summary>
        /// Gets or sets current directory
        /// </summary>
        public string WorkingDirectory
        {
            set
            {
                _Link.SetWorkingDirectory(value);
            }
            get
            {
                System.Text.StringBuilder w = new System.Text.StringBuilder(MAX_PATH);
                _Link.GetWorkingDirectory(w, w.Capacity);
                return w.ToString();
            }
        }

        /// <summary>
        /// Gets or sets target path
        /// </summary>
        public string TargetPath
        {
            set
            {
                _Link.SetPath(value);
            }
            get
            {
                ShellDll.WIN32_FIND_DATAW wfd = new ShellDll.WIN32_FIND_DATAW();
                System.Text.StringBuilder p = new System.Text.StringBuilder(MAX_PATH);
                // The find data is filled by the call, but only the path text is returned.
                _Link.GetPath(p, p.Capacity, out wfd, ShellDll.SLGP_FLAGS.UNCPRIORITY);
                return p.ToString();
            }
        }

        /// <summary>
        /// Gets or sets icon locawtion
        /// </summary>
        public string IconLocation
        {
            set
            {
                // The current index is read back first, so changing the location keeps the icon
                // index, and the IconIndex setter in turn keeps the location.
                _Link.SetIconLocation(value, IconIndex);
            }
            get
            {
                System.Text.StringBuilder p = new System.Text.StringBuilder(MAX_PATH);
                int iconIndex;
                _Link.GetIconLocation(p, p.Capacity, out iconIndex);
                return p.ToString();
            }
        }

        /// <summary>
        /// Gets or sets icon index
        /// </summary>
        public int IconIndex
        {
            set
            {
                _Link.SetIconLocation(IconLocation, value);
            }
            get
            {
                System.Text.StringBuilder p = new System.Text.StringBuilder(MAX_PATH);
                int iconIndex;
                _Link.GetIconLocation(p, p.Capacity, out iconIndex);
                return iconIndex;
            }
        }

        /// <summary>
        /// Gets or sets window style used to launch the shortcut
        /// </summary>
        public System.Diagnostics.ProcessWindowStyle WindowStyle
        {
            set
            {
                int cmd;
                // Minimized is stored as SW_SHOWMINNOACTIVE, which minimizes without activating.
                // Any style other than Normal, Minimized or Maximized, such as Hidden, throws.
                switch (value)
                {
                    case System.Diagnostics.ProcessWindowStyle.Normal:
                        cmd = SW_SHOWNORMAL;
                        break;
                    case System.Diagnostics.ProcessWindowStyle.Minimized:
                        cmd = SW_SHOWMINNOACTIVE;
                        break;
                    case System.Diagnostics.ProcessWindowStyle.Maximized:
                        cmd = SW_SHOWMAXIMIZED;
                        break;
                    default:
                        throw new System.ArgumentException("Unsupported ProcessWindowStyle value.");
                }
                _Link.SetShowCmd(cmd);
            }
            get
            {
                int cmd;
                _Link.GetShowCmd(out cmd);
                // Both minimized show commands read back as Minimized, and every unknown value
                // reads as Normal.
                switch (cmd)
                {
                    case SW_SHOWMINNOACTIVE:
                    case SW_SHOWMINIMIZED:
                        return System.Diagnostics.ProcessWindowStyle.Minimized;
                    case SW_SHOWMAXIMIZED:
                        return System.Diagnostics.ProcessWindowStyle.Maximized;
                    default: // SW_SHOWNORMAL
                        return System.Diagnostics.ProcessWindowStyle.Normal;
                }
            }
        }

        /// <summary>
        /// Gets or sets hotkey for desktop shortcut
        /// </summary>
        public System.Windows.Forms.Keys Hotkey
        {
            set
            {
                // None returns early and leaves any hotkey already stored on the link unchanged.
                if (value == System.Windows.Forms.Keys.None)
                    return;

                //  CTRL + ALT keys
                int modifiedKeys = (int)(value & System.Windows.Forms.Keys.Modifiers);

                //  No Modifiers, throw exception
                if (modifiedKeys == 0)
                    throw new System.ArgumentException("Hotkey must include a modifier key.");

                //  Dump the modified keys
                int key = (int)value;
                // Equivalent to key & ~modifiedKeys, which strips the modifier bits. For
                // Keys.Control | Keys.A, 0x20041 becomes 0x41, the modifiers 0x20000 shift to
                // 0x200, and the stored hotkey is 0x241.
                key = ~(~key | modifiedKeys);

                //  Merge the lowest 8 bits (keycode) with the
                //  higher 8 bits (modified keys)
                int hotkey = modifiedKeys >> 8 | key;

                //  Set the hot key
                _Link.SetHotkey((short)hotkey);
            }
            get
            {
                //  Expand lower 8 bits (keycode) and upper 8 bits
                // (modified keys)
                short hotkey;
                _Link.GetHotkey(out hotkey);
                // Reverses the setter: 0x241 gives modifiers 0x200 << 8 = 0x20000 and key code
                // 0x41, returning 0x20041, which is Control | A.
                int modifiedKeys = (hotkey & 0xff00) << 8;
                int key = (hotkey & 0xff);
                key = key | modifiedKeys;
                return (System.Windows.Forms.Keys)key;
            }
        }

        /// <summary>
        /// Save file
        /// </summary>
        public void Save()
        {
            ShellDll.IPersistFile pf = (ShellDll.IPersistFile)_Link;
            // Writes to the path this instance was created with; no other file name can be
            // supplied.
            pf.Save(_Path, true);
        }
    }
}
