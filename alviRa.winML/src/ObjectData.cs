/*
 * Holds an object's members as name and data pairs in insertion order. The base class writes the
 * type, id and braces; AppendBody writes each member as name, Keyword.equal, value and a comma.
 * GetSubData yields only the values, while enumerating the object gives the pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 对象: Type&amp;id{name=value,...}, 按写入顺序列出 (成员名, 数据)
    /// </summary>
    public class ObjectData : ReferenceObjectData, IEnumerable<KeyValuePair<string, WinMLData>>
    {
        /// <summary>
        /// A list keeps the written order and lets a name appear more than once, which a dictionary
        /// would not allow.
        /// </summary>
        private readonly List<KeyValuePair<string, WinMLData>> memberList = new List<KeyValuePair<string, WinMLData>>();

        public override DataType type => DataType.Object;
        /// <summary>
        /// An object with no members counts as none.
        /// </summary>
        public override bool isNone => memberList.Count == 0;
        protected override char leftBracket => Keyword.leftBrace;
        protected override char rightBracket => Keyword.rightBrace;

        public void Add(string name, WinMLData data) => memberList.Add(new KeyValuePair<string, WinMLData>(name, data));

        protected override void AppendBody(StringBuilder stringBuilder)
        {
            foreach (var pair in memberList)
            {
                stringBuilder.Append(pair.Key);
                stringBuilder.Append(Keyword.equal);
                stringBuilder.Append(pair.Value);
                stringBuilder.Append(Keyword.comma);
            }
        }

        public override IEnumerable<WinMLData> GetSubData()
        {
            // Names are left out, since they are plain strings and not data nodes.
            foreach (var pair in memberList) yield return pair.Value;
        }
        public IEnumerator<KeyValuePair<string, WinMLData>> GetEnumerator() => memberList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
