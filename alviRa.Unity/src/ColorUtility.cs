/*
 * Converts between Unity colors and hex strings. RGBToHEX writes the three channels as uppercase
 * two-digit hex. TryParseHEXToRGB reads six or eight hex digits after '#' into a Color32 and
 * supplies full alpha when only six are given.
 */
using System.Globalization;
using UnityEngine;

namespace alviRa.Unity
{
    /// <summary>
    /// 颜色工具类
    /// </summary>
    public static class ColorUtility
    {
        /// <summary>
        /// RGB 转为 "#RRGGBB"，忽略 Alpha
        /// </summary>
        public static string RGBToHEX(Color color)
        {
            // Unity's Color-to-Color32 conversion clamps each channel to [0, 1] and scales it to
            // 0..255.
            Color32 color32 = color;
            return $"#{color32.r:X2}{color32.g:X2}{color32.b:X2}";
        }

        /// <summary>
        /// 解析 "#rrggbb" 或 "#rrggbbaa"，其他格式返回 false
        /// </summary>
        public static bool TryParseHEXToRGB(string hex, out Color color)
        {
            color = default;
            if (hex == null || hex.Length != 7 && hex.Length != 9 || hex[0] != '#'
                || !uint.TryParse(hex.Substring(1), NumberStyles.AllowHexSpecifier, null, out uint value))
            {
                return false;
            }

            // Six digits are shifted up one byte and the low byte is filled with 0xFF, so
            // "#102030" becomes 0x102030FF, which is opaque.
            if (hex.Length == 7) value = value << 8 | 0xFF;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }
}
