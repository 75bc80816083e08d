/*
 * Measures wall-clock time with a Stopwatch created on the first Start. Stopwatch.Start resumes
 * rather than restarts, so repeated Start and Stop pairs add up to one total.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Debug
{
    public class StopwatchTimerInstance : DebugTimerBase
    {
        private Stopwatch m_Stopwatch;

        public override long ElapsedMilliseconds
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (long)this.ElapsedTime.TotalMilliseconds;
            }
        }

        public override TimeSpan ElapsedTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The Stopwatch exists only after the first Start, so reading this earlier throws
                // a NullReferenceException.
                return this.m_Stopwatch.Elapsed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Start()
        {
            if (this.m_Stopwatch == null)
                this.m_Stopwatch = new Stopwatch();
            this.m_Stopwatch.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop()
        {
            this.m_Stopwatch.Stop();
        }
    }
}
