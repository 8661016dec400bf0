// Stand-in for Unity's UI event system classes: not the engine. Declared here only so
// alviRa.Unity.EventSystem builds; their members live with the rest of the UI stand-in.
namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }

    public partial class EventSystem : UIBehaviour { }

    public partial class BaseInputModule : UIBehaviour { }

    public partial class StandaloneInputModule : BaseInputModule { }
}
