/*
 * Gathers the literal characters and strings of the text format as constants: number suffix
 * letters, punctuation and bracket characters, the line break, and the null and boolean literal
 * words.
 */
namespace alviRa.winML
{
    /// <summary>
    /// 系统保留的name
    /// </summary>
    internal static class Keyword
    {
        public const char longSuffix = 'L';
        public const char floatSuffix = 'f';
        public const char doubleSuffix = 'd';

        public const char and = '&';
        public const char caret = '^';
        public const char equal = '=';
        public const char colon = ':';
        public const char comma = ',';
        public const char asterisk = '*';
        public const char backslash = '\\';
        public const char leftBrace = '{';
        public const char rightBrace = '}';
        public const char leftBrackets = '[';
        public const char rightBrackets = ']';
        public const char leftParenthesis = '(';
        public const char rightParenthesis = ')';
        public const char leftAngleBracket = '<';
        public const char rightAngleBracket = '>';
        public const char doubleQuotes = '"';
        public const char questionMark = '?';

        /// <summary>
        /// The line break is the two-character carriage return plus line feed sequence, not a bare
        /// newline.
        /// </summary>
        public const string lineFeed = "\r\n";
        public const string nullLiteral = "null";
        public const string booleanTrueLiteral = "true";
        public const string booleanFalseLiteral = "false";
    }
}
