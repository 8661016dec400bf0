/*
 * Holds an ordered list of winML data, filled through Add and enumerable directly. The base class
 * writes the type, id and brackets; this class picks square brackets and appends each item
 * followed by a comma.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 列表: [Type]&lt;T&gt;&amp;id[item,...]
    /// </summary>
    public class ListData : ReferenceObjectData, IEnumerable<WinMLData>
    {
        private readonly List<WinMLData> itemList = new List<WinMLData>();

        public override DataType type => DataType.List;
        /// <summary>
        /// An empty list counts as none.
        /// </summary>
        public override bool isNone => itemList.Count == 0;
        protected override char leftBracket => Keyword.leftBrackets;
        protected override char rightBracket => Keyword.rightBrackets;

        public void Add(WinMLData data) => itemList.Add(data);

        protected override void AppendBody(StringBuilder stringBuilder)
        {
            foreach (var data in itemList)
            {
                stringBuilder.Append(data);
                stringBuilder.Append(Keyword.comma);
            }
        }

        /// <summary>
        /// Hands out the list itself, so callers see later additions.
        /// </summary>
        public override IEnumerable<WinMLData> GetSubData() => itemList;
        public IEnumerator<WinMLData> GetEnumerator() => itemList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
