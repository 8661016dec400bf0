/*
 * Holds key and value pairs of winML data. The base class writes the type, id and brackets; this
 * class picks parentheses as brackets and supplies the body.
 */
using System.Collections.Generic;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 字典: [Type]&lt;K,V&gt;&amp;id(key:value,...)
    /// </summary>
    public class DictionaryData : ReferenceObjectData
    {
        public readonly Dictionary<WinMLData, WinMLData> dataDictionary = new Dictionary<WinMLData, WinMLData>();

        public override DataType type => DataType.Dictionary;
        /// <summary>
        /// An empty dictionary counts as none.
        /// </summary>
        public override bool isNone => dataDictionary.Count == 0;
        protected override char leftBracket => Keyword.leftParenthesis;
        protected override char rightBracket => Keyword.rightParenthesis;

        protected override void AppendBody(StringBuilder stringBuilder)
        {
            foreach (var pair in dataDictionary)
            {
                // Append on a WinMLData uses its ToString, so each key and value writes its full
                // nested form.
                stringBuilder.Append(pair.Key);
                stringBuilder.Append(Keyword.colon);
                stringBuilder.Append(pair.Value);
                // Every pair, the last included, is followed by a comma.
                stringBuilder.Append(Keyword.comma);
            }
        }

        /// <summary>
        /// Yields the key and then the value for each pair, so walking the tree visits both sides.
        /// </summary>
        public override IEnumerable<WinMLData> GetSubData()
        {
            foreach (var pair in dataDictionary)
            {
                yield return pair.Key;
                yield return pair.Value;
            }
        }
    }
}
