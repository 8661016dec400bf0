/*
 * Builds the shared text form of object, list and dictionary data. The type prefix comes from
 * GenericArgumentData.AppendType, followed by Keyword.and, then the id or the null literal, then
 * the subclass's brackets around its body. Generic arguments are kept in the order
 * AddGenericArgument receives them. Subclasses supply only the brackets, the isNone test and the
 * comma-ended items.
 */
using System.Collections.Generic;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 对象、列表、字典的共同部分: Type&lt;Args&gt;&amp;id 后接括号体; 值类型 id 为 -1, null 写作 &amp;null 与空括号
    /// </summary>
    public abstract class ReferenceObjectData : WinMLData, INullable, IGeneric
    {
        private readonly List<IGeneric> genericArgumentList = new List<IGeneric>();

        /// <summary>
        /// -1 marks a value type, which has no instance id to refer back to.
        /// </summary>
        public int referenceID { get; set; } = -1;
        public bool isNull { get; set; }
        /// <summary>
        /// 括号体为空
        /// </summary>
        public abstract bool isNone { get; }

        /// <summary>
        /// 类型全名, 泛型为定义名; 普通 List / Dictionary 为 ""
        /// </summary>
        public string qualifiedName { get; set; } = string.Empty;
        /// <summary>
        /// A type counts as generic as soon as one argument has been added; a new instance has
        /// none.
        /// </summary>
        public bool isGenericType => genericArgumentList.Count > 0;
        public int genericArgumentCount => genericArgumentList.Count;
        public IEnumerable<IGeneric> genericArguments => genericArgumentList;

        public void AddGenericArgument(IGeneric generic) => genericArgumentList.Add(generic);

        protected abstract char leftBracket { get; }
        protected abstract char rightBracket { get; }
        /// <summary>
        /// 写入括号内的各项, 以逗号分隔
        /// </summary>
        protected abstract void AppendBody(StringBuilder stringBuilder);

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            GenericArgumentData.AppendType(stringBuilder, this);
            stringBuilder.Append(Keyword.and);
            if (isNull)
                stringBuilder.Append(Keyword.nullLiteral);
            else
                stringBuilder.Append(referenceID);
            stringBuilder.Append(leftBracket);
            // Skipping AppendBody for null or empty bodies matters: the trim below would otherwise
            // delete the left bracket.
            if (!isNull && !isNone)
            {
                AppendBody(stringBuilder);
                // Each item ends with a comma, so this drops the last one; for example, "a,b,"
                // becomes "a,b".
                --stringBuilder.Length;
            }
            stringBuilder.Append(rightBracket);
            return stringBuilder.ToString();
        }
    }
}
