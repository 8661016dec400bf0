// Stand-in for Unity's UnityEngine.Experimental.Rendering namespace: not the engine. UIParticle names the namespace
// and calls nothing in it; C# has no empty namespaces, so it holds this one type.
namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None
    }
}
