/*
 * Recursive-descent parser turning winML text into a WinMLData tree. ParseData resets the cursor,
 * parses one value and allows only whitespace after it. ParseValue decides by the first character
 * or word: a quoted string, a '?' nullable, typed data, null, a boolean, a '*' reference, or a
 * number whose last character picks its type. ParseTypedData reads generic arguments, the id and a
 * braced, bracketed, parenthesized or caret body, and falls back to an enum value. The cursor
 * lives in fields, so each parse must finish before another starts on the same instance.
 */
using System;
using System.Globalization;
using System.Text;

namespace alviRa.winML
{
    /// <summary>
    /// 把 winML 文本解析为 WinMLData 树; 记号之间的空白与换行被跳过
    /// </summary>
    internal class Parser
    {
        private string text;
        private int position;
        /// <summary>
        /// Shared by every ReadString call, which clears it first.
        /// </summary>
        private readonly StringBuilder stringBuilder = new StringBuilder(128);

        public WinMLData ParseData(string winMLString)
        {
            text = winMLString;
            position = 0;
            var data = ParseValue();
            SkipWhiteSpace();
            // Leftover text such as the second number in "1 2" throws.
            if (position < text.Length)
                throw Error("文本结尾");
            return data;
        }

        #region 值
        private WinMLData ParseValue()
        {
            SkipWhiteSpace();
            // At the end of the text Peek returns '\0', so empty input falls through to ReadWord,
            // gets an empty word and throws.
            switch (Peek())
            {
                case Keyword.doubleQuotes:
                    return new StringData(ReadString());
                case Keyword.questionMark:
                    ++position;
                    var nullableData = new NullableData();
                    // Reads one word to test for the null keyword, then rewinds to just after '?'
                    // if it is not null: "?5" reads "5", rewinds and parses an IntData 5.
                    int start = position;
                    SkipWhiteSpace();
                    if (ReadWord() != Keyword.nullLiteral)
                    {
                        position = start;
                        nullableData.value = ParseValue();
                    }
                    return nullableData;
                case Keyword.leftAngleBracket:
                    // Typed data with no type name before the '<'.
                    return ParseTypedData(string.Empty);
            }

            var word = ReadWord();
            switch (word)
            {
                case Keyword.nullLiteral:
                    // A bare null is a StringData holding null.
                    return new StringData(null);
                case Keyword.booleanTrueLiteral:
                case Keyword.booleanFalseLiteral:
                    return CreateData(DataType.Bool, word);
            }
            // An empty word means the cursor is on a delimiter, for example a stray '}'.
            if (word.Length == 0)
                throw Error("值");

            SkipWhiteSpace();
            switch (Peek())
            {
                case Keyword.asterisk:
                    ++position;
                    // A word followed by '*' is a reference to an already numbered object, so "3*"
                    // gives referenceID 3.
                    return new ReferenceData { referenceID = ParseInt(word) };
                case Keyword.and:
                case Keyword.leftAngleBracket:
                    // A word followed by Keyword.and or '<' is a type name.
                    return ParseTypedData(word);
            }

            // 数值按后缀区分, 无后缀为 int
            switch (word[^1])
            {
                case Keyword.longSuffix:
                    // The last character is cut off and the rest parsed as long; float and double
                    // work the same way. A word ending in any other character is parsed whole as
                    // int, so "abc" fails there.
                    return CreateData(DataType.Long, word[..^1]);
                case Keyword.floatSuffix:
                    return CreateData(DataType.Float, word[..^1]);
                case Keyword.doubleSuffix:
                    return CreateData(DataType.Double, word[..^1]);
                default:
                    return CreateData(DataType.Int, word);
            }
        }

        private WinMLData CreateData(DataType dataType, string valueText)
        {
            var data = WinMLData.CreateDataByType(dataType);
            // Only FormatException is turned into a parser error naming the type and text; any
            // other exception from SetValueByText passes through unchanged.
            try
            {
                data.SetValueByText(valueText);
            }
            catch (FormatException)
            {
                throw Error($"{dataType} 值, 而不是 {valueText}");
            }
            return data;
        }

        /// <summary>
        /// 类型名之后的部分: &lt;泛型参数&gt;&amp;id 与括号体, 或枚举值
        /// </summary>
        private WinMLData ParseTypedData(string qualifiedName)
        {
            // Only a holder for the generic arguments, which are copied onto the result
            // afterwards.
            var typeData = new GenericArgumentData { qualifiedName = qualifiedName };
            if (Peek() == Keyword.leftAngleBracket)
                ParseGenericArguments(typeData);
            SkipWhiteSpace();
            Expect(Keyword.and);
            SkipWhiteSpace();
            // This word is a number, the null keyword, or an enum member name, depending on what
            // follows.
            var idText = ReadWord();
            SkipWhiteSpace();

            ReferenceObjectData referenceObjectData;
            // The opening character picks the body kind; anything else means the word was an enum
            // member.
            switch (Peek())
            {
                case Keyword.leftBrace:
                    var objectData = new ObjectData();
                    ParseItems(Keyword.rightBrace, () =>
                    {
                        var name = ReadWord();
                        SkipWhiteSpace();
                        Expect(Keyword.equal);
                        objectData.Add(name, ParseValue());
                    });
                    referenceObjectData = objectData;
                    break;
                case Keyword.leftBrackets:
                    var listData = new ListData();
                    ParseItems(Keyword.rightBrackets, () => listData.Add(ParseValue()));
                    referenceObjectData = listData;
                    break;
                case Keyword.leftParenthesis:
                    var dictionaryData = new DictionaryData();
                    ParseItems(Keyword.rightParenthesis, () =>
                    {
                        var key = ParseValue();
                        SkipWhiteSpace();
                        Expect(Keyword.colon);
                        // Dictionary.Add throws if an equal key is already present.
                        dictionaryData.dataDictionary.Add(key, ParseValue());
                    });
                    referenceObjectData = dictionaryData;
                    break;
                case Keyword.caret:
                    // 自定义文本原样保留, 直到下一个 '^'
                    int end = text.IndexOf(Keyword.caret, ++position);
                    if (end < 0)
                        throw Error(Keyword.caret.ToString());
                    var customData = new CustomData { qualifiedName = qualifiedName };
                    // With a null id, dataText stays null so isNull is true, referenceID stays -1,
                    // and any text between the carets is skipped.
                    if (idText != Keyword.nullLiteral)
                    {
                        customData.referenceID = ParseInt(idText);
                        customData.dataText = text.Substring(position, end - position);
                    }
                    position = end + 1;
                    return customData;
                default:
                    // For example "Color&Red" becomes an EnumData with value "Red", plus any
                    // further flag names ReadEnumValue accepts.
                    return new EnumData { qualifiedName = qualifiedName, value = ReadEnumValue(idText) };
            }

            referenceObjectData.qualifiedName = qualifiedName;
            foreach (var argument in typeData.genericArguments)
                referenceObjectData.AddGenericArgument(argument);
            // Only objects, lists and dictionaries reach this point, taking the generic arguments
            // and either a null mark or a numeric id.
            if (idText == Keyword.nullLiteral)
                referenceObjectData.isNull = true;
            else
                referenceObjectData.referenceID = ParseInt(idText);
            return referenceObjectData;
        }

        /// <summary>
        /// 读取括号体, 各项以逗号分隔, 位置在左括号上
        /// </summary>
        private void ParseItems(char rightBracket, Action parseItem)
        {
            // Steps past the opening bracket; an empty body such as "{}" returns right after it.
            ++position;
            SkipWhiteSpace();
            if (Peek() == rightBracket)
            {
                ++position;
                return;
            }
            while (true)
            {
                SkipWhiteSpace();
                parseItem();
                SkipWhiteSpace();
                if (Peek() == rightBracket)
                {
                    ++position;
                    return;
                }
                // Items must be separated by commas; two items with only whitespace between them
                // throw here.
                Expect(Keyword.comma);
            }
        }

        private void ParseGenericArguments(IGeneric generic)
        {
            // Reads names like List`1<int> or Dictionary`2<string,List`1<int>>, recursing for each
            // nested '<'.
            Expect(Keyword.leftAngleBracket);
            do
            {
                SkipWhiteSpace();
                // ReadWord stops at '<', ',' and '>', so the name ends exactly before them.
                var argument = new GenericArgumentData { qualifiedName = ReadWord() };
                SkipWhiteSpace();
                if (Peek() == Keyword.leftAngleBracket)
                    ParseGenericArguments(argument);
                generic.AddGenericArgument(argument);
                SkipWhiteSpace();
            } while (TryRead(Keyword.comma));
            Expect(Keyword.rightAngleBracket);
        }

        /// <summary>
        /// [Flags] 枚举写作 "A, B": 逗号后若是单独的名字 (其后为逗号或右括号), 仍属于此枚举值
        /// </summary>
        private string ReadEnumValue(string value)
        {
            // Each round tries one more ", Name" after the value read so far.
            while (true)
            {
                int start = position;
                SkipWhiteSpace();
                if (!TryRead(Keyword.comma))
                    break;
                SkipWhiteSpace();
                var name = ReadWord();
                SkipWhiteSpace();
                // A follower is taken only if it starts with a letter or '_', is not null, true or
                // false, and is followed by the end of the text or by a comma, colon or closing
                // bracket. In "x=Flags&A, y=1" the name y is followed by '=', so the cursor
                // rewinds before the comma for ParseItems.
                if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_') ||
                    name is Keyword.nullLiteral or Keyword.booleanTrueLiteral or Keyword.booleanFalseLiteral ||
                    position < text.Length && Peek() is not (Keyword.comma or Keyword.colon or Keyword.rightBrace
                        or Keyword.rightBrackets or Keyword.rightParenthesis))
                {
                    position = start;
                    break;
                }
                // Joined with ", ", the separator .NET uses when formatting combined flags.
                value += ", " + name;
            }
            return value;
        }
        #endregion

        #region 记号
        private char Peek() => position < text.Length ? text[position] : '\0';

        private bool TryRead(char c)
        {
            if (Peek() != c)
                return false;
            ++position;
            return true;
        }

        private void Expect(char c)
        {
            if (!TryRead(c))
                throw Error($"'{c}'");
        }

        private void SkipWhiteSpace()
        {
            // char.IsWhiteSpace also covers line breaks, so values may span lines.
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                ++position;
        }

        /// <summary>
        /// 读取类型名、成员名、数值或 id, 直到分隔符或空白
        /// </summary>
        private string ReadWord()
        {
            int start = position;
            // Stops at whitespace or any of the listed punctuation; when the cursor is already on
            // one, the word is empty.
            while (position < text.Length && !char.IsWhiteSpace(text[position]) && "&<>{}[]()^,:=*?\"".IndexOf(text[position]) < 0)
                ++position;
            return text.Substring(start, position - start);
        }

        private int ParseInt(string word)
        {
            // Uses the invariant culture and allows a leading sign, so "-1" is accepted.
            if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
                throw Error($"整数, 而不是 {word}");
            return result;
        }

        /// <summary>
        /// 读取带引号的字符串, 还原 \" \\ \r \n
        /// </summary>
        private string ReadString()
        {
            stringBuilder.Length = 0;
            // Steps past the opening quote.
            ++position;
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == Keyword.doubleQuotes)
                    return stringBuilder.ToString();
                // A backslash before r or n gives CR or LF; before any other character it gives
                // that character, so \" and \\ yield " and \.
                if (c == Keyword.backslash && position < text.Length)
                {
                    c = text[position++];
                    c = c == 'r' ? '\r' : c == 'n' ? '\n' : c;
                }
                stringBuilder.Append(c);
            }
            // Reaching the end without a closing quote throws.
            throw Error("'\"'");
        }

        /// <summary>
        /// The reported position is the 0-based character index where parsing stopped.
        /// </summary>
        private Exception Error(string expected) =>
            new Exception($"{nameof(Parser)}.{nameof(ParseData)}: 第 {position} 个字符处应为 {expected}");
        #endregion
    }
}
