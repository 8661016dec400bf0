/*
 * Holds a string value as format data and renders it as a quoted, escaped literal. The static
 * ToString wraps any object's text in double quotes and puts a backslash before CR (as r), LF (as
 * n), backslash and quote. It returns the unquoted word null for a null value. The instance
 * ToString applies it to value.
 */
using System.Text;

namespace alviRa.winML
{
    public class StringData : WinMLData, INullable
    {
        public bool isNull => value == null;

        public string value { get; set; }

        public sealed override DataType type => DataType.String;

        /// <summary>
        /// One builder per thread, shared by that thread's calls, so ToString calls on different
        /// threads do not mix their output.
        /// </summary>
        [System.ThreadStatic] private static StringBuilder stringBuilder;

        public static string ToString(object value)
        {
            if (value == null)
            {
                return "null";
            }
            (stringBuilder ??= new StringBuilder(128)).Append('"');
            var valueString = value.ToString();
            // Example: the three-character text a"b becomes six characters: quote, a, backslash,
            // quote, b, quote.
            for (int i = 0; i < valueString.Length; i++)
            {
                switch (valueString[i])
                {
                    case '\r':
                        stringBuilder.Append('\\');
                        stringBuilder.Append('r');
                        break;
                    case '\n':
                        stringBuilder.Append('\\');
                        stringBuilder.Append('n');
                        break;
                    case '\\':
                        stringBuilder.Append('\\');
                        stringBuilder.Append('\\');
                        break;
                    case '"':
                        stringBuilder.Append('\\');
                        stringBuilder.Append('"');
                        break;
                    default:
                        stringBuilder.Append(valueString[i]);
                        break;
                }
            }
            stringBuilder.Append('"');
            var result = stringBuilder.ToString();
            // Resets this thread's builder so the next call starts empty while keeping the
            // allocated capacity.
            stringBuilder.Length = 0;
            return result;
        }

        public StringData()
        {
        }

        public StringData(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Stores the text as given, with no unescaping.
        /// </summary>
        public override void SetValueByText(string text) => value = text;
        public override string ToString() => ToString(value);
    }
}
