/*
 * Shuts down an Excel application and makes sure its process ends: Close reads the main window
 * handle, quits and releases the COM object, then finds the process owning that window and, on a
 * background task, kills it if it is still running. Close returns without waiting for that task.
 */
using System.Diagnostics;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    //http://support2.microsoft.com/kb/317109
    public class PorgramCloser
    {
        /// <summary>
        /// Writes the ID of the process that owns the window, and the returned thread ID is not
        /// used.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetWindowThreadProcessId(int hWnd, out int lpdwProcessId);
        public void Close(ref Excel.Application program)
        {
            if (program != null)
            {
                int lpdwProcessId = 0;
                int hWnd = 0;
                // The window handle is read before Quit, while the application still answers; the
                // COM reference is released and the caller's variable cleared before a zero handle
                // returns.
                hWnd = program.Hwnd;
                program.Quit();

                if (program != null)
                {
                    Marshal.ReleaseComObject(program);
                    program = null;
                }
                if (hWnd == 0)
                    return;

                GetWindowThreadProcessId(hWnd, out lpdwProcessId);

                if (lpdwProcessId != 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // i only counts time: 99 rounds from 50 to 4950 in steps of 50, each after
                        // a 50 ms sleep, so polling spans about five seconds.
                        for (int i = 50; i < 5000; i += 50)
                        {
                            Thread.Sleep(50);
                            Process proc = null;
                            try
                            {
                                // Once the process has ended this throws, and the empty catch
                                // swallows it, so the loop keeps polling until its rounds run out.
                                proc = Process.GetProcessById(lpdwProcessId);
                                if (proc == null)
                                    break;
                                if (proc != null && !proc.HasExited)
                                {
                                    // The first round that finds the process alive kills it and
                                    // stops polling.
                                    proc.Kill();
                                    break;
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                if (proc != null)
                                {
                                    proc.Dispose();
                                    proc = null;
                                }
                            }
                        }
                    });
                }
            }
        }
    }
}
