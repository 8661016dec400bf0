/*
 * Synchronous events taking zero to three arguments, built on the handler lists kept by EventBase.
 * Each Invoke marks the event as running, calls every once-handler and then every permanent
 * handler, each list from its newest entry to its oldest. InvokeAfter then drops the
 * once-handlers, moves in those registered during the call and applies removals queued meanwhile.
 * The + and - operators wrap Register and Unregister, so handlers added with + are permanent and
 * once-handlers need RegisterOnce.
 */
using System;

namespace alviRa.Event
{
    
    

    public class Event: EventBase<Action>
    {
        public void Invoke()
        {
            InvokeBefore();
            // Counting down from the count at entry means entries appended while handlers run lie
            // past the start index; with once-handlers X then Y, Y runs before X.
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                // An Unregister made inside a handler is only queued while invoking, so a handler
                // not yet reached in this pass is still called.
                onceEventList[i].Invoke();
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                // Permanent handlers run only after the whole once list, whatever order the two
                // kinds were registered in.
                permanentEventList[i].Invoke();
            }

            // Clearing the running state here is what makes later Unregister and RegisterOnce
            // calls act at once instead of being queued.
            InvokeAfter();
        }
        
        public static Event operator+(Event self, Action action)
        {
            // Register does not check for duplicates, so adding the same delegate twice makes it
            // run twice per Invoke.
            self.Register(action);
            return self;
        }
        public static Event operator-(Event self, Action action)
        {
            // List.Remove deletes only the first equal entry in each list, so a handler added
            // twice needs two removals.
            self.Unregister(action);
            return self;
        }
    }

    
    public class Event<T> : EventBase<Action<T>>
    {
        public void Invoke(T parameter)
        {
            InvokeBefore();
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                onceEventList[i].Invoke(parameter);
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                permanentEventList[i].Invoke(parameter);
            }

            InvokeAfter();
        }
        
        
        public static Event<T> operator+(Event<T> self, Action<T> action)
        {
            self.Register(action);
            return self;
        }
        public static Event<T> operator-(Event<T> self, Action<T> action)
        {
            self.Unregister(action);
            return self;
        }
    }

    public class Event<T1, T2> : EventBase<Action<T1, T2>>
    {
        public void Invoke(T1 parameter1, T2 parameter2)
        {
            InvokeBefore();
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                onceEventList[i].Invoke(parameter1, parameter2);
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                permanentEventList[i].Invoke(parameter1, parameter2);
            }

            InvokeAfter();
        }
        
        public static Event<T1, T2> operator+(Event<T1, T2> self, Action<T1, T2> action)
        {
            self.Register(action);
            return self;
        }
        public static Event<T1, T2> operator-(Event<T1, T2> self, Action<T1, T2> action)
        {
            self.Unregister(action);
            return self;
        }
    }

    public class Event<T1, T2, T3> : EventBase<Action<T1, T2, T3>>
    {
        public void Invoke(T1 parameter1, T2 parameter2, T3 parameter3)
        {
            InvokeBefore();
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                onceEventList[i].Invoke(parameter1, parameter2, parameter3);
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                permanentEventList[i].Invoke(parameter1, parameter2, parameter3);
            }
            InvokeAfter();
        }
        
        public static Event<T1, T2, T3> operator+(Event<T1, T2, T3> self, Action<T1, T2, T3> action)
        {
            self.Register(action);
            return self;
        }
        public static Event<T1, T2, T3> operator-(Event<T1, T2, T3> self, Action<T1, T2, T3> action)
        {
            self.Unregister(action);
            return self;
        }
    }
}
