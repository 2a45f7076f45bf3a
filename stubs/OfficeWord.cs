// Stand-in for Microsoft.Office.Interop.Word (Word is a host program, not to be had here).
using System;

namespace Microsoft.Office.Interop.Word
{
    public interface Application
    {
        string Version { get; }
        void Quit();
    }
}
