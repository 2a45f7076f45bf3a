/*
 * Tests the static Tracer log and its console and file outputs, the NotifyBox message hook, and
 * the CommonException levels. Tracer, Context and NotifyBox hold process-wide state. Each test
 * that changes LogMaxLen, LogFile, ConsoleMode, Console.Out or the NotifyMessage handler therefore
 * puts it back in a finally block.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class TracerTests
    {
        [Fact]
        public void TraceLineKeepsTheLastLogMaxLenLines()
        {
            int old = Tracer.LogMaxLen;
            try
            {
                // With a limit of 3, five traced lines leave only the last three in LogBody, each
                // ending in a newline. LastLine holds the newest line without one.
                Tracer.LogMaxLen = 3;
                foreach (string s in new[] { "a", "b", "c", "d", "e" })
                    Tracer.TraceLine(s);
                string nl = Environment.NewLine;
                Assert.Equal("c" + nl + "d" + nl + "e" + nl, Tracer.LogBody);
                Assert.Equal("e", Tracer.LastLine);
            }
            finally { Tracer.LogMaxLen = old; }
        }

        [Fact]
        public void LogFileGetsHeaderAndLines()
        {
            using (var dir = new TempDir())
            {
                string path = Path.Combine(dir.Path, "trace.log");
                try
                {
                    // Setting LogFile makes the file start with a header line and then append each
                    // traced line, with every line prefixed by "> ".
                    Tracer.LogFile = path;
                    Tracer.TraceLine("hello");
                }
                finally { Tracer.LogFile = null; }
                // This line is traced after LogFile is reset to null, so it must not reach the
                // file; the EndsWith check confirms that.
                Tracer.TraceLine("not in file");
                // The log file is written as UTF-16.
                string text = File.ReadAllText(path, Encoding.Unicode);
                Assert.StartsWith("> " + Tracer.LogHeader, text);
                Assert.EndsWith("> hello" + Environment.NewLine, text);
            }
        }

        [Fact]
        public void ConsoleModeWarningIsPrinted()
        {
            TextWriter oldOut = Console.Out;
            var sw = new StringWriter();
            try
            {
                Context.ConsoleMode = true;
                Console.SetOut(sw);
                // In console mode a warning is printed as its level name, a colon and the message.
                Tracer.TraceException(new Exception("disk low"), true, ErrorLevel.Warning);
            }
            finally
            {
                Console.SetOut(oldOut);
                Context.ConsoleMode = false;
            }
            Assert.Equal("Warning: disk low" + Environment.NewLine, sw.ToString());
            // The same message also reaches the trace log.
            Assert.Contains("disk low", Tracer.LastLine);
        }

        [Fact]
        public void ShowMessageIsAnsweredByHandler()
        {
            NotifyMessageEventArgs seen = null;
            // ShowMessage returns the Result the handler sets, so no dialog is shown.
            EventHandler<NotifyMessageEventArgs> h = (s, e) => { seen = e; e.Result = DialogResult.Yes; };
            NotifyBox.NotifyMessage += h;
            try
            {
                Assert.Equal(DialogResult.Yes, NotifyBox.ShowMessage("Cap", "Go on?", MessageBoxButtons.YesNo, MessageBoxIcon.Question));
            }
            finally { NotifyBox.NotifyMessage -= h; }
            Assert.Equal("Cap", seen.Caption);
            Assert.Equal("Go on?", seen.Message);
            Assert.Equal(MessageBoxButtons.YesNo, seen.Buttons);
        }

        [Fact]
        public void CommonExceptionLevels()
        {
            Assert.Equal(ErrorLevel.Info, new InfoException("i").Level);
            Assert.Equal(ErrorLevel.Warning, new WarningException("w").Level);
            Assert.Equal(ErrorLevel.Error, new ErrorException("e").Level);
            Assert.Equal(ErrorLevel.Critical, new CriticalException("c").Level);
            // A plain CommonException defaults to Error.
            Assert.Equal(ErrorLevel.Error, new CommonException("x").Level);
            // A CancelException is marked as not needing to be shown, yet it still counts as a
            // CommonException.
            Assert.False(new CancelException().NeedToShow);
            Assert.True(CommonException.IsThisCommonException(new CancelException()));
            Assert.False(CommonException.IsThisCommonException(new Exception()));
        }
    }
}
