/*
 * Turns the part of a URL after the first '?' into a dictionary of lower-cased names and values,
 * without URL decoding.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace QuestNotesCommon.Utility
{
    public class QueryStringUtility
    {
        public static Dictionary<string, string> ParseQueryString(string queryString)
        {
            if (!string.IsNullOrEmpty(queryString))
            {                
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Example: "x?A=1&b=2&a=3" yields a=1 and b=2, and the second a is dropped because
                // the first name wins. Text without '?' matches nothing and gives an empty
                // dictionary.
                Regex rg = new Regex(@"\?(?<nv>(?<n>[^=]*)=(?<v>[^&]*)[&]?)*", RegexOptions.ExplicitCapture);
                Match m = rg.Match(queryString);
                for (int i = 0; i < m.Groups["nv"].Captures.Count; i++)
                {
                    if (!dictionary.ContainsKey(m.Groups["n"].Captures[i].Value.ToLower()))
                    {
                        dictionary.Add(m.Groups["n"].Captures[i].Value.ToLower(), m.Groups["v"].Captures[i].Value.ToLower());
                    }
                }
                return dictionary;
            }
            else
            {
                return new Dictionary<string,string>();
            }
        }
    }
}
