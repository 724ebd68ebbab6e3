using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PeldeZo
{
    internal enum UncommentType
    {
        /// <summary>
        /// Comments become blanks, so lines and columns of the rest stay.
        /// </summary>
        Replace,

        /// <summary>
        /// Comments are cut out of the text.
        /// </summary>
        Remove
    }

    /// <summary>
    /// A // or /* */ comment found by the <see cref="Uncommenter"/>.
    /// </summary>
    internal class Comment
    {
        /// <summary>
        /// Gets the text of the comment without its markers.
        /// </summary>
        internal string Value { get; private set; }

        /// <summary>
        /// Gets the 0-based line the comment ends on.
        /// </summary>
        internal int LineEnd { get; private set; }

        internal Comment(string value, int lineEnd)
        {
            Value = value;
            LineEnd = lineEnd;
        }
    }

    /// <summary>
    /// Takes // and /* */ comments out of JSON text; comment markers inside strings are text.
    /// </summary>
    internal class Uncommenter
    {
        private readonly UncommentType _type;

        internal List<Comment> Comments { get; private set; }

        internal Uncommenter(UncommentType type)
        {
            _type = type;
            Comments = new List<Comment>();
        }

        /// <summary>
        /// Returns the text without its comments.
        /// </summary>
        /// <param name="text">The JSON text.</param>
        /// <param name="removeEmptyLines">True to drop the lines that held nothing but comments.</param>
        internal string Process(string text, bool removeEmptyLines)
        {
            // Comments is reset on every call, so one instance can process several texts.
            Comments = new List<Comment>();
            var sb = new StringBuilder(text.Length);
            var cuts = new List<int>();
            var line = 0;
            // Each unescaped quote toggles this. Comment markers seen while it is true are kept as
            // text.
            var inString = false;

            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                var isComment = !inString && ch == '/' && i + 1 < text.Length && (text[i + 1] == '/' || text[i + 1] == '*');
                if (!isComment)
                {
                    if (ch == '\n')
                        line++;
                    else if (ch == '"')
                        inString = !inString;
                    else if (ch == '\\' && inString && i + 1 < text.Length)
                        sb.Append(text[i++]);

                    sb.Append(text[i]);
                    continue;
                }

                var isBlock = text[i + 1] == '*';
                // A line comment stops before its line break, so the newline is counted by the
                // normal path. An unclosed block comment runs to the end of the text.
                var end = isBlock ? text.IndexOf("*/", i + 2) : text.IndexOfAny(new[] { '\r', '\n' }, i);
                end = (end < 0) ? text.Length : (isBlock ? end + 2 : end);

                var raw = text.Substring(i, end - i);
                var inner = (isBlock && raw.EndsWith("*/") && raw.Length >= 4) ? raw.Substring(2, raw.Length - 4) : raw.Substring(2);
                // LineEnd is the line where the comment ends. For a block comment this adds the
                // newlines inside it.
                line += raw.Count(c => c == '\n');
                Comments.Add(new Comment(inner.Trim(), line));

                if (_type == UncommentType.Replace)
                {
                    // Line breaks are kept and everything else becomes a space, so the positions
                    // of the remaining text stay the same.
                    sb.Append(raw.Select(c => (c == '\r' || c == '\n') ? c : ' ').ToArray());
                }
                else
                {
                    // This records where the cut falls in the output text.
                    cuts.Add(sb.Length);
                }

                // The loop's i++ then moves past the comment.
                i = end - 1;
            }

            var result = sb.ToString();
            if (!removeEmptyLines)
                return result;

            // Drop each line that is left blank where a comment was cut out.
            var lastStart = -1;
            // Cuts are handled last to first, so removing a line never shifts an earlier cut's
            // position. With Replace this list stays empty and nothing is removed.
            for (var c = cuts.Count - 1; c >= 0; c--)
            {
                var start = (cuts[c] == 0) ? 0 : result.LastIndexOf('\n', cuts[c] - 1) + 1;
                // Several cuts on one line are checked only once.
                if (start == lastStart)
                    continue;

                lastStart = start;
                var end = result.IndexOf('\n', cuts[c]);
                end = (end < 0) ? result.Length : end + 1;
                if (string.IsNullOrWhiteSpace(result.Substring(start, end - start)))
                    result = result.Remove(start, end - start);
            }

            return result;
        }
    }
}
