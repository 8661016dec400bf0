/*
 * Tests the event types of alviRa.Event by recording each handler call in a list and comparing the
 * order. The cases are plain events, removal during an invoke, async events whose handlers are
 * awaited in turn, and Function, which holds one value provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using alviRa.Event;
using Xunit;

namespace Tests.Event
{
    public class EventTests
    {
        [Fact]
        public void HandlersRunNewestFirstOnceHandlersFirstAndOnceHandlersGo()
        {
            var calls = new List<string>();
            var e = new alviRa.Event.Event<int>();
            e += x => calls.Add("A" + x);
            e += x => calls.Add("B" + x);
            // A once-handler registered during an invoke runs on the next one.
            e.RegisterOnce(x => { calls.Add("once" + x); e.RegisterOnce(y => calls.Add("later" + y)); });

            e.Invoke(1);
            e.Invoke(2);
            e.Invoke(3);

            // A was added before B. The order once1, B1, A1 shows that once-handlers run first and
            // then the newest handler. "later" runs only on the second invoke, and nothing
            // once-registered is left for the third.
            Assert.Equal(new[] { "once1", "B1", "A1", "later2", "B2", "A2", "B3", "A3" }, calls);
        }

        [Fact]
        public void RemovalDuringInvokeIsDeferredUntilTheCallEnds()
        {
            var calls = new List<string>();
            var e = new alviRa.Event.Event();
            Action a = () => calls.Add("A");
            e += a;
            e += () => { calls.Add("B"); e -= a; };

            // B runs first and removes A, yet A still runs in that same invoke. On the second
            // invoke only B is left.
            e.Invoke();
            e.Invoke();

            Assert.Equal(new[] { "B", "A", "B" }, calls);
        }

        [Fact]
        public void AsyncHandlersAreAwaitedOneAfterAnother()
        {
            var calls = new List<string>();
            var first = new TaskCompletionSource<bool>();
            var e = new AsyncEvent<int, int>();
            e += async (a, b) => { calls.Add("A start"); await Task.Yield(); calls.Add("A end"); };
            e += async (a, b) => { calls.Add("B start"); await first.Task; calls.Add("B end"); };

            Task running = e.Invoke(1, 2);
            // Only B, the newest handler, has started. It waits on first, and A does not start
            // until B's task completes.
            Assert.Equal(new[] { "B start" }, calls);
            first.SetResult(true);
            running.Wait();

            Assert.Equal(new[] { "B start", "B end", "A start", "A end" }, calls);
        }

        [Fact]
        public void FunctionHoldsOneProviderAndAOnceProviderClearsAfterUse()
        {
            var f = new Function<int>();
            // With no provider registered, Invoke throws.
            Assert.Throws<Exception>(() => f.Invoke());

            Func<int> one = () => 1;
            f += one;
            // Removing a different lambda with the same body leaves the registered provider in
            // place.
            f -= () => 1;
            Assert.Equal(1, f.Invoke());
            f -= one;
            Assert.False(f.registered);

            // A once provider registered during the call is the next one.
            f.RegisterOnce(() => { f.RegisterOnce(() => 3); return 2; });
            Assert.Equal(2, f.Invoke());
            Assert.Equal(3, f.Invoke());
            Assert.False(f.registered);
        }
    }
}
