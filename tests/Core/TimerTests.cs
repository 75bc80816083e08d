/*
 * Checks the delayed one-time actions and the debug timers in real time. The threading-timer
 * actions are watched from the test thread with WaitFor polling and fixed sleeps, and their runs
 * are counted with Interlocked. The Windows Forms action and CancellableDelay run inside
 * UiThread.Run, so their timers fire while UiThread.Pump drives the message loop.
 * CountsRunsAndReports applies the same start, stop and report sequence to each timer kind through
 * the shared DebugTimers<T>.Current instance.
 */
using System;
using System.Linq;
using System.Threading;
using caltevia.Common.Core;
using caltevia.Common.Core.Debug;
using caltevia.Common.Core.Logging;
using Xunit;

namespace caltevia.Common.Tests.Core
{
    public class TimerTests
    {
        /// <summary>
        /// SpinUntil gives up after the timeout and its false result is ignored. The assertions
        /// that follow catch a callback that never ran.
        /// </summary>
        static void WaitFor(Func<bool> done, int milliseconds = 2000)
        {
            SpinWait.SpinUntil(done, milliseconds);
        }

        [Fact]
        public void ThreadingTimerAction_RunsOnceAfterTheDelay()
        {
            var runs = 0;
            var action = new ThreadingTimerDelayedOneTimeAction(TimeSpan.FromMilliseconds(200), () => Interlocked.Increment(ref runs));
            action.Start();
            // IsEnabled is true from Start until the action has run.
            Assert.True(action.IsEnabled);
            WaitFor(() => runs > 0);
            // After the first run, a further 200 ms, one more delay period, shows that the action
            // does not repeat.
            Thread.Sleep(200);
            Assert.Equal(1, runs);
            Assert.False(action.IsEnabled);
        }

        [Fact]
        public void ThreadingTimerAction_StartRestartsAndCancelStops()
        {
            var runs = 0;
            var action = new ThreadingTimerDelayedOneTimeAction(TimeSpan.FromMilliseconds(1000), () => Interlocked.Increment(ref runs));
            // Start is called again 300 ms into the 1000 ms delay. At 800 ms after the first Start
            // nothing has run yet, and the action then runs exactly once.
            action.Start();
            Thread.Sleep(300);
            action.Start();
            Thread.Sleep(500);
            Assert.Equal(0, runs);
            WaitFor(() => runs > 0);
            Assert.Equal(1, runs);

            action.Start();
            // Calling Cancel straight after Start clears IsEnabled, and the count stays at one.
            action.Cancel();
            Assert.False(action.IsEnabled);
            Thread.Sleep(500);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void DelayedAction_ExceptionIsLoggedNotThrown()
        {
            var logger = new RecordingLogger();
            // LogProvider holds one process-wide logger, so it is reset to null in finally to keep
            // other tests from writing into this recorder.
            LogProvider.SetCurrentLogger(logger);
            try
            {
                var failure = new InvalidOperationException("boom");
                // The callback throws, and the action catches the exception and passes that same
                // object to the logger.
                var action = new ThreadingTimerDelayedOneTimeAction(TimeSpan.FromMilliseconds(20), () => throw failure);
                action.Start();
                WaitFor(() => logger.Exceptions.Count > 0);
                Assert.Same(failure, logger.Exceptions.Single());
                // The recorded level is Error and the source is DelayedOneTimeAction rather than
                // the ThreadingTimer type, in RecordingLogger's level|source|message format.
                Assert.StartsWith("Error|caltevia.Common.Core.DelayedOneTimeAction|", logger.Lines.Single());
            }
            finally
            {
                LogProvider.SetCurrentLogger(null);
            }
        }

        [Fact]
        public void WindowsFormsAction_RunsOnceOnTheMessageLoopAndCancelStops()
        {
            // The test runs on UiThread's STA thread, and the callbacks are driven by
            // UiThread.Pump on that same thread, so plain increments are enough.
            UiThread.Run(() =>
            {
                int runs = 0, cancelledRuns = 0;
                var action = new WindowsFormsDelayedOneTimeAction(TimeSpan.FromMilliseconds(50), () => runs++);
                action.Start();
                UiThread.Pump(3000, () => runs > 0);
                Assert.Equal(1, runs);
                Assert.False(action.IsEnabled);

                var cancelled = new WindowsFormsDelayedOneTimeAction(TimeSpan.FromMilliseconds(50), () => cancelledRuns++);
                cancelled.Start();
                cancelled.Cancel();
                // Pumping for 300 ms, six times the delay, gives a cancelled timer time to fire if
                // it were still armed.
                UiThread.Pump(300);
                Assert.Equal(0, cancelledRuns);
            });
        }

#pragma warning disable CS0618
        /// <summary>
        /// CS0618 is the obsolete-member warning. It is turned off only around this test, which
        /// uses CancellableDelay.
        /// </summary>
        [Fact]
        public void CancellableDelay_RunsTheLatestActionOnceAndCancelStops()
        {
            UiThread.Run(() =>
            {
                var ran = "";
                var delay = new CancellableDelay();
                delay.Start(TimeSpan.FromMilliseconds(50), () => ran += "first");
                // The second Start replaces the pending first action, so only "second" is
                // appended, and only once.
                delay.Start(TimeSpan.FromMilliseconds(50), () => ran += "second");
                Assert.True(delay.IsActive);
                UiThread.Pump(3000, () => ran != "");
                Assert.Equal("second", ran);
                Assert.False(delay.IsActive);

                // Cancel before the delay elapses keeps "third" from running and leaves ran as it
                // was.
                delay.Start(TimeSpan.FromMilliseconds(50), () => ran += "third");
                delay.Cancel();
                UiThread.Pump(300);
                Assert.Equal("second", ran);
            });
        }
#pragma warning restore CS0618

        /// <summary>
        /// T selects the timer kind. DebugTimers&lt;T&gt;.Current is one shared instance per T, so
        /// it is cleared before use. Two Start/Stop pairs on "load" add up to one entry with 2
        /// runs. A Stop on a name that was never started adds no entry, as the single-line report
        /// shows.
        /// </summary>
        static void CountsRunsAndReports<T>(Action work) where T : DebugTimerBase, new()
        {
            var timers = DebugTimers<T>.Current;
            timers.Clear();
            timers.Start("load");
            work();
            timers.Stop("load");
            timers.Start("load");
            work();
            timers.Stop("load");
            timers.Stop("never started");

            var line = timers.GetSummaryReport().Trim();
            Assert.Matches(@"^load: \d+ ms in 2 runs$", line);
            // Splitting "load: N ms in 2 runs" on spaces puts the millisecond total N at index 1,
            // and it must be positive after the work.
            Assert.True(long.Parse(line.Split(' ')[1]) > 0, line);
            // The CSV form uses ';' as the separator and starts with a Timer;Ms;Runs header row.
            var csv = timers.GetSummaryReportCsv().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Timer;Ms;Runs", csv[0]);
            Assert.Matches(@"^load;\d+;2$", csv[1]);

            // Resetting the only timer empties the report entirely.
            timers.Reset("load");
            Assert.Equal("", timers.GetSummaryReport());
        }

        [Fact]
        public void DebugTimers_CountRunsAndReportForEveryTimerKind()
        {
            CountsRunsAndReports<StopwatchTimerInstance>(() => Thread.Sleep(20));
            CountsRunsAndReports<WallClockTimerInstance>(() => Thread.Sleep(20));
            // This work spins instead of sleeping, so the thread keeps running for 60 ms and this
            // timer kind gets a positive total.
            CountsRunsAndReports<ProcessorTimerInstance>(() =>
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 60) { }
            });
            Assert.Same(DebugTimers<StopwatchTimerInstance>.Current, DebugTimers<StopwatchTimerInstance>.Current);
        }
    }
}
