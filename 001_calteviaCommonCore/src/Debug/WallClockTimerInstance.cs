/*
 * Sums wall-clock time over Start/Stop intervals measured with DateTime.Now; closed intervals go
 * into a running total, and the open one is added on read.
 */
#region using

using System;

#endregion

namespace caltevia.Common.Core.Debug {
    public class WallClockTimerInstance : DebugTimerBase {
        public WallClockTimerInstance() {
        }

        public override long ElapsedMilliseconds
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (long) ElapsedTime.TotalMilliseconds; }
        }

        public override TimeSpan ElapsedTime
        {
            // While running, the open interval up to now is added, e.g. 3 s stored plus 2 s open
            // reads 5 s.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _prevTime + (!_lastStartTime.HasValue ? TimeSpan.Zero : (DateTime.Now - _lastStartTime.Value)); }
        }
        
        TimeSpan _prevTime = TimeSpan.Zero;
        DateTime? _lastStartTime = null;
        DateTime? _lastStopTime = null;
        

        public override void Start() {
            _lastStartTime = DateTime.Now;
        }

        public override void Stop() {
            _lastStopTime = DateTime.Now;
            // Stop requires a prior Start because it reads _lastStartTime.Value; clearing it marks
            // the timer idle.
            _prevTime += _lastStopTime.Value - _lastStartTime.Value;
            _lastStartTime = null;
            _lastStopTime = null;
        }
    }
}
