/*
 * Parses stylesheet text into a tree of selector blocks and writes it back as one string. Load
 * strips block comments and hands the text to the recursive Parse, which fills Elements. A
 * selector starting with "@" gets its body parsed again as child elements, while any other
 * selector gets its body split into key/value properties. ToString concatenates the text of every
 * element, optionally wrapped in a style tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PhoneGapSharpCore.Document
{
    /// <summary>
    /// スタイルシート。セレクタごとの要素(@mediaなどは入れ子)に分けて保持する。
    /// </summary>
    public class CssDocument
    {
        public List<CssElement> Elements { get; private set; }

        public CssDocument()
        {
            Elements = new List<CssElement>();
        }

        public void Load(string css)
        {
            // Clearing first makes each Load replace the previous content rather than add to it.
            Elements.Clear();
            var text = new Regex(@"/\*.*?\*/", RegexOptions.Singleline).Replace(css ?? "", "");
            Parse(text, 0, Elements);
        }

        private static int Parse(string text, int position, List<CssElement> elements)
        {
            while (position < text.Length)
            {
                var open = text.IndexOf('{', position);
                var close = text.IndexOf('}', position);
                // A '}' before the next '{' ends the current nesting level, so the recursive call
                // stops here and the caller resumes after it.
                if (close != -1 && (open == -1 || close < open))
                {
                    return close + 1;
                }
                // With no further '{', any trailing text is dropped.
                if (open == -1)
                {
                    return text.Length;
                }
                // Everything between the current position and the '{' becomes the selector,
                // trimmed of whitespace.
                var element = new CssElement { Selector = text.Substring(position, open - position).Trim() };
                if (element.Selector.StartsWith("@"))
                {
                    position = Parse(text, open + 1, element.Elements);
                }
                else
                {
                    // A missing closing brace lets the body run to the end of the text.
                    var end = close == -1 ? text.Length : close;
                    element.Properties.AddRange(text.Substring(open + 1, end - open - 1)
                        .Split(';')
                        .Where(p => p.Contains(":"))
                        .Select(p => new CssProperty
                        {
                            Key = p.Remove(p.IndexOf(':')).Trim(),
                            Value = p.Substring(p.IndexOf(':') + 1).Trim()
                        }));
                    position = end + 1;
                }
                elements.Add(element);
            }
            return position;
        }

        public override string ToString()
        {
            return ToString(true);
        }

        /// <param name="withStyleTag">styleタグで囲むかどうか</param>
        public string ToString(bool withStyleTag)
        {
            var builder = new StringBuilder();
            foreach (var element in Elements)
            {
                builder.Append(element.ToString());
            }
            // The parameterless ToString passes true, giving "<style>…</style>" ready to embed in
            // HTML.
            if (withStyleTag)
            {
                return "<style>" + builder + "</style>";
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// スタイルシートの一つのセレクタとそのプロパティ
    /// </summary>
    public class CssElement
    {
        public string Selector { get; set; }

        public List<CssProperty> Properties { get; private set; }

        public List<CssElement> Elements { get; private set; }

        public CssElement()
        {
            Properties = new List<CssProperty>();
            Elements = new List<CssElement>();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(Selector).Append("{");
            foreach (var property in Properties)
            {
                builder.Append(property.ToString());
            }
            foreach (var element in Elements)
            {
                builder.Append(element.ToString());
            }
            builder.Append("}");
            return builder.ToString();
        }
    }
}
