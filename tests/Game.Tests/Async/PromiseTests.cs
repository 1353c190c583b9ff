/*
 * Checks Promise and Coroutine. A result or a fault set on a promise reaches its ContinueWith
 * continuation at once, and WhenAll completes only after every input has. A Coroutine, advanced by
 * engine frames, waits on each promise it yields and ends with the last value yielded, or faults
 * when its iterator throws.
 */
using System;
using System.Collections;
using Assets.Plugins.Async;
using Xunit;

namespace Game.Tests.Async
{
    public class PromiseTests : EngineTest
    {
        [Fact]
        public void ResultFlowsThroughContinuation()
        {
            var promise = new Promise<int>();
            // The continuation is only registered here, so doubled stays incomplete until promise
            // gets a result.
            var doubled = promise.ContinueWith(p => p.GetResult() * 2);
            Assert.False(doubled.IsCompleted);

            // No frames pass before the asserts, so the continuation runs inside SetResult: 21
            // doubled gives 42.
            promise.SetResult(21);

            Assert.True(doubled.IsCompleted);
            Assert.Equal(42, doubled.GetResult());
        }

        [Fact]
        public void FaultReachesContinuationAndGetResultRethrows()
        {
            var promise = new Promise<int>();
            var next = promise.ContinueWith(p => p.GetResult() + 1);

            promise.SetFailed(new InvalidOperationException("down"));

            Assert.True(next.HasErrors);
            // Unwrap is needed to reach the original exception type through Error.
            Assert.IsType<InvalidOperationException>(next.Error.Unwrap());
            Assert.Throws<InvalidOperationException>(() => promise.GetResult());
            // A failed promise stays failed: TrySetResult returns false instead of throwing.
            Assert.False(promise.TrySetResult(1));
        }

        [Fact]
        public void ExceptionInContinuationFaultsItsPromise()
        {
            var promise = new Promise<int>();
            // The type argument is written out because a lambda that only throws gives nothing to
            // infer it from.
            var next = promise.ContinueWith<int>(p => { throw new ArgumentException("bad"); });

            promise.SetResult(1);

            Assert.True(next.HasErrors);
            Assert.IsType<ArgumentException>(next.Error.Unwrap());
        }

        [Fact]
        public void WhenAllWaitsForEveryPromise()
        {
            var a = new Promise<int>();
            var b = new Promise<int>();
            var all = Promise.WhenAll(a, b);

            a.SetResult(1);
            Assert.False(all.IsCompleted);
            b.SetResult(2);

            Assert.True(all.IsCompleted);
        }

        [Fact]
        public void CoroutineAwaitsYieldedPromiseAndEndsWithYieldedValue()
        {
            var server = new Promise<string>();
            var coroutine = new Coroutine<string>(Login(server));
            // The first frame passes the yield of null; after that the coroutine waits on the
            // unfinished server promise.
            Frames(3);
            Assert.False(coroutine.IsCompleted);

            server.SetResult("token");
            // Two frames after the result are enough for Login to resume, yield "token!" and
            // finish.
            Frames(2);

            Assert.True(coroutine.IsCompleted);
            Assert.Equal("token!", coroutine.GetResult());
        }

        [Fact]
        public void CoroutineGoesOnAfterFaultedYieldedPromise()
        {
            var server = new Promise<string>();
            var coroutine = new Coroutine<string>(Login(server));

            // The fault does not spread to the coroutine: Login resumes, sees HasErrors and yields
            // "retry".
            server.SetFailed(new TimeoutException());
            Frames(3);

            Assert.Equal("retry", coroutine.GetResult());
        }

        [Fact]
        public void ExceptionInsideCoroutineFaultsIt()
        {
            var coroutine = new Coroutine(Throwing());
            Frames(2);

            Assert.True(coroutine.HasErrors);
            Assert.IsType<InvalidOperationException>(coroutine.Error.Unwrap());
        }

        /// <summary>
        /// Yielding null waits one frame; yielding a promise waits until it completes, with a
        /// result or with a fault.
        /// </summary>
        private static IEnumerable Login(Promise<string> server)
        {
            yield return null;
            yield return server;
            if (server.HasErrors)
            {
                yield return "retry";
                yield break;
            }
            yield return server.GetResult() + "!";
        }

        private static IEnumerable Throwing()
        {
            yield return null;
            throw new InvalidOperationException();
        }
    }
}
