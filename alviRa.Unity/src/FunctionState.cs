/*
 * Enumerates four internal states: running, removed, and waiting to be added or removed.
 */
namespace alviRa.Unity
{
    internal enum FunctionState
    {
        Running,
        Removed,
        WaitForAdd,
        WaitForRemove,
    }
}
