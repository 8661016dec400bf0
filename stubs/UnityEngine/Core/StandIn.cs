// Stand-in for Unity's player loop: not the engine. StandIn.Step is the stand-in hook that runs one frame;
// the tests and the game's start (stubs/Player) share it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static partial class StandIn
    {
        private static readonly FrameSynchronizationContext context = new FrameSynchronizationContext();
        private static readonly List<(Object, float)> pendingDestroy = new List<(Object, float)>();
        private static float fixedTimeLeft;

        /// <summary>Physics parts of the stand-in hook in here; it runs once per fixed step.</summary>
        internal static event Action<float> onFixedStep;

        /// <summary>Runs in every frame after LateUpdate (audio and video bookkeeping).</summary>
        internal static event Action<float> onEndOfFrame;

        /// <summary>
        /// One frame: advances Time, runs FixedUpdate steps, Start, Update, the awaited continuations
        /// posted to the frame thread's SynchronizationContext, LateUpdate, then the pending destroys.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Install();

            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            fixedTimeLeft += Time.deltaTime;
            while (fixedTimeLeft >= Time.fixedDeltaTime)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                ForEachLive(b => b.started, "FixedUpdate");
                onFixedStep?.Invoke(Time.fixedDeltaTime);
            }

            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started || !IsLive(behaviour)) continue;
                behaviour.started = true;
                Messages.Send(behaviour, "Start");
            }
            ForEachLive(b => b.started, "Update");
            context.Run();
            ForEachLive(b => b.started, "LateUpdate");
            onEndOfFrame?.Invoke(deltaTime);

            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                (Object obj, float delay) = pendingDestroy[i];
                if (delay > 0f)
                {
                    pendingDestroy[i] = (obj, delay - Time.deltaTime);
                    continue;
                }
                pendingDestroy.RemoveAt(i--);
                Object.DestroyImmediate(obj);
            }
        }

        /// <summary>Installs the frame thread's SynchronizationContext on the calling thread.</summary>
        public static void Install()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, delay));

        /// <summary>A scene load: every scene object not kept by DontDestroyOnLoad goes.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in GameObject.sceneObjects.ToArray())
            {
                if (go.transform.parent == null && !go.keptAcrossLoads) Object.DestroyImmediate(go);
            }
        }

        private static bool IsLive(Behaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.live;

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> result = new List<Behaviour>();
            foreach (GameObject go in GameObject.sceneObjects.ToArray())
            {
                if (!go.live) continue;
                foreach (Component component in go.components)
                {
                    if (component is Behaviour behaviour && behaviour.enabled) result.Add(behaviour);
                }
            }
            return result;
        }

        private static void ForEachLive(Predicate<Behaviour> filter, string message)
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (filter(behaviour) && IsLive(behaviour) && Messages.Has(behaviour, message)) Messages.Send(behaviour, message);
            }
        }

        /// <summary>Unity's context: continuations posted from any thread run on the frame thread in the next frame.</summary>
        private sealed class FrameSynchronizationContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            internal void Run()
            {
                int count = queue.Count;
                while (count-- > 0 && queue.TryDequeue(out (SendOrPostCallback callback, object state) item))
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static partial class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor { get; set; }
        public static int targetFrameRate { get; set; } = -1;
    }
}
