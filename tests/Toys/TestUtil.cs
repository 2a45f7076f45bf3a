using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The Toys classes keep static state (ActionManager, Tracer, Console, culture), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zaltenor.Tests
{
    /// <summary>A unique folder under the temp path, deleted on Dispose.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N"));
        public TempDir() { Directory.CreateDirectory(Path); }
        public string File(string name, string text = "")
        {
            string p = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, text);
            return p;
        }
        public void Dispose() { try { Directory.Delete(Path, true); } catch { } }
    }

    static class Idle
    {
        /// <summary>Raises Application.Idle until done() holds, for at most five seconds.</summary>
        public static bool Pump(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.Elapsed > TimeSpan.FromSeconds(5))
                    return false;
                Application.RaiseIdle(EventArgs.Empty);
                Thread.Sleep(5);
            }
            return true;
        }
    }
}
