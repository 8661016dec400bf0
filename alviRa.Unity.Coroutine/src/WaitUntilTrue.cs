/*
 * Yielded to resume once function returns true. It is checked at once, then on every update.
 */
using System;

namespace alviRa.Unity
{
    public class WaitUntilTrue
    {
        internal Func<bool> function;
        public WaitUntilTrue(Func<bool> function)
        {
            this.function = function;
        }
    }
}
