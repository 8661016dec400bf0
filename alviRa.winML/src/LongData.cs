/*
 * Holds a long, written with the invariant culture and the long suffix. It can also be read as a
 * float or double through the widening interface members.
 */
using System.Globalization;

namespace alviRa.winML
{
    /// <summary>
    /// long, suffix 'L'; widens to float and double.
    /// </summary>
    public class LongData : WinMLData, IImplicitConversionToFloat
    {
        public long value { get; set; }
        public override DataType type => DataType.Long;
        float IImplicitConversionToFloat.floatValue => value;
        double IImplicitConversionToDouble.doubleValue => value;

        public static string ToString(object value) => ((long)value).ToString(CultureInfo.InvariantCulture) + Keyword.longSuffix;
        /// <summary>
        /// Expects the suffix already removed, as Parser does.
        /// </summary>
        public override void SetValueByText(string text) => value = long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        public override string ToString() => ToString(value);
    }
}
