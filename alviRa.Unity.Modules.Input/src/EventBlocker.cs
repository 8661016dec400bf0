/*
 * Wraps the permanent blocker that InputKeyEvent.AddBlock() adds, so RemoveBlock can later find
 * and remove exactly that entry by reference.
 */
namespace alviRa.Unity.Modules.Input
{
    /// <summary> 事件阻断器 </summary>
    public readonly struct EventBlocker
    {
        internal readonly InputKeyEvent.PermanentlyBlockedListener permanentlyBlockedListener;

        internal EventBlocker(InputKeyEvent.PermanentlyBlockedListener permanentlyBlockedListener)
        {
            this.permanentlyBlockedListener = permanentlyBlockedListener;
        }
    }
}
