namespace alviRa.winML
{
    /// <summary>
    /// 可空值类型字段: ?value, ?null 时 value 为 null
    /// </summary>
    public class NullableData : WinMLData, INullable
    {
        public WinMLData value { get; set; }
        public bool isNull => value == null;
        public override DataType type => DataType.Nullable;

        public override string ToString() => Keyword.questionMark + (isNull ? Keyword.nullLiteral : value.ToString());
    }
}
