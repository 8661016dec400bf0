/*
 * Holds an int, written with no suffix and parsed with the invariant culture. Through the widening
 * interface members it can also be read as a long, float or double.
 */
using System.Globalization;

namespace alviRa.winML
{
    /// <summary>
    /// int, no suffix; widens to long, float and double.
    /// </summary>
    public class IntData : WinMLData, IImplicitConversionToLong
    {
        public int value { get; set; }
        public override DataType type => DataType.Int;
        long IImplicitConversionToLong.longValue => value;
        float IImplicitConversionToFloat.floatValue => value;
        double IImplicitConversionToDouble.doubleValue => value;

        public static string ToString(object value) => ((int)value).ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign. Text outside int
        /// range throws OverflowException, which Parser.CreateData does not convert, since it
        /// catches only FormatException.
        /// </summary>
        public override void SetValueByText(string text) => value = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        public override string ToString() => ToString(value);
    }
}
