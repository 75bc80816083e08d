/*
 * Defines a logging contract with six severity levels, from Trace up to Fatal. Each level has an
 * enabled flag and three methods: a plain message, a message with params arguments, and a message
 * with an exception. Every method takes a source string alongside the message.
 */
using System;

namespace caltevia.Common.Core.Logging
{
    public interface ILogger
    {
        #region Properties
        /// <summary>
        /// These flags let a caller test a level before building a costly message.
        /// </summary>
        bool IsTraceEnabled
        {
            get;
        }

        bool IsDebugEnabled
        {
            get;
        }

        bool IsInfoEnabled
        {
            get;
        }

        bool IsWarnEnabled
        {
            get;
        }

        bool IsErrorEnabled
        {
            get;
        }

        bool IsFatalEnabled
        {
            get;
        }
        #endregion

        #region Methods
        void Trace(String source, String message);

        /// <summary>
        /// The params overload takes the message together with extra values, so a caller can pass
        /// them unjoined.
        /// </summary>
        void Trace(String source, String message, params Object[] args);

        /// <summary>
        /// The exception variants carry the exception object as its own argument instead of folding
        /// it into the message text.
        /// </summary>
        void TraceException(String source, String message, Exception ex);

        void Debug(String source, String message);

        void Debug(String source, String message, params Object[] args);

        void DebugException(String source, String message, Exception ex);

        void Info(String source, String message);

        void Info(String source, String message, params Object[] args);

        void InfoException(String source, String message, Exception ex);

        void Warn(String source, String message);

        void Warn(String source, String message, params Object[] args);

        void WarnException(String source, String message, Exception ex);

        void Error(String source, String message);

        void Error(String source, String message, params Object[] args);

        void ErrorException(String source, String message, Exception ex);

        void Fatal(String source, String message);

        void Fatal(String source, String message, params Object[] args);

        void FatalException(String source, String message, Exception ex);
        #endregion
    }
}
