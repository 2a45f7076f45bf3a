/*
 * Tests several small utilities: DropManager's per-format converters, SafeQueue's hand-off between
 * threads, ProgressStatus arithmetic, GlobalLocker's mutual exclusion and ComputerId's registry
 * lookup. The threaded tests bound every wait with a timeout, so a failure ends the test instead
 * of hanging it. The registry test reads the real ProductId where one exists. Otherwise it writes
 * one itself and then removes what it created.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// A minimal converter, registered under "upper", that turns the dropped text into upper
        /// case.
        /// </summary>
        class UpperConverter : IDropConverter
        {
            public string Format { get { return "upper"; } }
            public object Convert(DropData data) { return data.Data.GetText().ToUpperInvariant(); }
        }

        [Fact]
        public void DropManagerConvertsWithRegisteredConverter()
        {
            var dm = new DropManager();
            dm.AddConverter(new UpperConverter());
            var data = new DropData { Data = new System.Windows.Forms.DataObject() };
            data.Data.SetText("abc");
            Assert.Equal("ABC", dm.Convert("upper", data));
            // No converter is registered for "lower", so Convert returns null.
            Assert.Null(dm.Convert("lower", data));
            Assert.IsType<UpperConverter>(dm.GetConverter("upper"));
        }

        [Fact]
        public void DropManagerRefusesSecondConverterForFormat()
        {
            var dm = new DropManager();
            var first = new UpperConverter();
            dm.AddConverter(first);
            // Only one converter per format is allowed: the second is refused with
            // CriticalException, and the first stays registered.
            Assert.Throws<CriticalException>(() => dm.AddConverter(new UpperConverter()));
            Assert.Same(first, dm.GetConverter("upper"));
        }

        [Fact]
        public void SafeQueuePopAndWaitAcrossThreads()
        {
            var q = new SafeQueue<int>();
            // Wait on an empty queue returns false once the timeout passes.
            Assert.False(q.Wait(20));
            var got = new List<int>();
            // The consumer loops until it has three items or a wait times out. Pop moves every
            // queued item into the list, so one pop may take several items.
            var consumer = new Thread(() => { while (got.Count < 3 && q.Wait(5000)) q.Pop(got); });
            consumer.Start();
            for (int i = 1; i <= 3; i++) { q.Add(i); Thread.Sleep(10); }
            // The list is read only after Join, when the consumer thread has finished with it.
            Assert.True(consumer.Join(5000));
            Assert.Equal(new[] { 1, 2, 3 }, got);
            // Items arrive in the order they were added, and Pop leaves the queue empty.
            Assert.Empty(q);
        }

        [Fact]
        public void ProgressPercentAndRemainingTime()
        {
            var p = new ProgressStatus { Total = 3, Step = 1 };
            // 1 of 3 is 33.3 percent, truncated to 33.
            Assert.Equal(33, p.Percent);
            p.Total = 100;
            p.Step = 25;
            p.StartTime = DateTime.Now - TimeSpan.FromSeconds(100);
            TimeSpan left = p.RemainingTime;
            // 25 of 100 steps in 100 seconds is 4 seconds a step, so the 75 steps left take 300
            // seconds. The upper bound allows for time passing during the test.
            Assert.InRange(left.TotalSeconds, 299.0, 310.0);
            // The string shows hours, minutes and seconds, here 00:05:00 plus a few seconds.
            Assert.StartsWith("00:05:0", p.RemainingTimeString);
        }

        [Fact]
        public void GlobalLockerExcludesOtherHolders()
        {
            var acquired = new ManualResetEvent(false);
            var other = new Thread(() => { using (new GlobalLocker()) acquired.Set(); });
            using (new GlobalLocker())
            {
                other.Start();
                // While this thread holds the lock the other thread cannot enter, so the event
                // stays unset for 200 ms.
                Assert.False(acquired.WaitOne(200));
            }
            // After the release, the other thread gets the lock and signals.
            Assert.True(acquired.WaitOne(5000));
            Assert.True(other.Join(5000));
        }

        [Fact]
        public void ComputerIdReadsProductIdFromRegistry()
        {
            const string path = @"SOFTWARE\MICROSOFT\Windows NT\CurrentVersion";
            using (var existing = Registry.LocalMachine.OpenSubKey(path))
            {
                object id = existing?.GetValue("ProductId");
                if (id != null)
                {
                    Assert.Equal(id.ToString(), ComputerId.GetProductId());
                    return;
                }
            }
            // Mono's registry emulation: write the value, remove what the test created.
            string[] parts = path.Split('\\');
            string created = path;
            // Walks from the full path up to the shortest prefix, so created ends as the shortest
            // prefix that is missing, or the full path when none is missing. For example, if only
            // SOFTWARE exists, created is SOFTWARE\MICROSOFT.
            for (int i = parts.Length; i > 0; i--)
                using (var k = Registry.LocalMachine.OpenSubKey(string.Join("\\", parts, 0, i)))
                    if (k == null) created = string.Join("\\", parts, 0, i);
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(path))
                    key.SetValue("ProductId", "00000-TEST");
                Assert.Equal("00000-TEST", ComputerId.GetProductId());
            }
            finally
            {
                // When created is the full path, only the value is removed; otherwise the whole
                // tree from created down is deleted. DeleteValue with false does not throw if the
                // value is already gone.
                if (created == path)
                    using (var key = Registry.LocalMachine.OpenSubKey(path, true)) key.DeleteValue("ProductId", false);
                else
                    Registry.LocalMachine.DeleteSubKeyTree(created);
            }
        }
    }
}
