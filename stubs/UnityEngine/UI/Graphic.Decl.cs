// Stand-in for Unity's UGUI graphic classes: not the engine. Temporary declarations until Graphic.cs lands.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour { }

    public partial class MaskableGraphic : Graphic { }
}
