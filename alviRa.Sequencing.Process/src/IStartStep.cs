using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 开始步骤标识。每个 <see cref="IProcess"/> 都必须且只能有一个这样的步骤。
    /// </summary>
    public interface IStartStep : IGeneralStep
    {
    }

    /// <summary>
    /// 默认的开始步骤实现。
    /// </summary>
    public class StartStep : GeneralStep, IStartStep
    {
    }

}
