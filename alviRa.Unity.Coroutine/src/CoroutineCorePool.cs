/*
 * Recycles CoroutineCore objects on a stack. Pop reuses a released core or builds a new one, and
 * Push, called when the updater drops a core, clears it first.
 */
using System.Collections;
using System.Collections.Generic;

namespace alviRa.Unity
{
    internal static class CoroutineCorePool
    {
        private static readonly Stack<CoroutineCore> coroutineStack = new Stack<CoroutineCore>();

        public static CoroutineCore Pop(IEnumerator enumerator)
        {
            if (coroutineStack.Count == 0)
            {
                return new CoroutineCore(enumerator);
            }

            var coroutine = coroutineStack.Pop();
            // Initialize replaces the enumerator and sets the state back to Running.
            coroutine.Initialize(enumerator);

            return coroutine;
        }

        public static void Push(CoroutineCore coroutine)
        {
            coroutine.Release();
            coroutineStack.Push(coroutine);
        }
    }
}
