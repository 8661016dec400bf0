// Stand-in for Unity's uGUI Graphic and MaskableGraphic and for UnityEngine.CanvasGroup: not the engine; only the
// members this project calls. Other parts of the UI stand-in add to these partial classes.
namespace UnityEngine.UI
{
    public abstract partial class Graphic : EventSystems.UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }
}

namespace UnityEngine
{
    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
