/*
 * Panel container that opens subpanels through the UI module using its openedPanel record and adds
 * them to its children. Close runs the base close, then closes that record; it is sealed so every
 * panel closes this way.
 */
using System.Threading.Tasks;

namespace alviRa.Unity.Modules.UI;

/// <summary> UI面板 </summary>
public abstract class UIPanel : UIContainer
{
    internal UIModuleBase.OpenedPanel openedPanel;

    public async Task<T> OpenSubpanel<T>(bool hide = false) where T : UIPanel, new()
    {
        T subpanel = await Runtime.GetModule<UIModuleBase>().OpenPanel<T>(openedPanel, hide);
        subUIContainerList.Add(subpanel);
        return subpanel;
    }

    /// <summary> 关闭面板 </summary>
    public sealed override async Task Close()
    {
        if (closed)
            return;

        await base.Close();

        openedPanel.Close();
    }
}
