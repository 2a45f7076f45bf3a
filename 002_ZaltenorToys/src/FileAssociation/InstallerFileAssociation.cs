/*
 * Associates a file extension with a ProgID under the current user's SOFTWARE\Classes registry
 * keys and reports whether that association exists. SetAssociation first asks IsAssociated, which
 * chooses a version-specific implementation and caches it in a static field. If the extension is
 * not yet associated, it makes sure the ProgID exists, creating a shell\open\command entry that
 * launches the entry assembly if needed. It then points the extension's default value at the
 * ProgID and also runs the version-specific SetAssociation.
 */
using System;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace Zaltenor.Toys.FileAssociation
{
    /// <summary>Vista file association.</summary>
    ///
    internal class InstallerFileAssociation : IFileAssociation
    {
        /// <summary>
        /// Shared by all instances and chosen on the first IsAssociated call; if constructing it
        /// throws, it stays null and the next call tries again.
        /// </summary>
        static IFileAssociation _control_fa;
        /// <summary>
        /// Returns the default value of SOFTWARE\Classes\&lt;ext&gt; under the given root, or null
        /// when the key or its default value is absent.
        /// </summary>
        string _ReadProgIDFromRootKey(RegistryKey root, string ext)
        {
            RegistryKey key = root.OpenSubKey(@"SOFTWARE\Classes\" + ext, false);
            object o = null;
            string s = null;
            if (key != null)
            {
                o = key.GetValue(String.Empty);
                if (o != null) s = o.ToString();
            }
            return s;
        }
        /// <summary>
        /// Current-user settings take precedence; the machine-wide hive is read only when that
        /// lookup gives null or an empty string.
        /// </summary>
        string _GetProgID(string ext)
        {
            string progid = _ReadProgIDFromRootKey(Registry.CurrentUser, ext);
            if (String.IsNullOrEmpty(progid))
                progid = _ReadProgIDFromRootKey(Registry.LocalMachine, ext);
            return progid;
        }

        public bool IsAssociated(string progid, string ext)
        {
            // The NT platform at version 6.0 or higher gets VistaFileAssociation; anything else
            // gets WinFileAssociation.
            if (_control_fa == null)
            {
                try
                {
                    var v60 = new Version(6, 0);
                    if (PlatformID.Win32NT == Environment.OSVersion.Platform
                        && Environment.OSVersion.Version >= v60)
                        _control_fa = new VistaFileAssociation();
                    else
                        _control_fa = new WinFileAssociation();
                }
                catch
                {
                }
            }
            // Without a usable implementation, the extension is reported as not associated.
            return _control_fa != null && _control_fa.IsAssociated(progid, ext);
        }

        /// <summary>
        /// True when SOFTWARE\Classes\&lt;progid&gt; exists under root; the key is opened read-only
        /// just for the test and is closed in finally.
        /// </summary>
        bool _CheckRootProgId(RegistryKey root, string progid)
        {
            bool res = false;
            RegistryKey progKey = null;
            try
            {
                progKey = root.OpenSubKey(@"SOFTWARE\Classes\" + progid, false);
                if (progKey != null)
                    res = true;
            }
            finally
            {
                if (progKey != null)
                    progKey.Close();
            }
            return res;
        }
        /// <summary>
        /// Writes HKCU Software\Classes\Applications\&lt;exe file name&gt;\shell\open with the
        /// launch command. Nothing is written when the entry assembly's location cannot be read, or
        /// when the Applications key does not already exist, because that key is opened rather than
        /// created.
        /// </summary>
        void _SetRootApplications()
        {
            string fileName = null;
            try
            {
                fileName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            }
            catch
            {
            }
            if (String.IsNullOrEmpty(fileName))
                return;
            RegistryKey root = Registry.CurrentUser;
            RegistryKey classes = root.OpenSubKey(@"Software\Classes\Applications\", true);
            if (classes != null)
            {
                try
                {
                    RegistryKey app = null;
                    // Each using block closes the parent once its child exists, so only the
                    // innermost key is left open when the command is written.
                    app = classes.CreateSubKey(fileName);
                    if (app != null)
                        using (RegistryKey parent = app)
                            app = parent.CreateSubKey("shell");
                    if (app != null)
                        using (RegistryKey parent = app)
                            app = parent.CreateSubKey("open");
                    if (app != null)
                    {
                        Assembly entryAssembly = Assembly.GetEntryAssembly();
                        string location = entryAssembly.Location;
                        // Both the path and %1 are quoted so paths with spaces survive; for C:\My
                        // App\a.exe the value is "C:\My App\a.exe" "%1".
                        string command = "\"" + location + "\" \"%1\"";
                        app.SetValue(String.Empty, command);
                        app.Close();
                    }
                }
                finally
                {
                    if (classes != null)
                        classes.Close();
                }

            }
        }
        /// <summary>
        /// Creates HKCU SOFTWARE\Classes\&lt;progid&gt;\shell with open as the default verb,
        /// &amp;Open as its text and a command launching the entry assembly. It returns true only
        /// if the command was written, and it always goes on to register the Applications entry.
        /// </summary>
        bool _SetRootProgId(string progid)
        {
            bool res = false;

            RegistryKey root = Registry.CurrentUser;
            RegistryKey classes = root.OpenSubKey(@"SOFTWARE\Classes", true);
            if (classes != null)
            {
                try
                {
                    RegistryKey progIDKey = null;
                    progIDKey = classes.CreateSubKey(progid);
                    if (progIDKey != null)
                        using (RegistryKey parent = progIDKey)
                            progIDKey = parent.CreateSubKey("shell");
                    if (progIDKey != null)
                    {
                        progIDKey.SetValue(String.Empty, "open", RegistryValueKind.String);
                        using (RegistryKey parent = progIDKey)
                            progIDKey = parent.CreateSubKey("open");
                    }
                    if (progIDKey != null)
                    {
                        progIDKey.SetValue(String.Empty, "&Open", RegistryValueKind.String);
                        using (RegistryKey parent = progIDKey)
                            progIDKey = parent.CreateSubKey("command");
                    }
                    if (progIDKey != null)
                    {
                        Assembly entryAssembly = Assembly.GetEntryAssembly();
                        string location = entryAssembly.Location;
                        string command = "\"" + location + "\" \"%1\"";
                        progIDKey.SetValue(String.Empty, command, RegistryValueKind.ExpandString);
                        res = true;
                        progIDKey.Close();
                    }
                }
                finally
                {
                    if (classes != null)
                        classes.Close();
                }
            }
            _SetRootApplications();
            return res;
        }
        /// <summary>
        /// Looks in the current user's classes first and falls back to the machine-wide classes.
        /// </summary>
        bool _CheckRootProgId(string progid)
        {
            bool res = this._CheckRootProgId(Registry.CurrentUser, progid) ||
                this._CheckRootProgId(Registry.LocalMachine, progid);
            return res;
        }
        static InstallerFileAssociation()
        {
        }

        /// <summary>
        /// Calls SetAssociation on a fresh version-specific instance rather than the cached one,
        /// and ignores any exception it raises.
        /// </summary>
        void _DoOldAssoc(string progid, string ext)
        {
            IFileAssociation fa = null;
            try
            {
                var v60 = new Version(6, 0);
                if (PlatformID.Win32NT == Environment.OSVersion.Platform
                    && Environment.OSVersion.Version >= v60)
                    fa = new VistaFileAssociation();
                else
                    fa = new WinFileAssociation();
                fa.SetAssociation(progid, ext);
            }
            catch
            {
            }
        }
        public void SetAssociation(string progid, string ext)
        {
            if (IsAssociated(progid, ext))
                return;
            // An existing ProgID in either hive is reused as is; otherwise it is created, and the
            // call is abandoned if that fails.
            if (!_CheckRootProgId(progid) && !_SetRootProgId(progid))
                return;

            RegistryKey extRoot = null;
            try
            {
                RegistryKey root = Registry.CurrentUser;
                extRoot = root.OpenSubKey(@"SOFTWARE\Classes\" + ext, true);
                // If the extension key does not exist under the current user's classes, it is
                // created under SOFTWARE\Classes.
                if (extRoot == null)
                {
                    RegistryKey classes = root.OpenSubKey(@"SOFTWARE\Classes", true);
                    if (classes != null)
                    {
                        extRoot = classes.CreateSubKey(ext);
                        classes.Close();
                    }
                }
                if (extRoot != null)
                {
                    extRoot.SetValue(String.Empty, progid, RegistryValueKind.String);
                    RegistryKey extRootProgID = extRoot.CreateSubKey(progid);
                    if (extRootProgID != null)
                    {
                        extRootProgID.CreateSubKey("ShellNew")?.Close();
                        extRootProgID.Close();
                    }
                }

                try { _DoOldAssoc(progid, ext); }
                catch { }
            }
            finally
            {
                if (extRoot != null)
                    extRoot.Close();

                // Runs in finally, so the shell hears of the registry changes even when a write
                // above threw.
                ShellNotification.NotifyOfChange();
            }
        }
    }
}
