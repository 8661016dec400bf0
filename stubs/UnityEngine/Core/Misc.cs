// Stand-in for Unity's small engine types (Debug, Screen, Display, LayerMask, Animator, AsyncOperation and the
// attributes): not the engine; only the members this project calls.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The console: what the engine would write to its log.</summary>
    public static partial class Debug
    {
        /// <summary>
        /// Writes to standard output, where Unity writes to its console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static partial class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 unless stub code sets it, where Unity reports the
        /// current window or screen size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public partial class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
    }

    public partial struct LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public partial struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    /// <summary>Plays one state of a set length while enabled; it renders nothing.</summary>
    public partial class Animator : Behaviour
    {
        public float stateLength = 1f;
        private float playedTime;

        /// <summary>
        /// The layer index is ignored, and one state of stateLength seconds is always reported,
        /// where Unity reports the state playing on that layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength, normalizedTime = playedTime / stateLength };

        private void OnEnable() => playedTime = 0f;
        private void Update() => playedTime += Time.deltaTime;
    }

    /// <summary>An operation that finishes on the frame thread; awaitable as in Unity 2023.</summary>
    public partial class AsyncOperation
    {
        private readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();

        public bool isDone => completion.Task.IsCompleted;

        internal void Complete()
        {
            completion.TrySetResult(true);
        }

        public TaskAwaiter GetAwaiter() => ((Task)completion.Task).GetAwaiter();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad,
        AfterAssembliesLoaded,
        BeforeSplashScreen,
        SubsystemRegistration
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }

        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
    }
}
