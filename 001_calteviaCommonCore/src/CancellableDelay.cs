/*
 * Runs an action once after a delay on a Windows Forms timer, so it runs through the message loop
 * of the thread that owns the timer; a new Start or a Cancel drops any pending action.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace caltevia.Common.Core
{
    [Obsolete("Use a class derived from DelayedOneTimeAction instead.")]
    public class CancellableDelay
    {
        private readonly Timer _timer;
        private Action _actionAfter;

        public bool IsActive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True from Start until the tick fires or Cancel runs.
                return _timer.Enabled;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CancellableDelay()
        {
            _timer = new Timer();
            _timer.Tick += OnDelayElapsed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start(TimeSpan delay, Action actionAfter)
        {
            // Cancel first, so a pending action is dropped and the countdown starts over from the
            // new delay.
            Cancel();
            _actionAfter = actionAfter;
            // Fractional milliseconds are truncated: 1.5 seconds becomes 1500, and a delay under
            // one millisecond becomes 0, which the timer's Interval does not accept.
            _timer.Interval = (int)delay.TotalMilliseconds;
            _timer.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cancel()
        {
            _timer.Stop();
            _actionAfter = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDelayElapsed(object sender, System.EventArgs e)
        {
            // Stopped and cleared before the action runs so it fires at most once per Start, and
            // an action that calls Start again keeps the new action.
            _timer.Stop();
            Action actionAfter = _actionAfter;
            _actionAfter = null;

            if (actionAfter != null)
            {
                actionAfter();
            }
        }
    }
}
