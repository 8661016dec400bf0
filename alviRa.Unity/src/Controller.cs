using System.Threading.Tasks;

namespace alviRa.Unity
{
    /// <summary>
    /// 控制器，ControlUnit 通过 controller 引用它
    /// </summary>
    public abstract class Controller : AsyncInitialize
    {
        public abstract Task Initialize();
    }
}
