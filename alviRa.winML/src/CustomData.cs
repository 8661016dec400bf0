/*
 * Carries a value whose text is produced and consumed elsewhere. It keeps the type name, reference
 * id and raw text between carets, and treats a null dataText as a null value, in which case
 * ToString writes the null keyword in place of the id.
 */
namespace alviRa.winML
{
    /// <summary>
    /// 自定义转换的数据: Type&amp;id^text^ (值类型 id 为 -1), Type&amp;null^^ 为 null
    /// </summary>
    public class CustomData : WinMLData, IQualifiedName, INullable
    {
        public string qualifiedName { get; set; }
        public string dataText { get; set; }
        public int referenceID { get; set; } = -1;
        public bool isNull => dataText == null;
        public override DataType type => DataType.Custom;

        public override void SetValueByText(string text) => dataText = text;
        public override string ToString() => qualifiedName + Keyword.and + (isNull ? Keyword.nullLiteral : referenceID.ToString()) +
            Keyword.caret + dataText + Keyword.caret;
    }
}
