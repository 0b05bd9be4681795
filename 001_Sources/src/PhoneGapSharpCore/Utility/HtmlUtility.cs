/*
 * Provides HTML text helpers whose actual encoding and decoding are supplied through EncodeFunc
 * and DecodeFunc, which must be assigned before Encode or Decode receive non-empty text. Encode
 * returns "" for null or empty input, while Decode and ReplaceNewLine return such input unchanged.
 */
using System;

namespace PhoneGapSharpCore.Utility
{
    public static class HtmlUtility
    {
        static public Func<string,string> EncodeFunc;

        static public Func<string, string> DecodeFunc;

        static public string Encode(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return "";
            }
            return EncodeFunc(text);
        }

        static public string ReplaceNewLine(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }

            // Spaces become &nbsp; and CRLF is replaced before LF, so "a b\r\nc" becomes
            // "a&nbsp;b<br />c" with a single break.
            return text
                .Replace(" ", "&nbsp;")
                .Replace("\r\n","<br />")
                .Replace("\n", "<br />")
                .Replace(Environment.NewLine, "<br />");
        }


        static public string ReplaceNewLineEncoded(this string text)
        {
            return ReplaceNewLine(Encode(text));
        }

        static public string Decode(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }
            return DecodeFunc(text);
        }

    }
}
