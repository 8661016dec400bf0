/*
 * Static entry point for starting coroutines. Its static constructor creates one hidden
 * CoroutineUpdater on a GameObject that is kept across scene loads. Each start pops a pooled core,
 * wraps it in a Coroutine handle and passes the core to the updater, which runs the first step
 * before returning. The owner overloads also register the handle with a CoroutineOwner, so
 * destroying the owner stops it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace alviRa.Unity
{
    public static class CoroutineStarter
    {
        private static readonly CoroutineUpdater coroutineUpdater;

        static CoroutineStarter()
        {
            var gameObject = new GameObject("Coroutine Updater");
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            coroutineUpdater = gameObject.AddComponent<CoroutineUpdater>();

            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }

        static public Coroutine Start(IEnumerator enumerator) => StartWithName(enumerator, null);
        static public Coroutine Start(IEnumerator enumerator, GameObject owner)
        {
            // CoroutineOwner builds its list in Awake, which Unity does not run for a component
            // added to an inactive GameObject.
            if (!owner.activeInHierarchy)
                throw new Exception("[CoroutineStarter.Start] 协程所有者必须处于完全激活状态才可以启动协程");

            if (!owner.TryGetComponent(out CoroutineOwner coroutineOwner))
            {
                coroutineOwner = owner.AddComponent<CoroutineOwner>();
            }

            // The routine has already taken its first step here; if it ended at once, it is not
            // running and AddCoroutine leaves it out.
            var coroutine = Start(enumerator);
            coroutineOwner.AddCoroutine(coroutine);
            return coroutine;
        }
        /// <summary>
        /// The function is called once, right here, to get the enumerator.
        /// </summary>
        static public Coroutine Start(Func<IEnumerator> enumeratorFunction) => Start(enumeratorFunction());
        static public Coroutine Start(Func<IEnumerator> enumeratorFunction, GameObject owner) => Start(enumeratorFunction(), owner);
        static public Coroutine StartWithName(IEnumerator enumerator, string name)
        {
            var coroutineCore = CoroutineCorePool.Pop(enumerator);
            coroutineCore.name = name;

            // The handle is created before Add, so it is already subscribed to onCompleted when
            // the first step runs.
            var coroutine = new Coroutine(coroutineCore);
            Add(coroutineCore);
            return coroutine;
        }
        static public Coroutine StartWithName(Func<IEnumerator> enumeratorFunction, string name) => StartWithName(enumeratorFunction(), name);

        internal static void Add(CoroutineCore coroutineCore) => coroutineUpdater.AddCoroutineCore(coroutineCore);
        internal static void Remove(CoroutineCore coroutineCore) => coroutineUpdater.RemoveCoroutineCore(coroutineCore);
    }
}
