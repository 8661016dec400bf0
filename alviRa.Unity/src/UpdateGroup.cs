/*
 * Collects the handles created through it so they can all be stopped together. Each Add call
 * delegates to the Updater, subscribes to the handle's onFinished so the handle leaves the
 * matching list when it ends on its own, and then records it. Stop raises the stopping flag, so
 * the callbacks that each handle's Stop fires leave the lists alone while they are enumerated, and
 * then clears all three lists.
 */
using System.Collections.Generic;

namespace alviRa.Unity
{
    public class UpdateGroup
    {
        private readonly List<UpdateHandle> updateHandleList = new List<UpdateHandle>();
        private readonly List<DelayCallHandle> delayCallHandleList = new List<DelayCallHandle>();
        private readonly List<RepeatCallHandle> repeatCallHandleList = new List<RepeatCallHandle>();
        private bool stopping = false;

        public void Stop()
        {
            stopping = true;

            foreach (UpdateHandle handle in updateHandleList)
            {
                handle.Stop();
            }

            foreach (DelayCallHandle handle in delayCallHandleList)
            {
                handle.Stop();
            }

            foreach (RepeatCallHandle handle in repeatCallHandleList)
            {
                handle.Stop();
            }

            updateHandleList.Clear();
            delayCallHandleList.Clear();
            repeatCallHandleList.Clear();

            // Reset so that handles added after this Stop remove themselves again when they
            // finish.
            stopping = false;
        }

        public UpdateHandle AddUpdate(System.Action function)
        {
            // Adapter that drops the frame delta for callers that do not need it.
            return AddUpdate(_ => function());
        }

        public UpdateHandle AddUpdate(System.Action<float> function)
        {
            UpdateHandle handle = Updater.AddUpdate(function);

            handle.onFinished += () =>
            {
                if (stopping)
                {
                    return;
                }

                // Reached when the handle ends by itself, such as a delay call that has fired, or
                // through a direct Stop on the handle.
                updateHandleList.Remove(handle);
            };

            updateHandleList.Add(handle);

            return handle;
        }

        public DelayCallHandle AddDelayCall(float delay, System.Action function)
        {
            DelayCallHandle handle = Updater.AddDelayCall(delay, function);

            handle.onFinished += () =>
            {
                if (stopping)
                {
                    return;
                }

                delayCallHandleList.Remove(handle);
            };

            delayCallHandleList.Add(handle);
            return handle;
        }

        public RepeatCallHandle AddRepeatCall(float interval, System.Action function)
        {
            RepeatCallHandle handle = Updater.AddRepeatCall(interval, function);

            handle.onFinished += () =>
            {
                if (stopping)
                {
                    return;
                }

                repeatCallHandleList.Remove(handle);
            };

            repeatCallHandleList.Add(handle);
            return handle;
        }
    }
}
