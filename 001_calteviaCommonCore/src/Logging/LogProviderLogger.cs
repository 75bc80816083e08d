/*
 * Gives a class a named logger without holding a logger instance: every property and call reads
 * LogProvider.Current when it runs and forwards to it, passing the stored name first. Loggers
 * created in static fields before logging is configured therefore pick up a logger set later
 * through SetCurrentLogger, and until then they reach the no-op logger. Each level offers a plain
 * message, a message with format arguments and a message with an exception, matching the ILogger
 * method shapes.
 */
using System;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Logging
{

    /// <summary>
    /// Simple wrapper around a Logger instance obtained from the LogProvider
    /// </summary>
    public class LogProviderLogger
    {
        /// <summary>
        /// Fixed at construction and sent as the first argument of every ILogger call.
        /// </summary>
        private readonly string _name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LogProviderLogger(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Level checks are read live as well, so a caller can test a level before building an
        /// expensive message; the answer can change if another logger is set between the check and
        /// the call.
        /// </summary>
        public bool IsTraceEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsTraceEnabled; }
        }

        public bool IsDebugEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LogProvider.Current.IsFatalEnabled; }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _name; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trace(string message)
        {
            // Current is read once under LogProvider's read lock, which is released before Trace
            // runs, so the logging itself happens outside the lock.
            LogProvider.Current.Trace(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Trace(string message, params object[] args)
        {
            // args are passed on as an array without formatting here; formatting, if any, is left
            // to the current logger.
            LogProvider.Current.Trace(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TraceException(string message, Exception ex)
        {
            // The exception travels with the message; while the no-op logger is current nothing is
            // written.
            LogProvider.Current.TraceException(_name, message, ex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string message)
        {
            LogProvider.Current.Debug(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string message, params object[] args)
        {
            LogProvider.Current.Debug(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DebugException(string message, Exception ex)
        {
            LogProvider.Current.DebugException(_name, message, ex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string message)
        {
            LogProvider.Current.Info(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string message, params object[] args)
        {
            LogProvider.Current.Info(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InfoException(string message, Exception ex)
        {
            LogProvider.Current.InfoException(_name, message, ex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warn(string message)
        {
            LogProvider.Current.Warn(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warn(string message, params object[] args)
        {
            LogProvider.Current.Warn(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WarnException(string message, Exception ex)
        {
            LogProvider.Current.WarnException(_name, message, ex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string message)
        {
            LogProvider.Current.Error(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string message, params object[] args)
        {
            LogProvider.Current.Error(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ErrorException(string message, Exception ex)
        {
            // InstalledOfficeVersionHelper reports its registry and file-version failures through
            // this method.
            LogProvider.Current.ErrorException(_name, message, ex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fatal(string message)
        {
            LogProvider.Current.Fatal(_name, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Fatal(string message, params object[] args)
        {
            LogProvider.Current.Fatal(_name, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FatalException(string message, Exception ex)
        {
            // Forwards like every other level; nothing here stops execution or rethrows after a
            // fatal entry.
            LogProvider.Current.FatalException(_name, message, ex);
        }
    }
}
