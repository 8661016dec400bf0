/*
 * Holds a float and converts it with the invariant culture and the "R" format plus the float
 * suffix. Its value can also be read as a double through the widening interface, without a cast.
 */
using System.Globalization;

namespace alviRa.winML
{
    /// <summary>
    /// float, suffix 'f', written round-trip; widens to double.
    /// </summary>
    public class FloatData : WinMLData, IImplicitConversionToDouble
    {
        public float value { get; set; }
        public override DataType type => DataType.Float;
        double IImplicitConversionToDouble.doubleValue => value;

        public static string ToString(object value) => ((float)value).ToString("R", CultureInfo.InvariantCulture) + Keyword.floatSuffix;
        /// <summary>
        /// Expects the suffix already removed, as Parser does.
        /// </summary>
        public override void SetValueByText(string text) => value = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        public override string ToString() => ToString(value);
    }
}
