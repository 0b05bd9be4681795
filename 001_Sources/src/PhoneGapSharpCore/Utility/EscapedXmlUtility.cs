/*
 * Parses HTML-like text as XML while shielding script and style contents. Parse wraps the body of
 * each <script> and <style> element in an XML comment, so characters such as < or & inside them do
 * not break XDocument.Parse. ToParsedString turns the document back into text and strips those
 * comment markers again. Only tags written exactly as <script> or <style>, with no attributes, are
 * matched.
 */
using System;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace PhoneGapSharpCore.Utility
{
    public static class EscapedXmlUtility
    {
        static readonly string _commentTag = "<!--";
        static readonly string _commentTagClose = "-->";

        static string CommentTag(string text, string tagName)
        {
            string result = text;
            string open = string.Format("<{0}>", tagName);
            result = result.Replace(open, open + _commentTag);
            string close = string.Format("</{0}>", tagName);
            result = result.Replace(close, _commentTagClose + close);
            return result;
        }

        static string UncommentTag(string text, string tagName)
        {
            string result = text;
            string open = string.Format("<{0}>", tagName);
            // The \s* allows whitespace between the opening tag and the comment marker.
            result = new Regex(open + @"\s*" + _commentTag, RegexOptions.Singleline).Replace(result, open);
            string close = string.Format("</{0}>", tagName);
            result = new Regex(_commentTagClose + @"\s*" + close, RegexOptions.Singleline).Replace(result, close);
            return result;
        }

        public static XDocument Parse(string text)
        {
            return XDocument.Parse(CommentTag(CommentTag(text, "script"), "style"));
        }

        public static string ToParsedString(this XDocument document)
        {
            // Only the document's first node is serialized.
            return UncommentTag(UncommentTag(document.FirstNode.ToString(), "script"), "style");
        }
    }
}
