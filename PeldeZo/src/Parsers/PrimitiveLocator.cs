/*
 * Records where a string value sits in the source text, as zero-based line and column, together
 * with the value's escaped length.
 */
namespace PeldeZo.Parsers
{
    internal class PrimitiveLocator
    {
        internal string Key { get; private set; }
        internal string TextValue { get; set; }
        internal int Line { get; set; }
        internal int Column { get; set; }
        internal int EscapingOffset { get; set; }

        internal PrimitiveLocator(string key, string textValue)
        {
            Key = key;
            TextValue = textValue;
            Line = -1;
            Column = -1;
            EscapingOffset = 0;
        }

        internal PrimitiveLocator(string key, string textValue, int line, int column)
        {
            Key = key;
            TextValue = textValue;
            Line = line - 1;
            Column = column - 1 - this.Length;
            EscapingOffset = 0;
        }

        internal int Length
        {
            get
            {
                if (TextValue == null)
                    return -1;
                string tempStr = TextValue;
                // Unescaping works on a local copy, so TextValue is left unchanged; the returned
                // count is added to the length.
                int unicodeunesc = Extensions.ForceUnicodeUnEscape(ref tempStr);
                return (TextValue.Length + EscapingOffset + unicodeunesc);
            }
        }
    }
}
