/*
 * Stores an enum as its type name and member text. The value is kept as a string so a combined
 * flags value survives unchanged, and ToString joins the two with Keyword.and.
 */
namespace alviRa.winML
{
    /// <summary>
    /// 枚举: Type&amp;Name, [Flags] 枚举的值形如 "A, B"
    /// </summary>
    public class EnumData : WinMLData, IQualifiedName
    {
        public string qualifiedName { get; set; }
        public string value { get; set; }
        public override DataType type => DataType.Enum;

        public override void SetValueByText(string text) => value = text;
        public override string ToString() => qualifiedName + Keyword.and + value;
    }
}
