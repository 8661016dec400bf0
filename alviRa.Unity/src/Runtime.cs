/*
 * Boots the framework when Unity loads: Boot calls Initialize, which scans every loaded assembly
 * for concrete Module subclasses and for static methods marked RuntimeInitializeMethodAttribute.
 * Modules are created in ascending priority, and each Initialize is awaited before the module is
 * registered and the next one is created. The marked methods then run in ascending priority, and
 * any Task they return is awaited. Only after both passes does Initialize set initialized and
 * raise onInitialized. render, device and eventSystem are static instances shared across the
 * program.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using alviRa.Unity.Rendering;

namespace alviRa.Unity
{
    /// <summary>
    /// 运行时基础模块
    /// </summary>
    public class Runtime
    {
        /// <summary>
        /// 渲染模块
        /// </summary>
        public static Render render { get; private set; } = new Render();

        /// <summary>
        /// 设备模块
        /// </summary>
        public static Device device { get; private set; } = new Device();

        /// <summary>
        /// 事件系统模块
        /// </summary>
        public static EventSystem eventSystem { get; private set; } = new EventSystem();

        
        /// <summary>
        /// Filled during Initialize. A module is registered only after its own Initialize
        /// completes, so GetModule called during that Initialize finds only earlier modules.
        /// </summary>
        private static readonly ModuleManager moduleManager = new ModuleManager();

        public static event Action onInitialized;

        /// <summary>
        /// 是否已经完成初始化
        /// </summary>
        public static bool initialized { get; private set; } = false;
        private static bool initializing = false;


        /// <summary>
        /// 模块只会被实例化一个
        /// <para>指定初始化优先级的 Module，即使异步程序执行出现竞争，顺序也不会被打乱</para>
        /// <para>标记了 RuntimeInitializeMethodAttribute 的静态方法会在所有 Module 创建实例初始化后被调用</para>
        /// </summary>
        public static async Task Initialize()
        {
            // A second call made while the first is still awaiting returns at once without
            // waiting; initialized and onInitialized mark the real finish.
            if (initialized || initializing)
            {
                return;
            }
            
            initializing = true;

            device.display.UpdateInfo();

            Type moduleType = typeof(Module);
            List<InitializeInfo<Type>> prepareToInitModuleList = new List<InitializeInfo<Type>>();
            List<InitializeInfo<MethodInfo>> prepareToInitMethodList = new List<InitializeInfo<MethodInfo>>();

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in assembly.GetTypes())
                {
                    // Marked methods are invoked with no target and no arguments, so they must be
                    // parameterless.
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (method.GetCustomAttribute<RuntimeInitializeMethodAttribute>() is RuntimeInitializeMethodAttribute methodAttribute)
                        {
                            prepareToInitMethodList.Add(new InitializeInfo<MethodInfo>(methodAttribute.priority, method));
                        }
                    }


                    if (type.IsAbstract==false && type.IsSubclassOf(moduleType))
                    {
                        // GetConstructor with EmptyTypes looks for a public parameterless
                        // constructor, which Activator.CreateInstance needs. The check throws
                        // during the scan, before any module is created.
                        if (type.GetConstructor(Type.EmptyTypes) == null)
                        {
                            throw new Exception($"Runtime: Module \"{type.Name}\" must have parameterless constructors!");
                        }

                        // Unmarked modules get int.MinValue and so come first: an unmarked module,
                        // then priority 0, then priority 10.
                        int priority = type.GetCustomAttribute<ModuleInitializationPriorityAttribute>()?.priority ?? int.MinValue;
                        prepareToInitModuleList.Add(new InitializeInfo<Type>(priority, type));
                    }
                }
            }

            // List.Sort is unstable, so modules with equal priority have no fixed relative order.
            prepareToInitModuleList.Sort();

            moduleManager.EnsureCapacity(prepareToInitModuleList.Count);

            foreach (InitializeInfo<Type> info in prepareToInitModuleList)
            {
                Module module = Activator.CreateInstance(info.obj) as Module;
                await module.Initialize();
                moduleManager.AddModule(module);
            }

            prepareToInitMethodList.Sort();

            foreach (InitializeInfo<MethodInfo> info in prepareToInitMethodList)
            {
                // Methods that return a Task are awaited one at a time; any other return value is
                // ignored.
                if (info.obj.Invoke(null,null) is Task task)
                {
                    await task;
                }
            }

            // Set before the event so that handlers see initialized as true.
            initialized = true;
            initializing = false;
            onInitialized?.Invoke();
        }

        /// <summary>
        /// 启动：Unity 在游戏开始时调用
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod]
        private static async void Boot()
        {
            // Unity does not wait on this async void method; any work after the first unfinished
            // await continues later.
            await Initialize();
        }

        public static T GetModule<T>() where T : Module
        {
            // Returns null when no registered module is assignable to T.
            return moduleManager.GetModule<T>();
        }

        private readonly struct InitializeInfo<T>:IComparable<InitializeInfo<T>>
        {
            public readonly int priority;
            public readonly T obj;

            public InitializeInfo(int priority, T obj)
            {
                this.priority = priority;
                this.obj = obj;
            }

            public int CompareTo(InitializeInfo<T> other)
            {
                return priority.CompareTo(other.priority);
            }
        }
    }
}
