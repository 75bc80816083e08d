using AddinExpress.MSO;
using System;

namespace caltevia.Common.Outlook
{
    /// <summary>
    /// Calls the Shutdown event exactly once, regardless of the OutlookShutdownBehavior setting.
    /// </summary>
    public class OutlookShutdownWrapper
    {
        private ADXAddinModule _adxAddinModule;
        private ADXOutlookAppEvents _adxOutlookAppEvents;

        /// <summary>
        /// Both events are hooked. Whichever one matches the current shutdown mode calls
        /// ShutdownInternal, which unhooks both, so Shutdown is raised at most once.
        /// </summary>
        public OutlookShutdownWrapper(ADXAddinModule addinModule, ADXOutlookAppEvents outlookAppEvents)
        {
            _adxAddinModule = addinModule;
            _adxOutlookAppEvents = outlookAppEvents;

            _adxAddinModule.AddinBeginShutdown += AddinModule_AddinBeginShutdown;
            _adxOutlookAppEvents.Quit += adxOutlookEvents_Quit;
        }

        public event EventHandler<caltevia.Common.Core.EventArgs.ExceptionEventArgs> Error;
        public event EventHandler<ShutdownEventArgs> Shutdown;

        protected virtual void RaiseError(caltevia.Common.Core.EventArgs.ExceptionEventArgs e)
        {
            if (Error != null) Error(this, e);
        }

        protected virtual void RaiseShutdown(ShutdownEventArgs e)
        {
            if (Shutdown != null) Shutdown(this, e);
        }

        /// <summary>
        /// Errors go to the Error event instead of being thrown back into the host during shutdown.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            try
            {
                if (!NewFastShutdownBehavior)
                {
                    // Outlook no longer fires the Quit event if the OutlookShutdownBehavior is set to anything
                    // besides preferred. In Outlook 2003 and 2007, events were fired until Outlook had finished
                    // all internal shutdown work. Hence we had to use the AddinBeginShutdown in order to cleanly
                    // unhook. With the preferred settings, the AddinBeginShutdown event is not fired while the
                    // Quit mechanism is designed to replicate the old style of notification of the old clients.
                    ShutdownInternal();
                }
            }
            catch (Exception err)
            {
                RaiseError(new caltevia.Common.Core.EventArgs.ExceptionEventArgs(err));
            }
        }

        private void adxOutlookEvents_Quit(object sender, EventArgs e)
        {
            try
            {
                if (NewFastShutdownBehavior)
                {
                    // See other comments about removing and old and new behavior. If new shutdown behavior
                    // is incorrectly enabled, this will likely result in Outlook not unloading the Add-In.
                    ShutdownInternal();
                }
            }
            catch (Exception err)
            {
                RaiseError(new caltevia.Common.Core.EventArgs.ExceptionEventArgs(err));
            }
        }

        /// <summary>
        /// True only for host major version 14 or later with the Preferred behavior. Then Quit
        /// drives shutdown; otherwise AddinBeginShutdown does.
        /// </summary>
        private bool NewFastShutdownBehavior
        {
            get
            {
                return _adxAddinModule.HostMajorVersion >= 14 && _adxAddinModule.OutlookShutdownBehavior == OutlookShutdownBehavior.Preferred;
            }
        }

        private void ShutdownInternal()
        {
            // Read before the fields are cleared, because the property dereferences
            // _adxAddinModule.
            bool newFastShutdownBehavior = NewFastShutdownBehavior;

            // Unhook before raising Shutdown, so neither event can reach ShutdownInternal a second
            // time.
            _adxAddinModule.AddinBeginShutdown -= AddinModule_AddinBeginShutdown;
            _adxOutlookAppEvents.Quit -= adxOutlookEvents_Quit;

            _adxAddinModule = null;
            _adxOutlookAppEvents = null;

            RaiseShutdown(new ShutdownEventArgs(newFastShutdownBehavior));
        }

        public class ShutdownEventArgs : EventArgs
        {
            public ShutdownEventArgs(bool newFastShutdownBehavior)
            {
                NewFastShutdownBehavior = newFastShutdownBehavior;
            }

            public bool NewFastShutdownBehavior { get; private set; }
        }
    }
}
