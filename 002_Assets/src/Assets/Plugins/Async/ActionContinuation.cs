/*
 * Declares a continuation callback that takes a Promise<T> as its only argument.
 */
namespace Assets.Plugins.Async
{
    public delegate void ActionContinuation<T>(Promise<T> promise);
}
