/*
 * Rate limiter that reports true at most once per given interval, measured in DateTime ticks.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;

    public class TimeElapser
    {
        public TimeElapser(bool startNow)
        {
            // Zero makes the first TimeIsElapsed call succeed for any interval.
            this.LastUpdateTime = startNow ? DateTime.Now.Ticks : 0;
        }

        public long LastUpdateTime { get; private set; }

        public bool TimeIsElapsed(float seconds)
        {
            var now = DateTime.Now.Ticks;
            // One second is 10,000,000 ticks, so 0.5 seconds needs 5,000,000 ticks since the last
            // success; a failed check leaves the stored time unchanged.
            if (now - this.LastUpdateTime < (long)(seconds * TimeSpan.TicksPerSecond))
            {
                return false;
            }

            this.LastUpdateTime = now;
            return true;
        }

        public void DropLastUpdateTime()
        {
            this.LastUpdateTime = DateTime.Now.Ticks;
        }
    }
}
