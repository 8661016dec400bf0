/*
 * Yielded to pause for duration seconds of unscaled time, ignoring Time.timeScale.
 */
namespace alviRa.Unity
{
    public class WaitRealtime
    {
        internal float duration;
        public WaitRealtime(float duration)
        {
            this.duration = duration;
        }
    }
}
