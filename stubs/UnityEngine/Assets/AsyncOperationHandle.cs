// Stand-in for Unity's Addressables operation handle: not the package; only the members this project calls.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public readonly partial struct AsyncOperationHandle<TObject>
    {
        private readonly Operation operation;

        /// <summary>A handle to a new operation, finished by Finish.</summary>
        public AsyncOperationHandle() => operation = new Operation();

        public Task<TObject> Task => operation.source.Task;
        public TObject Result => operation.result;
        public AsyncOperationStatus Status => operation.status;
        public bool IsDone => operation.status != AsyncOperationStatus.None;

        /// <summary>Called at once when added to a finished operation.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone) value(this);
                else operation.completed += value;
            }
            remove => operation.completed -= value;
        }

        /// <summary>A failed operation (null result) still completes its task, with a null result.</summary>
        internal void Finish(TObject result)
        {
            operation.result = result;
            operation.status = result == null ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded;
            try
            {
                operation.completed?.Invoke(this);
            }
            finally
            {
                operation.source.SetResult(result);
            }
        }

        private sealed class Operation
        {
            internal readonly TaskCompletionSource<TObject> source = new TaskCompletionSource<TObject>();
            internal TObject result;
            internal AsyncOperationStatus status;
            internal Action<AsyncOperationHandle<TObject>> completed;
        }
    }
}
