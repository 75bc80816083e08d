/*
 * Runs the delay of a DelayedOneTimeAction on a System.Threading.Timer and hands the elapsed
 * notification back to the synchronization context of the thread that built the object. StartCore
 * arms a single shot and StopCore disarms it. When the timer fires, its callback posts to that
 * context, where OnDelayElapsed runs if IsEnabled is still true.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public class ThreadingTimerDelayedOneTimeAction : DelayedOneTimeAction
    {
        private readonly Timer timer;
        private readonly SynchronizationContext syncContext;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThreadingTimerDelayedOneTimeAction(TimeSpan delay, Action actionAfter)
            : base(delay, actionAfter)
        {
            // Without a current context, such as on a thread-pool thread, the default context
            // posts to the thread pool instead.
            syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            // This constructor leaves the timer unarmed until StartCore sets a due time.
            timer = new Timer(timerCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StartCore(TimeSpan delay)
        {
            // A period of -1 ms fires the callback once after delay, and calling this again
            // restarts the countdown.
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StopCore()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timerCallback(object state)
        {
            syncContext.Post(postedCallback, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void postedCallback(object o)
        {
            // Checked when the posted call runs rather than when the timer fired, so it reflects
            // any state change in between.
            if (IsEnabled)
                OnDelayElapsed();
        }
    }
}
