using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 富文本工具类
    /// </summary>
    public static class RichtextUtility
    {
        /// <summary>
        /// 添加 Size 标签
        /// </summary>
        public static string AddSizeTag(string text, int size)
        {
            // Size is the rich-text size value; text is inserted unescaped, so tags inside it
            // still apply.
            return string.Format("<size={0}>{1}</size>", size, text);
        }

        /// <summary>
        /// 添加 color 标签
        /// </summary>
        public static string AddColorTag(string text, Color color)
        {
            // Hex text comes from ColorUtility.RGBToHEX; text is not escaped.
            return "<color=" + ColorUtility.RGBToHEX(color) + ">" + text + "</color>";
        }
    }
}
