/*
 * Base for runtime modules; the default Initialize returns an already completed task.
 */
using System.Threading.Tasks;

namespace alviRa.Unity
{
    public abstract class Module
    {
        /// <summary>
        /// 模块初始化
        /// </summary>
        protected internal virtual Task Initialize() => Task.CompletedTask;
    }
}
