/*
 * Wraps a System.Threading.Timer behind a narrow API for rescheduling and disposing it.
 */
using System;
using System.Threading;

namespace Assets.Scripts.Game.Net
{
    public sealed class UnityTimer : IDisposable
    {
        private readonly Timer timer;

        public UnityTimer(TimerCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            // Built with no due time, so nothing fires until Change is first called.
            timer = new Timer(callback);
        }

        public void Change(int dueTimeMs, int periodMs)
        {
            timer.Change(dueTimeMs, periodMs);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
