/*
 * Strips wrapper exceptions to reach the underlying cause, repeating until nothing is left to
 * peel.
 */
using System;
using System.Reflection;

namespace Assets.Plugins.Async
{
    public static class ExceptionUtils
    {
        public static Exception Unwrap(this Exception exception)
        {
            while (true)
            {
                var aggregateException = exception as AggregateException;
                if (aggregateException != null)
                {
                    // An aggregate of several errors has no single cause and is returned flattened.
                    aggregateException = aggregateException.Flatten();
                    if (aggregateException.InnerExceptions.Count != 1) return aggregateException;
                    exception = aggregateException.InnerExceptions[0];
                    continue;
                }

                var invocationException = exception as TargetInvocationException;
                // A TargetInvocationException wrapping a one-item AggregateException of an
                // IOException unwraps to the IOException. One with no inner exception is returned
                // as is, and null input returns null.
                if (invocationException != null && invocationException.InnerException != null)
                {
                    exception = invocationException.InnerException;
                    continue;
                }

                return exception;
            }
        }
    }
}
