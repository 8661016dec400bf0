// Stand-in for Unity's UnityEngine.Awaitable (Unity 2023): not the engine; only the members this project calls.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class Awaitable
    {
        private static readonly List<Awaitable> waiting = new List<Awaitable>();

        private readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
        private float timeLeft;

        static Awaitable() => StandIn.onEndOfFrame += Tick;

        /// <summary>Completes in the frame in which the given seconds of game time have passed.</summary>
        public static Awaitable WaitForSecondsAsync(float seconds)
        {
            Awaitable awaitable = new Awaitable { timeLeft = seconds };
            lock (waiting) waiting.Add(awaitable);
            return awaitable;
        }

        public TaskAwaiter GetAwaiter() => ((Task)completion.Task).GetAwaiter();

        private static void Tick(float deltaTime)
        {
            List<Awaitable> done = new List<Awaitable>();
            lock (waiting)
            {
                foreach (Awaitable awaitable in waiting)
                {
                    awaitable.timeLeft -= Time.deltaTime;
                    if (awaitable.timeLeft <= 0f) done.Add(awaitable);
                }
                waiting.RemoveAll(done.Contains);
            }
            foreach (Awaitable awaitable in done) awaitable.completion.SetResult(true);
        }
    }
}
