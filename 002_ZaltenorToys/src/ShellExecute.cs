using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Opens files, the Open With dialog and the Properties dialog through the Windows shell.
    /// </summary>
    public static class ShellExecute
    {
        private const int SW_NORMAL = 1;
        private const int SW_SHOW = 5;
        private const uint SEE_MASK_UNICODE = 0x00004000;
        private const uint SEE_MASK_FLAG_NO_UI = 0x00000400;
        private const uint SEE_MASK_INVOKEIDLIST = 12;


        /// <summary>
        /// CharSet.Auto here and on the struct must agree, so the string fields are marshalled in
        /// the width the chosen ShellExecuteEx expects.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ShellExecuteEx(ref ShellExecuteInfo lpExecInfo);

        /// <summary>
        /// Check if the specified file belongs to the list of executable files. 
        /// </summary>
        /// <param name="file">File to check</param>
        /// <returns>Result of check</returns>
        public static bool IsExecFileName(string file)
        {
            // The extension check ignores case. A name without an extension gives "" and matches
            // nothing.
            string ext = Path.GetExtension(file).ToLower();

            return ext == ".exe" || ext == ".com" || ext == ".bat" || ext == ".cmd";
        }

        /// <summary>
        /// Open with standard OS call
        /// </summary>
        /// <param name="file">File to open</param>
        public static void Open(string file)
        {
            Open(file, "");
        }

        /// <summary>
        /// Open with standard OS call
        /// </summary>
        /// <param name="file">File to open</param>
        /// <param name="args">Arguments to open</param>
        public static void Open(string file, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file);
            // Credentials stay empty, because starting through the shell does not allow a user
            // name.
            info.Domain = null;
            info.UserName = null;
            info.Password = null;
            info.Arguments = args;

            // Start gives null when no new process was started.
            Process.Start(info)?.Dispose();
        }

        /// <summary>
        /// Show the "Open with" dialog for the file
        /// </summary>
        /// <param name="file">File to open</param>
        public static void OpenWith(string file)
        {
            ShellExecuteInfo info = new ShellExecuteInfo();

            info.fMask = SEE_MASK_FLAG_NO_UI;
            // cbSize must equal the marshalled struct size, or the shell rejects the call.
            info.cbSize = Marshal.SizeOf(info);
            // "openas" makes the shell show the Open With dialog instead of running the file.
            info.lpVerb = "openas";
            info.lpFile = file;
            info.nShow = SW_SHOW;
            info.fMask = SEE_MASK_INVOKEIDLIST;

            if (!ShellExecuteEx(ref info))
            {
                // Throw the last Win32 error.
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Open
        /// </summary>
        /// <param name="path">File to open with properties dialog</param>
        public static void OpenProperties(string path)
        {
            ShellExecuteInfo info = new ShellExecuteInfo();

            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "properties";
            info.lpFile = path;
            info.nShow = SW_SHOW;
            // INVOKEIDLIST lets the shell run verbs such as "properties" that come from shortcut
            // menu handlers.
            info.fMask = SEE_MASK_INVOKEIDLIST;

            if (!ShellExecuteEx(ref info))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Field order and types mirror the native SHELLEXECUTEINFO. Reordering them breaks the
        /// call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct ShellExecuteInfo
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }
    }
}
