/*
 * TestAction runs a supplied Body as its work and exposes ReportProgress as Report. The tests
 * check the progress percentages and that ActionManager.CurrentAction is set during a run and
 * cleared after. They check that an asynchronous action raises its events on the test thread only
 * while Idle.Pump runs. They also cover cancellation via CancelException, exceptions reported
 * through events, and that an OnlySingle action started inside another waits for it to finish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zaltenor.Toys;
using ToyAction = Zaltenor.Toys.Action;

namespace Zaltenor.Tests
{
    public class ActionTests
    {
        class TestAction : ToyAction
        {
            public Action<TestAction> Body;
            /// <summary>
            /// OnlySingle and Asynchronous are set in the constructor, before any Run.
            /// </summary>
            public TestAction(bool single = false, bool async = false) { OnlySingle = single; Asynchronous = async; }
            protected override void DoWork() { Body(this); }
            /// <summary>
            /// A false result means the action was canceled, as CancelStopsTheWorkWithoutError
            /// relies on.
            /// </summary>
            public bool Report() { return ReportProgress(); }
        }

        [Fact]
        public void SyncRunReportsProgressAndRegistersWithManager()
        {
            var percents = new List<int>();
            ToyAction current = null;
            var a = new TestAction
            {
                Body = t =>
                {
                    // Total 4 with steps 1 to 4 gives 25, 50, 75 and 100 percent.
                    t.Progress.Total = 4;
                    for (int i = 1; i <= 4; i++) { t.Progress.Step = i; t.Report(); }
                    // Captured while the body runs, so it shows this action registered as current.
                    current = ActionManager.CurrentAction;
                }
            };
            a.EventReportProgress += (s, e) => percents.Add(e.Action.Progress.Percent);
            a.Run();
            Assert.Equal(new[] { 25, 50, 75, 100 }, percents);
            Assert.Same(a, current);
            Assert.Null(ActionManager.CurrentAction);
            // A synchronous Run has finished by the time it returns.
            Assert.False(a.Started);

            // A run after a failed one reports progress, not the old error.
            int errors = 0;
            a.EventException += (s, e) => errors++;
            var body = a.Body;
            // The throw does not escape Run; it lands in Exception and EventException.
            a.Body = t => throw new InvalidOperationException("boom");
            a.Run();
            Assert.IsType<InvalidOperationException>(a.Exception);
            a.Body = body;
            percents.Clear();
            a.Run();
            Assert.Equal(new[] { 25, 50, 75, 100 }, percents);
            // The next run clears the old Exception, and errors stays at 1.
            Assert.Null(a.Exception);
            Assert.Equal(1, errors);
        }

        [Fact]
        public void AsyncRunReportsProgressOnIdleThread()
        {
            var seen = new ManualResetEvent(false);
            var percents = new List<int>();
            int handlerThread = 0, worker = 0;
            ToyAction registered = null;
            var a = new TestAction(async: true)
            {
                Body = t =>
                {
                    worker = Thread.CurrentThread.ManagedThreadId;
                    t.Progress.Total = 2;
                    t.Progress.Step = 1;
                    t.Report();
                    // The worker blocks until the handler, which runs on the test thread during
                    // Pump, signals the event; it waits at most 5 seconds.
                    seen.WaitOne(5000);
                }
            };
            a.EventReportProgress += (s, e) =>
            {
                percents.Add(e.Action.Progress.Percent);
                handlerThread = Thread.CurrentThread.ManagedThreadId;
                registered = ActionManager.CurrentAction;
                seen.Set();
            };
            a.Run();
            // The assertion requires Pump to see the handler run, the action finish, and the
            // manager cleared.
            Assert.True(Idle.Pump(() => seen.WaitOne(0) && !a.Started && ActionManager.CurrentAction == null));
            Assert.Equal(new[] { 50 }, percents);
            Assert.Same(a, registered);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, handlerThread);
            // Progress is delivered on the test thread, not on the worker.
            Assert.NotEqual(worker, handlerThread);
        }

        [Fact]
        public void CancelStopsTheWorkWithoutError()
        {
            int last = 0;
            bool errored = false;
            var a = new TestAction
            {
                Body = t =>
                {
                    for (int i = 1; i <= 10; i++)
                    {
                        t.Progress.Step = last = i;
                        if (!t.Report())
                            throw new CancelException();
                    }
                }
            };
            // Setting Canceled inside the handler makes that same Report call return false.
            a.EventReportProgress += (s, e) => { if (e.Action.Progress.Step == 3) e.Action.Canceled = true; };
            a.EventException += (s, e) => errored = true;
            a.Run();
            // The loop stopped at step 3.
            Assert.Equal(3, last);
            // A CancelException ends the run without raising EventException or setting Exception.
            Assert.False(errored);
            Assert.Null(a.Exception);
        }

        [Fact]
        public void AsyncExceptionReachesEventException()
        {
            Exception got = null;
            var a = new TestAction(async: true) { Body = t => throw new InvalidOperationException("boom") };
            a.EventException += (s, e) => got = e.Action.Exception;
            a.Run();
            // Asynchronous errors reach EventException only once Pump has processed them.
            Assert.True(Idle.Pump(() => got != null && ActionManager.CurrentAction == null));
            Assert.IsType<InvalidOperationException>(got);
        }

        [Fact]
        public void SecondSingleActionWaitsForTheFirst()
        {
            var order = new List<string>();
            var second = new TestAction(single: true) { Body = t => order.Add("second") };
            // second.Run inside first's body does not run second straight away; it runs after
            // first ends, so "first" is logged before "second".
            var first = new TestAction(single: true) { Body = t => { second.Run(); order.Add("first"); } };
            first.Run();
            Assert.Equal(new[] { "first", "second" }, order);
            Assert.Null(ActionManager.CurrentAction);
        }
    }
}
