namespace alviRa.Unity.Modules.UI;

/// <summary> UI控件 </summary>
public abstract class UIControl : UIContainer
{

}
