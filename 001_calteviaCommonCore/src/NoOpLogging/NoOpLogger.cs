/*
 * Implements ILogger as a logger that discards everything: every level check returns false and
 * every Trace through Fatal method has an empty body. LogProvider installs it in its static
 * constructor and again whenever SetCurrentLogger receives null, so LogProvider.Current never
 * returns null and LogProviderLogger can forward calls without checking. The class holds no
 * fields, so nothing needs locking when one instance is shared, and callers that test a level
 * before formatting a message skip that work entirely.
 */
using System;
using System.Runtime.CompilerServices;

namespace NoOpLogging
{
    /// <summary>
    /// A null-out logger that does nothing
    /// </summary>
    class NoOpLogger : caltevia.Common.Core.Logging.ILogger 
    {
        #region Logger

        /// <summary>
        /// False
        /// </summary>
        public bool IsTraceEnabled
        {
            // Returning false lets callers that guard with IsTraceEnabled skip building trace
            // text; the guard only saves work, since Trace ignores its input anyway.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False
        /// </summary>
        public bool IsDebugEnabled
        {
            // A Debug call guarded by this check never evaluates its arguments, while an unguarded
            // call still builds them before they are dropped.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False
        /// </summary>
        public bool IsInfoEnabled
        {
            // Seen through LogProviderLogger.IsInfoEnabled while this logger is current; it turns
            // true only after a different logger is set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False
        /// </summary>
        public bool IsWarnEnabled
        {
            // Constant false regardless of which LogProviderLogger asks, because the checks take
            // no name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False
        /// </summary>
        public bool IsErrorEnabled
        {
            // Even error checks report false, so with this logger nothing is recorded at any
            // level, including failures logged by InstalledOfficeVersionHelper.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False
        /// </summary>
        public bool IsFatalEnabled
        {
            // Fatal is also off, so all six checks agree with the empty methods that follow.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trace(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trace(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TraceException(string name, string message, Exception o)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DebugException(string name, string message, Exception o)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InfoException(string name, string message, Exception o)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warn(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warn(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WarnException(string name, string message, Exception o)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ErrorException(string name, string message, Exception o)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fatal(string name, string message)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fatal(string name, string message, params object[] args)
        {
        }

        /// <summary>
        /// No-op
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FatalException(string name, string message, Exception o)
        {
        }

        #endregion
    }
}
