/*
 * Runs the delay of a DelayedOneTimeAction on a Windows Forms timer. Its Tick is raised through
 * the message loop of the thread that created it, so OnDelayElapsed runs on that thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public class WindowsFormsDelayedOneTimeAction : DelayedOneTimeAction
    {
        private readonly Timer timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WindowsFormsDelayedOneTimeAction(TimeSpan delay, Action actionAfter)
            : base(delay, actionAfter)
        {
            timer = new Timer();
            timer.Tick += timer_Tick;
            // The timer stays idle until StartCore sets its interval and starts it.
            timer.Enabled = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StartCore(TimeSpan delay)
        {
            // Fractional milliseconds are truncated, e.g. 250.9 ms becomes 250, and a delay under
            // 1 ms makes the Interval setter throw.
            timer.Interval = (int)delay.TotalMilliseconds;
            timer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void StopCore()
        {
            timer.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timer_Tick(object sender, System.EventArgs e)
        {
            OnDelayElapsed();
        }
    }
}
