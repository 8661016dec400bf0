/*
 * Keeps a list of the live coroutine handles it started or was given and drops each one as its
 * onFinished fires, so Stop can end all of them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace alviRa.Unity
{
    public class CoroutineGroup
    {
        private readonly List<Coroutine> coroutineList = new List<Coroutine>();
        private bool stopping = false;

        public int count => coroutineList.Count;

        public void Stop()
        {
            // Each Stop raises onFinished. This flag makes those handlers skip Remove so the
            // foreach is not disturbed, and the list is cleared afterward.
            stopping = true;

            foreach (var coroutine in coroutineList)
            {
                coroutine.Stop();
            }

            stopping = false;

            coroutineList.Clear();
        }
        public void Add(Coroutine coroutine)
        {
            // An ended handle never raises onFinished again, so it is not kept. Duplicates are
            // ignored.
            if (!coroutine.running) return;
            if (coroutineList.Contains(coroutine)) return;

            coroutine.onFinished += () =>
            {
                //正在停止当前协程组时协程会全部停止,如果这里先于协程停止前移除协程会造成集合修改异常
                if (stopping) return;

                coroutineList.Remove(coroutine);
            };

            coroutineList.Add(coroutine);
        }
        public void Clear(bool stop = true)
        {
            if (stop)
            {
                Stop();
            }
            else
            {
                // Forgets the handles without stopping them. Their onFinished handlers stay
                // attached and later find nothing to remove.
                coroutineList.Clear();
            }
        }
        public Coroutine Start(IEnumerator enumerator) => StartWithName(enumerator, null);
        public Coroutine Start(Func<IEnumerator> enumeratorFunction) => Start(enumeratorFunction());
        public Coroutine StartWithName(IEnumerator enumerator, string name)
        {
            var coroutineCore = CoroutineCorePool.Pop(enumerator);
            coroutineCore.name = name;

            var coroutine = new Coroutine(coroutineCore);
            coroutine.onFinished += () =>
            {
                if (stopping) return;

                coroutineList.Remove(coroutine);
            };
            // The handle is listed before CoroutineStarter.Add runs the first step, so a coroutine
            // that ends in that step is removed again by its handler.
            coroutineList.Add(coroutine);

            CoroutineStarter.Add(coroutineCore);

            return coroutine;
        }
    }
}
