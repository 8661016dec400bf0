namespace alviRa.Unity.Modules.UI;

/// <summary> UI世界面板 </summary>
public abstract class UIWorldPanel : UIContainer
{

}
