/*
 * Asynchronous events taking zero, one or two arguments, built on the handler lists kept by
 * EventBase. Each Invoke marks the event as running and awaits the once-handlers, then the
 * permanent ones, each list from its last entry to its first. InvokeAfter then drops the
 * once-handlers and applies removals queued meanwhile. The + and - operators register and
 * unregister permanent handlers on the same instance and return it.
 */
using System;
using System.Threading.Tasks;

namespace alviRa.Event
{
    
    

    public class AsyncEvent: EventBase<Func<Task>>
    {
        public async Task Invoke()
        {
            InvokeBefore();
            // The start index is fixed from the count at entry, so a handler appended by Register
            // during this loop is skipped until the next Invoke; with A then B registered, B runs
            // first.
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                // Each task is awaited before the next handler starts, so handlers never overlap
                // and a slow one delays all the rest.
                await onceEventList[i].Invoke();
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                await permanentEventList[i].Invoke();
            }
            // This line is reached only after every awaited task has completed without throwing.
            InvokeAfter();
        }
        
        public static AsyncEvent operator+(AsyncEvent self, Func<Task> action)
        {
            // Returning self makes e += h assign the same instance back; e must be non-null, since
            // Register is called on it.
            self.Register(action);
            return self;
        }
        public static AsyncEvent operator-(AsyncEvent self, Func<Task> action)
        {
            self.Unregister(action);
            return self;
        }
    }
    public class AsyncEvent<T> : EventBase<Func<T, Task>>
    {
        public async Task Invoke(T parameter)
        {
            InvokeBefore();
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                // The parameter value is passed unchanged to every handler in turn.
                await onceEventList[i].Invoke(parameter);
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                await permanentEventList[i].Invoke(parameter);
            }
            InvokeAfter();
        }
        
        
        public static AsyncEvent<T> operator+(AsyncEvent<T> self, Func<T, Task> action)
        {
            self.Register(action);
            return self;
        }
        public static AsyncEvent<T> operator-(AsyncEvent<T> self, Func<T, Task> action)
        {
            self.Unregister(action);
            return self;
        }
    }

    public class AsyncEvent<T1, T2> : EventBase<Func<T1, T2, Task>>
    {
        public async Task Invoke(T1 parameter, T2 parameter2)
        {
            InvokeBefore();
            for (int i = onceEventList.Count - 1; i >= 0; i--)
            {
                await onceEventList[i].Invoke(parameter, parameter2);
            }
            for (int i = permanentEventList.Count - 1; i >= 0; i--)
            {
                await permanentEventList[i].Invoke(parameter, parameter2);
            }
            InvokeAfter();
        }
        
        public static AsyncEvent<T1, T2> operator+(AsyncEvent<T1, T2> self, Func<T1, T2, Task> action)
        {
            self.Register(action);
            return self;
        }
        public static AsyncEvent<T1, T2> operator-(AsyncEvent<T1, T2> self, Func<T1, T2, Task> action)
        {
            self.Unregister(action);
            return self;
        }
    }
}
