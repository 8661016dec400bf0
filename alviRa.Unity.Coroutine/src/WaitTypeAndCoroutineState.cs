/*
 * Holds the custom-wait contract that the core polls each update, along with the internal wait
 * kinds and run states of a CoroutineCore.
 */
namespace alviRa.Unity
{
    public interface ICustomCoroutineWait
    {
        bool coroutineWaitCompleted { get; }
    }

    internal enum WaitType
    {
        None,
        Task,
        Time,
        Coroutine,
        Enumerator,
        Custom,
        Function,
        AsyncOperation
    }

    internal enum CoroutineState
    {
        Running,
        Stopped,
        Completed
    }
}
