/*
 * Base for one-shot delayed actions whose timing comes from a subclass: Start and Cancel call
 * StopCore and StartCore, and the subclass calls OnDelayElapsed when its delay ends. The _enabled
 * flag decides whether an elapsed callback still runs the action, so a callback arriving after
 * Cancel, or after the action has already run, does nothing. The same action, given at
 * construction, can run again after each new Start.
 */
using System;
using System.Runtime.CompilerServices;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.Core
{
    public abstract class DelayedOneTimeAction
    {
        private static readonly LogProviderLogger Logger;
        private readonly TimeSpan _delay;
        private Action _actionAfter;
        private bool _enabled;

        protected abstract void StartCore(TimeSpan delay);

        protected abstract void StopCore();


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DelayedOneTimeAction(TimeSpan delay, Action actionAfter)
        {
            _delay = delay;
            _actionAfter = actionAfter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            // Stopping first restarts a running delay from zero instead of stacking a second one;
            // _enabled is set only after StartCore returns.
            StopCore();
            StartCore(_delay);
            _enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cancel()
        {
            StopCore();
            _enabled = false;
        }

        public bool IsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _enabled;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnDelayElapsed()
        {
            // Stopped before the flag check, so the subclass's timer is halted even when the
            // callback is ignored.
            StopCore();

            if (!_enabled)
            {
                return;
            }

            // Cleared before the action runs, so an action that calls Start re-arms the delay
            // instead of having this line undo it afterward.
            _enabled = false;

            if (_actionAfter != null)
            {
                try
                {
                    _actionAfter();
                }
                catch (Exception ex)
                {
                    // Exceptions from the action are logged and swallowed, so they never reach the
                    // subclass's timer callback.
                    Logger.ErrorException("Exception occurred in delayed action.", ex);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelayedOneTimeAction()
        {
            Logger = new LogProviderLogger("caltevia.Common.Core.DelayedOneTimeAction");
        }
    }
}
