/*
 * Lists the entries that a Win32 file search finds for the path followed by the suffix from
 * bl.bo.e(). Each entry goes to a caller-supplied callback along with its full path and its raw
 * find data. ScanDir runs the FindFirstFileW/FindNextFile loop and skips entries whose name equals
 * either of two bl.bo strings. Directories go to the DirHandler and every other entry goes to the
 * FileHandler, and a false return from either callback ends the scan. The search handle is closed
 * in a finally block, so an exception from a callback does not leave it open.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using log4net;
using ShellDll;
using Zaltenor.Read64bitRegistryFrom32bitApp;
using Microsoft.Win32;

namespace Zaltenor.Toys{
  public class DirHelper{
    /// <summary>
    /// Return true to keep scanning; false makes ScanDir stop after this file.
    /// </summary>
    public delegate bool FileHandler(string path, WIN32_FIND_DATAW file);

    /// <summary>
    /// Return true to keep scanning; false stops the scan, and a null DirHandler counts as true.
    /// </summary>
    public delegate bool DirHandler(string path, WIN32_FIND_DATAW dir);

    /// <summary>
    /// Sequential Unicode layout mirrors the native find-data record so the marshaller fills it in
    /// place; the 260 and 14 character buffer sizes must match the native fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WIN32_FIND_DATAW{
      public FileAttributes dwFileAttributes;
      internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
      internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
      internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
      public int nFileSizeHigh;
      public int nFileSizeLow;
      public int dwReserved0;
      public int dwReserved1;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string cFileName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
      public string cAlternateFileName;
    }

    [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr FindFirstFileW(string lpFileName,
                                               out WIN32_FIND_DATAW lpFindFileData);

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    public static extern bool FindNextFile(IntPtr hFindFile,
                                           out WIN32_FIND_DATAW lpFindFileData);

    [DllImport("kernel32")]
    public static extern bool FindClose(IntPtr hFindFile);

    public static long GetFileSize(WIN32_FIND_DATAW findData){
      // Casting through uint keeps the low half unsigned, so a low word of -1 becomes 4294967295
      // instead of sign-extending; with high 1 and low 0 the result is 4294967296.
      long res = (uint)findData.nFileSizeLow;
      if (findData.nFileSizeHigh > 0){
        long high = findData.nFileSizeHigh;
        res |= (high << 32);
      }
      return res;
    }

    public static void ScanDir(string path, FileHandler fhandler, DirHandler dhandler){
      // -1 is the invalid handle value FindFirstFileW returns when nothing matches or the search
      // fails.
      IntPtr invalidHandle = (IntPtr)(-1);
      IntPtr handle = invalidHandle;
      try{
        WIN32_FIND_DATAW findData;
        handle = FindFirstFileW(path + bl.bo.e(), out findData);
        if (handle != invalidHandle){
          do{
            if (findData.cFileName == bl.bo.F() || findData.cFileName == bl.bo.f()){
              // Inside a do-while, continue jumps to the FindNextFile condition, so skipped
              // entries still advance the search.
              continue;
            }
            string fullyQualifiedPath = bl.bo.A();
            // A new Folders instance per entry normalizes the name; path is reassigned, so later
            // entries reuse the already normalized path.
            Folders folders = new Folders();

            string fileName = folders.NormalizeFileName(findData.cFileName);
            path = folders.NormalizePath(path);
            try{
              // If Path.Combine throws, the failure is traced as a warning and the handler
              // receives the bl.bo.A() value set above instead of a combined path.
              fullyQualifiedPath = Path.Combine(path, fileName);
            } catch (Exception x){
              Tracer.TraceException(x, true, ErrorLevel.Warning);
            }
            if ((findData.dwFileAttributes & FileAttributes.Directory) != 0){
              if (dhandler == null || dhandler(fullyQualifiedPath, findData)){
                continue;
              }
              break;
            }
            else{
              if (fhandler != null && !fhandler(fullyQualifiedPath, findData)){
                break;
              }
            }
          } while (FindNextFile(handle, out findData));
        }
      } finally{
        if (handle != invalidHandle){
          FindClose(handle);
        }
      }
    }
  }
}
