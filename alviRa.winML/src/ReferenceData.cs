/*
 * Represents a back-reference to an instance already written, shown as its referenceID followed by
 * Keyword.asterisk.
 */
namespace alviRa.winML
{
    /// <summary>
    /// 引用已出现的实例: id*
    /// </summary>
    public class ReferenceData : WinMLData
    {
        public int referenceID { get; set; }
        public override DataType type => DataType.Reference;

        public override string ToString() => referenceID.ToString() + Keyword.asterisk;
    }
}
