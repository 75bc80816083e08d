/*
 * Implements ILogger as a logger that records nothing: every level reports itself disabled and
 * every write method returns at once without using its arguments. Any caller holding this instance
 * can call any member at any level with no output and no side effects.
 */
using System;
using System.Windows.Forms;

namespace caltevia.Common.Core.Logging
{
    internal class NullLogger : ILogger
    {
        /// <summary>
        /// All six level flags return false, so callers that check a flag before building a message
        /// skip that work entirely.
        /// </summary>
        public bool IsTraceEnabled { get { return false; } }
        public bool IsDebugEnabled { get { return false; } }
        public bool IsInfoEnabled { get { return false; } }
        public bool IsWarnEnabled { get { return false; } }
        public bool IsErrorEnabled { get { return false; } }
        public bool IsFatalEnabled { get { return false; } }

        public void Trace(string source, string message) { }
        /// <summary>
        /// The args array is never combined with message, so placeholders that do not match the
        /// arguments cause no error here.
        /// </summary>
        public void Trace(string source, string message, params object[] args) { }
        /// <summary>
        /// The exception is neither recorded nor rethrown; it is simply dropped.
        /// </summary>
        public void TraceException(string source, string message, Exception ex) { }

        public void Debug(string source, string message) { }
        public void Debug(string source, string message, params object[] args) { }
        public void DebugException(string source, string message, Exception ex) { }

        public void Info(string source, string message) { }
        public void Info(string source, string message, params object[] args) { }
        public void InfoException(string source, string message, Exception ex) { }

        public void Warn(string source, string message) { }
        public void Warn(string source, string message, params object[] args) { }
        public void WarnException(string source, string message, Exception ex) { }
        
        public void Error(string source, string message) { }
        public void Error(string source, string message, params object[] args) { }
        public void ErrorException(string source, string message, Exception ex) { }

        public void Fatal(string source, string message) { }
        public void Fatal(string source, string message, params object[] args) { }
        /// <summary>
        /// Fatal behaves like every other level: nothing is written and the process is not stopped.
        /// </summary>
        public void FatalException(string source, string message, Exception ex) { }
    }
}
