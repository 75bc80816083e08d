/*
 * Measures processor time rather than wall-clock time. It samples the whole process's
 * TotalProcessorTime at Start and at Stop, and adds each interval to a running total. While
 * started, ElapsedTime also includes the interval so far. Stop relies on a preceding Start,
 * because it reads the recorded start value.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Debug
{
    public class ProcessorTimerInstance : DebugTimerBase
    {
        private readonly Process m_Process;
        /// <summary>
        /// Sum of all finished Start–Stop intervals. This class never resets it, so a fresh total
        /// needs a new instance.
        /// </summary>
        private TimeSpan m_TotalRunProcessorTime;
        private TimeSpan? m_StartProcessorTime;
        private TimeSpan? m_StopProcessorTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProcessorTimerInstance()
        {
            this.m_Process = Process.GetCurrentProcess();
        }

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
                // Example: a total of 50 ms, started at 2.000 s of processor time, with the
                // process now at 2.030 s, gives 80 ms. Time spent on every thread of the process
                // counts, not only the calling thread.
                TimeSpan? nullable = this.m_StartProcessorTime;
                if (!nullable.HasValue)
                    return this.m_TotalRunProcessorTime;
                return this.m_TotalRunProcessorTime + (this.m_Process.TotalProcessorTime - nullable.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Start()
        {
            this.m_StartProcessorTime = new TimeSpan?(this.m_Process.TotalProcessorTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop()
        {
            this.m_StopProcessorTime = new TimeSpan?(this.m_Process.TotalProcessorTime);
            this.m_TotalRunProcessorTime += this.m_StopProcessorTime.Value - this.m_StartProcessorTime.Value;
            // Clearing the start value marks the timer as stopped, so ElapsedTime then returns
            // only the total.
            this.m_StartProcessorTime = new TimeSpan?();
            this.m_StopProcessorTime = new TimeSpan?();
        }
    }
}
