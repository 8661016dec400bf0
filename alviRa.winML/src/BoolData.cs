/*
 * Holds a bool for winML, written as the true or false keyword. Parsing sets true only for the
 * exact true keyword, so any other text yields false.
 */
namespace alviRa.winML
{
    /// <summary>
    /// bool, the bare words true / false.
    /// </summary>
    public class BoolData : WinMLData
    {
        public bool value { get; set; }
        public override DataType type => DataType.Bool;

        public static string ToString(object value) => (bool)value ? Keyword.booleanTrueLiteral : Keyword.booleanFalseLiteral;
        public override void SetValueByText(string text) => value = text == Keyword.booleanTrueLiteral;
        public override string ToString() => ToString(value);
    }
}
