/*
 * Yielded to pause a coroutine for duration seconds of scaled time.
 */
namespace alviRa.Unity
{
    public class Wait
    {
        internal float duration;
        public Wait(float duration)
        {
            this.duration = duration;
        }
    }
}
