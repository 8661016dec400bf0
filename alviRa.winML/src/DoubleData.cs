/*
 * Holds a double and converts it to and from winML text with the invariant culture, so the decimal
 * point is always '.'. The "R" format writes enough digits for the same value to parse back,
 * followed by the double suffix.
 */
using System.Globalization;

namespace alviRa.winML
{
    /// <summary>
    /// double, suffix 'd', written round-trip.
    /// </summary>
    public class DoubleData : WinMLData
    {
        public double value { get; set; }
        public override DataType type => DataType.Double;

        public static string ToString(object value) => ((double)value).ToString("R", CultureInfo.InvariantCulture) + Keyword.doubleSuffix;
        /// <summary>
        /// Expects the suffix already removed, as Parser does.
        /// </summary>
        public override void SetValueByText(string text) => value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        public override string ToString() => ToString(value);
    }
}
