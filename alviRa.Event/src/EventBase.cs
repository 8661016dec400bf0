using System.Collections.Generic;

namespace alviRa.Event
{
    /// <summary>
    /// Holds handlers for one event. Removal requested during an invoke is deferred so the lists do
    /// not shift under the running loops.
    /// </summary>
    public abstract class EventBase<T>
    {
        protected readonly List<T> onceEventList = new();
        protected readonly List<T> waitForRemoveList = new();
        protected readonly List<T> permanentEventList = new();
        private readonly List<T> waitForAddOnceList = new();
        
        private bool invoking;

        public void Register(T callback)
        {
            permanentEventList.Add(callback);
        }

        /// <summary>
        /// While invoking, removal is queued and applied in InvokeAfter. List.Remove drops only the
        /// first matching entry.
        /// </summary>
        public void Unregister(T callback)
        {
            if (invoking)
            {
                waitForRemoveList.Add(callback);
                return;
            }
            onceEventList.Remove(callback);
            permanentEventList.Remove(callback);
        }

        /// <summary>
        /// While invoking, the handler waits for the next invoke, since this one has passed it.
        /// </summary>
        public void RegisterOnce(T callback)
        {
            if (invoking)
            {
                waitForAddOnceList.Add(callback);
                return;
            }
            onceEventList.Add(callback);
        }

        protected void InvokeBefore()
        {
            invoking = true;
        }

        protected void InvokeAfter()
        {
            invoking = false;
            // Once-handlers are discarded after every invocation, whether or not anyone
            // unregistered them; those registered during it wait for the next.
            onceEventList.Clear();
            onceEventList.AddRange(waitForAddOnceList);
            waitForAddOnceList.Clear();
            if (waitForRemoveList.Count == 0)
            {
                return;
            }
            foreach (T callback in waitForRemoveList)
            {
                onceEventList.Remove(callback);
                permanentEventList.Remove(callback);
            }
            waitForRemoveList.Clear();
        }
    }
}
