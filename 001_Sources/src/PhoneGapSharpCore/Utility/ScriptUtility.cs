/*
 * Turns C# values and method names into JavaScript source text for the web view.
 * GetInvokedArgumentString renders each argument as a JS literal: null, lower-case booleans,
 * invariant-culture numbers, escaped single-quoted strings, and JsonString as is. Anything else is
 * serialized to JSON with a JsonResolver and passed to PhoneGapSharp.parseOrDefault.
 * GetInvokeScript and GetInvokeScriptTask wrap a call in an immediately invoked function; the task
 * form also hands the result and its task id to PhoneGapSharp.setTaskResult. Encode and Decode
 * prepare script text for embedding inside single quotes.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Json;
using Newtonsoft.Json.Serialization;
using System.Text.RegularExpressions;
using System.Globalization;

namespace PhoneGapSharpCore.Utility
{
    public static class ScriptUtility
    {
        static readonly Regex _httpRegex = new Regex("(^//.*|(?<!:)//.*)");

        const string EvacuateMark = "___NL___";

        const string EscapedNewLine = "\\\\\\\\n";
        /// <summary>
        /// With back false, four backslashes followed by n are swapped for a marker so that later
        /// escaping and newline removal leave them alone; with back true they are restored.
        /// </summary>
        static string EvacuationNewLine(string text,bool back)
        {
            if(back)
            {
                return text.Replace(EvacuateMark, EscapedNewLine);

            }
            return text.Replace(EscapedNewLine, EvacuateMark);
        }
        static string EscapeBaskSlash(string text)
        {
            return text.Replace(@"\", @"\\");
        }

        static string EscapeDoubleQuate(string text)
        {
            return text.Replace("\"", "\\\"");
        }
        
        static string EscapeSingleQuate(string text)
        {
            return text.Replace("'", @"\'");
        }

        public static string Encode(string script,bool isReplaceComment = true)
        {
            if (isReplaceComment)
            {
                // Comments are stripped while line breaks still exist; once newlines are removed
                // the script is one line, and a // would swallow everything after it.
                script = RemoveCommentLine(script);
            }
            script = script.Replace("\t", "");
            return EscapeSingleQuate(RemoveNewLine(script));
        }

        public static string RemoveCommentLine(string script)
        {
            script = _httpRegex.Replace(script, string.Empty);
            return script;
        }

        public static string Decode(string script)
        {
            return RemoveNewLine(script.Replace("\\\"","\"").Replace(@"\'","'"));
        }
        
        public static string RemoveNewLine(string text)
        {
            return text.Replace("\n", "").Replace("\r", "");
        }

        public static string GetInvokedArgumentString(object value,JsonResolver resolver = null)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is bool)
            {
                return String.Format("{0}",value.ToString().ToLower());
            }
            if (value is string)
            {
                // Backslashes are doubled first so the backslashes added by the quote escapes are
                // not doubled again. For example, it's becomes 'it\'s', and raw newlines are
                // dropped.
                var text = EvacuationNewLine(RemoveNewLine(EscapeSingleQuate(EscapeDoubleQuate(EscapeBaskSlash(EvacuationNewLine(value.ToString(), false))))),true);
                return String.Format("'{0}'", text);
            }

            // Other numeric types, such as long or decimal, fall through to JSON serialization.
            if (value is int || value is double || value is float)
            {
                var stringValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                return String.Format("{0}", stringValue);
            }

            if (value is JsonString)
            {
                return value.ToString();
            }

            if (resolver == null)
            {
                resolver = new JsonResolver();
            }

           // Single quotes are escaped because the JSON is embedded in a single-quoted JS string.
           var jsonString = EscapeSingleQuate(ScriptUtility.Serialize(value, resolver));
           return String.Format("{0}('{1}')", "PhoneGapSharp.parseOrDefault", jsonString);
        }

        public static string Serialize(object value,JsonResolver resolver)
        {
            // The JSON is made safe inside a JS string. An escaped newline in a string value (JSON
            // \n, doubled to \\n) is deleted. A literal backslash followed by n doubles to four
            // backslashes plus n, is shielded by the marker, and is kept.
            return EvacuationNewLine(EscapeDoubleQuate(EvacuationNewLine(EscapeBaskSlash(JsonConvert.SerializeObject(value, new JsonSerializerSettings()
            {
                ContractResolver = resolver
            })), false)).Replace("\\\\n",""),true);
        }


        static string GetInvokeScriptArgument(params object[] args)
        {
            // Each argument is rendered with a fresh default resolver and the results are joined
            // with commas.
            var argument = String.Join(",", args.Select(p => ScriptUtility.GetInvokedArgumentString(p)));
            return String.Format("({0});", argument);
        }

        public static string GetEvalInvokeScript(string methodName, params object[] args)
        {
            return methodName + GetInvokeScriptArgument(args);
        }
        
        public static string GetInvokeScriptTask(string methodName,string taskId,params object[] args)
        {
            var script = methodName + GetInvokeScriptArgument(args);
            // Example: method "f", task id "3" and argument 1 give "(function(){var result = f(1);
            // return PhoneGapSharp.setTaskResult('3',result);})();".
            return "(function(){var result = " + script +
                " return PhoneGapSharp.setTaskResult('" + taskId + "',result);" +
                "})();";
        }
        
        public static string GetInvokeScript(string methodName, params object[] args)
        {
            var script = methodName + GetInvokeScriptArgument(args);
            return "(function(){" +
                "return " + script +
                "})();";
        }

    }
}
