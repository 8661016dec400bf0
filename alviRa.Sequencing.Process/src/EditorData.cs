/*
 * Keeps editor-only state for a process: a save-target choice and the canvas view, which starts at
 * the default view.
 */
using alviRa.winML;

namespace alviRa.Sequencing.Process
{
    /// <summary>
    /// 编辑器持久数据。
    /// </summary>
    public class EditorData
    {
        public enum DataSaveTargetType
        {
            SaveToLocal, SaveToFile
        }

        public DataSaveTargetType viewDataSaveTargetType;

        public ViewData viewData = new ViewData();
    }
}
