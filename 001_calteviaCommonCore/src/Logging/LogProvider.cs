using System.Threading;
using NoOpLogging;

namespace caltevia.Common.Core.Logging
{
	/// <summary>
	/// Provides access to the logger currently in use.
	/// </summary>
	public static class LogProvider
	{
		/// <summary>
		/// A reader-writer lock lets many threads read Current at once while a swap of the logger
		/// excludes them all.
		/// </summary>
		private static readonly ReaderWriterLockSlim _synclock = new ReaderWriterLockSlim();	

		private static ILogger _currentLogger;

		/// <summary>
		/// The current logger being used
		/// </summary>
		public static ILogger Current
		{
			get
			{
				// Entering the lock inside try means ExitReadLock runs even if EnterReadLock
				// throws, and then it throws in turn because no read lock is held.
				try
				{
					_synclock.EnterReadLock();
					return _currentLogger;
				}
				finally
				{
					_synclock.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// Sets current log implementation.
		/// </summary>
		/// <param name="logger">The log implementation to set as current; null sets a logger that does nothing.</param>
		public static void SetCurrentLogger(ILogger logger)
		{
			try
			{
				_synclock.EnterWriteLock();
				// Null is replaced by a no-op logger so Current is never null and callers need no
				// null check.
				if (logger != null)
                {
					_currentLogger = logger;
                }
                else
                {
                    _currentLogger = new NoOpLogger();
                }
			}
			finally
			{
				_synclock.ExitWriteLock();
			}
		}

        /// <summary>
        /// Initializes the <see cref="LogProvider"/> class with a logger that does nothing.
        /// </summary>
        static LogProvider()
        {
            // Set before any access so Current is never null even when no logger is ever
            // registered.
            _currentLogger = new NoOpLogger();
        }
	}
}
