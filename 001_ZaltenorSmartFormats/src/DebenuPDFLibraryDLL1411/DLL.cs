/*
 * Declares a delegate type for a native function that takes an int, two UTF-16 strings and two
 * ints, and returns a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DebenuPDFLibraryDLL1411
{
    internal class DLL
    {
        internal delegate IntPtr DelegateWIWWII(int P1, [MarshalAs(UnmanagedType.LPWStr)] string P2, [MarshalAs(UnmanagedType.LPWStr)] string P3, int P4, int P5);

    }
}
