/*
 * Defines what every debug timer must offer: starting and stopping, the accumulated time in
 * milliseconds or as a TimeSpan, and a run counter that DebugTimers raises on each Start.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Debug
{
    public abstract class DebugTimerBase
    {
        public abstract long ElapsedMilliseconds { get; }

        public abstract TimeSpan ElapsedTime { get; }

        public abstract void Start();

        public abstract void Stop();

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use property ElapsedMilliseconds or ElapsedTime instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long GetElapsedMilliseconds()
        {
            return this.ElapsedMilliseconds;
        }

        /// <summary>
        /// Start and Stop here never change this. DebugTimers.Start increments it before each
        /// start, so it counts starts, not completed intervals.
        /// </summary>
        public int Runs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
