/*
 * A logger that records every call in memory. Each call adds one level|source|message line to
 * Lines, and the Exception variants also add their exception to Exceptions. Every level reports
 * itself enabled, so nothing is filtered before it reaches Add.
 */
using System;
using System.Collections.Generic;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.Tests
{
    public sealed class RecordingLogger : ILogger
    {
        /// <summary>
        /// Lines keeps the calls in order, one entry each; for example Error("S", "x {0}", 1) adds
        /// "Error|S|x 1".
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        public readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// Only the params overloads pass args. Plain messages are therefore kept as given, braces
        /// included, while formatted messages go through string.Format. The Exception overloads
        /// record their message unformatted.
        /// </summary>
        void Add(string level, string source, string message, object[] args = null, Exception ex = null)
        {
            Lines.Add(level + "|" + source + "|" + (args == null ? message : string.Format(message, args)));
            if (ex != null) Exceptions.Add(ex);
        }

        /// <summary>
        /// Callers that check a level before logging therefore always go on to call Add.
        /// </summary>
        public bool IsTraceEnabled => true;
        public bool IsDebugEnabled => true;
        public bool IsInfoEnabled => true;
        public bool IsWarnEnabled => true;
        public bool IsErrorEnabled => true;
        public bool IsFatalEnabled => true;
        public void Trace(string s, string m) => Add("Trace", s, m);
        public void Trace(string s, string m, params object[] a) => Add("Trace", s, m, a);
        public void TraceException(string s, string m, Exception e) => Add("Trace", s, m, null, e);
        public void Debug(string s, string m) => Add("Debug", s, m);
        public void Debug(string s, string m, params object[] a) => Add("Debug", s, m, a);
        public void DebugException(string s, string m, Exception e) => Add("Debug", s, m, null, e);
        public void Info(string s, string m) => Add("Info", s, m);
        public void Info(string s, string m, params object[] a) => Add("Info", s, m, a);
        public void InfoException(string s, string m, Exception e) => Add("Info", s, m, null, e);
        public void Warn(string s, string m) => Add("Warn", s, m);
        public void Warn(string s, string m, params object[] a) => Add("Warn", s, m, a);
        public void WarnException(string s, string m, Exception e) => Add("Warn", s, m, null, e);
        public void Error(string s, string m) => Add("Error", s, m);
        public void Error(string s, string m, params object[] a) => Add("Error", s, m, a);
        public void ErrorException(string s, string m, Exception e) => Add("Error", s, m, null, e);
        public void Fatal(string s, string m) => Add("Fatal", s, m);
        public void Fatal(string s, string m, params object[] a) => Add("Fatal", s, m, a);
        public void FatalException(string s, string m, Exception e) => Add("Fatal", s, m, null, e);
    }
}
