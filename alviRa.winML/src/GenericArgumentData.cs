/*
 * Describes a type name with optional nested generic arguments, built up by AddGenericArgument.
 * AppendType writes any IGeneric recursively as name<arg,arg>, so a nested argument is written in
 * the same form as the outer type.
 */
using System.Collections.Generic;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 泛型参数类型: Type 或 Type`1&lt;Arg&gt;, 参数可再嵌套
    /// </summary>
    public class GenericArgumentData : WinMLData, IGeneric
    {
        private readonly List<IGeneric> genericArgumentList = new List<IGeneric>();

        /// <summary>
        /// Starts empty rather than null, so AppendType never appends null.
        /// </summary>
        public string qualifiedName { get; set; } = string.Empty;
        public bool isGenericType => genericArgumentList.Count > 0;
        public int genericArgumentCount => genericArgumentList.Count;
        public IEnumerable<IGeneric> genericArguments => genericArgumentList;
        public override DataType type => DataType.GenericArgument;

        public void AddGenericArgument(IGeneric generic) => genericArgumentList.Add(generic);

        /// <summary>
        /// 写入类型名与泛型参数
        /// </summary>
        internal static void AppendType(StringBuilder stringBuilder, IGeneric generic)
        {
            stringBuilder.Append(generic.qualifiedName);
            if (!generic.isGenericType)
                return;
            stringBuilder.Append(Keyword.leftAngleBracket);
            foreach (var argument in generic.genericArguments)
            {
                AppendType(stringBuilder, argument);
                stringBuilder.Append(Keyword.comma);
            }
            // Drops the comma after the last argument. For this class, isGenericType means at
            // least one argument, so there is always a comma to remove: Dictionary`2 with int and
            // string writes Dictionary`2<int,string>.
            --stringBuilder.Length;
            stringBuilder.Append(Keyword.rightAngleBracket);
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            AppendType(stringBuilder, this);
            return stringBuilder.ToString();
        }
    }
}
