// Shared by the SDK stand-ins: runs a callback on the thread whose SynchronizationContext was captured (the engine's
// main thread, in its frame loop), or at once when there is none.
using System;
using System.Threading;

namespace Plugins
{
    internal static class MainThread
    {
        public static void Post(SynchronizationContext context, Action action)
        {
            if (context == null)
                action();
            else
                context.Post(state => ((Action)state)(), action);
        }

        public static void Post(Action action)
        {
            Post(SynchronizationContext.Current, action);
        }
    }
}
