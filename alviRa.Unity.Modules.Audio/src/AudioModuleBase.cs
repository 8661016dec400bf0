namespace alviRa.Unity.Modules.Audio
{
    /// <summary> 音频模块 </summary>
    public abstract class AudioModuleBase : Module
    {
    }
}
