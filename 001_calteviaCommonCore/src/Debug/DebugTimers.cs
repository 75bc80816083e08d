/*
 * Keeps named timers of one timer type in a dictionary and reports their totals. Callers reach the
 * single instance for a timer type through Current and pair Start(id) with Stop(id). Start creates
 * a timer the first time an id is used and counts a run each time. Stop only affects timers that
 * already exist. Reset drops one timer and Clear drops all of them, so the next Start on those ids
 * begins again at zero time and zero runs. Both report methods sort the timers by id and print
 * their milliseconds and runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace caltevia.Common.Core.Debug
{
    public class DebugTimers<T> where T : DebugTimerBase, new()
    {
        private Dictionary<string, T> m_Timers;
        /// <summary>
        /// Each closed generic type has its own static field.
        /// DebugTimers&lt;StopwatchTimerInstance&gt; and DebugTimers&lt;ProcessorTimerInstance&gt;
        /// therefore hold separate instances and separate timers.
        /// </summary>
        private static DebugTimers<T> m_Current;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DebugTimers()
        {
            this.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            this.m_Timers = new Dictionary<string, T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSummaryReport()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Example: a timer "Load" with 120 ms over 3 runs gives the line "Load: 120 ms in 3
            // runs".
            foreach (KeyValuePair<string, T> keyValuePair in this.m_Timers.OrderBy<KeyValuePair<string, T>, string>((Func<KeyValuePair<string, T>, string>)(x => x.Key)))
                stringBuilder.AppendLine(string.Format("{0}: {1} ms in {2} runs", (object)keyValuePair.Key, (object)keyValuePair.Value.ElapsedMilliseconds, (object)keyValuePair.Value.Runs));
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSummaryReportCsv(string separator = ";")
        {
            StringBuilder stringBuilder = new StringBuilder();
            // With the default separator the header is "Timer;Ms;Runs", and the same timer gives
            // the row "Load;120;3".
            stringBuilder.AppendLine(string.Join(separator, "Timer", "Ms", "Runs"));
            foreach (KeyValuePair<string, T> keyValuePair in this.m_Timers.OrderBy<KeyValuePair<string, T>, string>((Func<KeyValuePair<string, T>, string>)(x => x.Key)))
                stringBuilder.AppendLine(string.Join(separator, (object)keyValuePair.Key, (object)keyValuePair.Value.ElapsedMilliseconds, (object)keyValuePair.Value.Runs));
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset(string id)
        {
            this.m_Timers.Remove(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start(string id)
        {
            T obj;
            if (!this.m_Timers.TryGetValue(id, out obj))
            {
                obj = new T();
                this.m_Timers.Add(id, obj);
            }
            // The run is counted before the timer starts, so a run whose Stop is never called
            // still counts.
            ++obj.Runs;
            obj.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop(string id)
        {
            T obj;
            // Stop on an id that was never started, or was reset or cleared, is ignored.
            if (!this.m_Timers.TryGetValue(id, out obj))
                return;
            obj.Stop();
        }

        public static DebugTimers<T> Current
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (DebugTimers<T>.m_Current == null)
                    DebugTimers<T>.m_Current = new DebugTimers<T>();
                return DebugTimers<T>.m_Current;
            }
        }
    }
}
