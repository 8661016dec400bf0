/*
 * Holds at most one parameterless function returning T, which Invoke calls and returns the result
 * of. Registering replaces any earlier function, and a function registered with RegisterOnce is
 * cleared after one successful call.
 */
using System;

namespace alviRa.Event
{
    public class Function<T>
    {
        public bool registered => func != null;
        
        private bool onceOnly;
        private Func<T> func;

        public T Invoke()
        {
            if (func == null)
            {
                // Invoking with no function registered throws instead of returning a default
                // value.
                throw new Exception("Function.Invoke: 未注册任何事件");
            }
            Func<T> invoked = func;
            T result = invoked.Invoke();
            // The slot is cleared only after the call returns, so a throwing once-function stays
            // registered; a function registered during the call is kept.
            if (onceOnly && func == invoked)
            {
                Clear();
            }
            return result;
        }

        public void Clear()
        {
            onceOnly = false;
            func = null;
        }
        
        public void RegisterOnce(Func<T> func)
        {
            onceOnly = true;
            this.func = func;
        }

        private void Register(Func<T> func, bool onceOnly = false)
        {
            this.func = func;
            this.onceOnly = onceOnly;
        }
        
        public static Function<T> operator+(Function<T> self, Func<T> action)
        {
            // This overwrites any function already held and resets the once flag.
            self.Register(action);
            return self;
        }
        public static Function<T> operator-(Function<T> self, Func<T> action)
        {
            // Clears only when the given delegate equals the held one; any other delegate leaves
            // the slot unchanged.
            if (self.func == action)
            {
                self.Clear();
            }
            return self;
        }
    }
}
