/*
 * Expands the markup embedded in scenario text and formats dice expressions for display.
 * ReplaceAllSpecialText hides escaped percent signs and substitutes the invoker argument. It then
 * evaluates backslash getters through the registered variable setters and replaces percent
 * variables and indexed collections from UserDataManager.VariableManager. It repeats this pass on
 * its own output until the text stops changing or ten nested passes are reached. The numeric
 * wrappers parse the expanded text, and GetDiceValueText builds strings such as "+2d +3".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.View.Log;
namespace QuestNotesCommon.Utility
{
    public static class TextUtility
    {
        public const string VariableSnippetPrefix = "%";
        public const string KeywordPrefix = "@";
        /// <summary>
        /// Appended on the first pass and stripped at the end. The snippet regex needs one
        /// character after a variable name, so without this trailer "%hp" at the very end would
        /// match as variable "h". A name cannot contain a backslash, so the marker ends the name.
        /// </summary>
        private const string EndMarkerText = @"\:";
        /// <summary>
        /// While the passes run, an escaped \% is held in this form so the percent sign is not read
        /// as a variable. Once the text is stable it becomes a bare %, without the backslash.
        /// </summary>
        private const string EscapeSpecialText = @"\percent";

        /// <summary>フォーマット文字列 「  達成値:5 」</summary>
        private const string ResultValueText = @"  達成値:{0} ";
        private static Regex _variableSnippetRegex;
        private static Regex _variableGetterRegex;
        
        public static Regex EffectVariableGetterRegex { get; private set; }
        private static Regex _faceChangeTextRgex = null;
        private static List<QuestNotesCommon.Variable.VariableSetterBase> _setters;
        static TextUtility()
        {
            // Shared tail for the variable regexes. It matches either one character other than
            // '[', which is consumed but kept outside the base group so replacements leave it in
            // place, or a bracketed index such as [2], captured as index.
            string indexRegex = @"(([^\[])|(\[(?<index>([^\[^\\])*?)\]))";
            _variableSnippetRegex = new Regex(@"(?<base>\" + VariableSnippetPrefix + @"(?<variable>([^\\^\s^\[])+))" + indexRegex);
            _setters = EditableUtility.GetVariableList().ToList();
            _setters.Add(new QuestNotesCommon.Variable.VariableVariableSetter());
            _setters.Add(new QuestNotesCommon.Variable.VariableVariableSetterAliase());
            // Descending order puts a longer name before any shorter name that is its prefix, so
            // the longer one wins in the alternation. Aggregate needs a non-empty list, which the
            // two setters added above guarantee.
            var variableRegex = _setters.Select(p => p.VariableName).OrderByDescending(p => p).Aggregate((p, s) => { return p + @"|" + s; });
            
            // Matches \name, an optional [argument], an optional .type and then the shared tail.
            // For a setter named hp, the text \hp[x].max[0] yields variable hp, argument x, type
            // max and index 0.
            _variableGetterRegex = new Regex(@"(?<base>\\(?<variable>(" + variableRegex + @"))(\[(?<argument>([^\[^\]])*?)\])?(\.(?<type>[^\\^\s^\[^\]]+))?)"+ indexRegex);
            
            EffectVariableGetterRegex = new Regex(@"(?<base>\\effect(\[(?<argument>([^\[^\]])*?)\])?(\.(?<type>[^\\^\s^\[^\]]+))?)(\[(?<index>([^\[^\\])*?)\])?");

        }
        public static string GetFaceUrlFromChatText(string text)
        {
            var match = TextParser.FaceRegex.Match(text);
            if (match.Success)
            {
                return match.Groups["value"].Value;
            }
            return null;
        }
        public static string GetHitResultText(IDicesData dicesData)
        {
            return string.Format(ResultValueText, dicesData.HitValue);
        }

        /// <summary>
        /// Both tokens become the invoker's argument before any getter runs, so markup inside the
        /// argument is expanded by later passes. With no invoker they stay as written.
        /// </summary>
        private static string ReplaceEventInvokerVariable(string baseText, EventInvoker eventInvoker)
        {
            if (eventInvoker != null)
            {
                return baseText
                .Replace(@"@argument", eventInvoker.Argument)
                .Replace(@"\\e.argument", eventInvoker.Argument);
            }
            return baseText;
        }

        private static bool HasSpecialtext(string text)
        {
            if (text.Contains(@"\") || text.Contains(@"%") || text.Contains(@"@"))
            {
                return true;
            }
            return false;
        }
        public static string ReplaceAllSpecialText(string baseText, EventInvoker eventInvoker ,int deep = 0)
        {
            if (!string.IsNullOrEmpty(baseText))
            {
                // Only \, % and @ can start markup, so text without them skips the whole pipeline.
                if (!HasSpecialtext(baseText))
                {
                    return baseText;
                }
                var replacedText = baseText;

                if (deep == 0)
                {
                    replacedText += EndMarkerText;
                }
                replacedText = replacedText.Replace(@"\%", EscapeSpecialText);
                replacedText = ReplaceEventInvokerVariable(replacedText, eventInvoker);
                replacedText = ReplaceVarialbeSetter(replacedText, eventInvoker);
                replacedText = ReplaceVariableSnippet(replacedText, eventInvoker);
                
                // At depth 0 the marker makes replacedText differ from baseText, so at least one
                // nested pass always runs. Example: "HP:%hp" becomes "HP:12\:" at depth 0; depth 1
                // changes nothing, so the marker is removed, giving "HP:12".
                if (baseText == replacedText)
                {
                    replacedText = replacedText.Replace(EscapeSpecialText, @"%");
                    return replacedText.Remove(replacedText.Length - EndMarkerText.Length);
                }
                else if (deep < 10)
                {
                    return TextUtility.ReplaceAllSpecialText(replacedText, eventInvoker,  deep + 1);
                }
                else
                {
                    // After ten nested passes the current text is returned as it stands, without
                    // the unescaping and marker removal above.
                    return replacedText;
                }
            }
            return baseText;
        }

        private static string ReplaceVarialbeSetter(string baseText, EventInvoker invoker)
        {
            var result = baseText;
            
            // Matches are found in the original text, but replacements accumulate in result, and
            // string.Replace swaps every identical occurrence at once. A bare \name with neither
            // argument nor type is left untouched.
            foreach (Match item in _variableGetterRegex.Matches(baseText))
            {
                var type = item.Groups["type"].Value;
                // The argument gets its own full expansion first, so markup inside the brackets is
                // resolved before the setter sees it.
                var arg = ReplaceAllSpecialText(item.Groups["argument"].Value, invoker);
                var index = item.Groups["index"].Value;
                if (!string.IsNullOrEmpty(type) || !string.IsNullOrEmpty(arg))
                {
                    var setter = _setters.Where(p => p.VariableName == item.Groups["variable"].Value).FirstOrDefault();
                    if (setter != null)
                    {
                        try
                        {
                            // A new setter of the matched runtime type is built from (type,
                            // argument, index) and asked for its value. Any exception is
                            // swallowed, and the token then stays in the text.
                            var v = (Activator.CreateInstance(setter.GetType(),
                                                              new object[] { type, arg, index }) as QuestNotesCommon.Variable.VariableSetterBase).GetValue(invoker);
                            var replacer = item.Groups["base"].Value;
                            // With an index, the whole match including [index] is replaced;
                            // otherwise only the base is replaced, so the tail character survives.
                            if (!string.IsNullOrEmpty(index))
                            {
                                replacer = item.Value;
                            }
                            result = result.Replace(replacer, v);
                        }
                        catch { }

                    }

                }
            }
            return result;
        }

        public static double ReplaceAllSpecialTextAsDouble(string baseText, double defaultValue , EventInvoker invoker = null)
        {
            var result = ReplaceAllSpecialTextAsDouble(baseText,invoker);
            if (result.HasValue)
            {
                return result.Value;
            }
            return defaultValue;
        }
        public static double? ReplaceAllSpecialTextAsDouble(string baseText, EventInvoker invoker = null)
        {
            double result = 0;
            if (double.TryParse(ReplaceAllSpecialText(baseText, invoker), out result))
            {
                return result;
            }
            return null;
        }

        public static int ReplaceAllSpecialTextAsInt(string baseText, int defaultValue , EventInvoker invoker = null)
        {
            var result = ReplaceAllSpecialTextAsDouble(baseText, invoker);
            if (result.HasValue)
            {
                // The cast truncates toward zero: "3.7" gives 3 and "-3.7" gives -3.
                return (int)result.Value;
            }
            return defaultValue;
        }
        public static  int? ReplaceAllSpecialTextAsInt(this string baseText, EventInvoker invoker = null)
        {
            var result = ReplaceAllSpecialTextAsDouble(baseText, invoker);
            if (result.HasValue)
            {
                return (int)result.Value;
            }
            return null;
        }
        public static string ReplaceAllSpecialText(string baseText)
        {
            // Without a loaded scenario nothing is expanded. Otherwise expansion uses an invoker
            // that carries only the scenario id.
            if (UserDataManager.ScenarioData != null)
            {
                var id = UserDataManager.ScenarioData.Id;
                EventInvoker invoker = new EventInvoker();
                invoker.ScenarioId = id;
                return TextUtility.ReplaceAllSpecialText(baseText, invoker,  0);
            }
            return baseText;
        }

        private static string ReplaceCollection(EventInvoker invoker, string indexString, Match item, string result)
        {
            int index = 0;
            // A non-numeric index leaves the match in place. An index at or past the collection
            // size, or a missing collection, replaces the whole match with an empty string.
            if (int.TryParse(indexString, out index))
            {

                var collection = UserDataManager.VariableManager.GetCollection(item.Groups["variable"].Value,invoker);
                if (collection != null && collection.Count() > index)
                {
                    result = result.Replace(item.Value, collection[index]);
                }
                else
                {
                    result = result.Replace(item.Value, "");
                }
            }
            return result;
        }

        private static string ReplaceVariable(EventInvoker invoker, Match item, string result)
        {
            // An unknown variable becomes an empty string. Only the base is replaced, so the
            // character after the name is kept.
            var variable = UserDataManager.VariableManager.Get(item.Groups["variable"].Value,invoker);
            if (variable == null)
            {
                variable = "";
            }

            result = result.Replace(item.Groups["base"].Value, variable);
            return result;
        }

        private static string ReplaceVariableSnippet(string baseText, EventInvoker invoker)
        {
            string result = baseText;
            foreach (Match item in _variableSnippetRegex.Matches(baseText))
            {
                var indexString = item.Groups["index"].Value;
                if (string.IsNullOrEmpty(indexString))
                {
                    result = ReplaceVariable(invoker, item, result);
                }
                else
                {

                    result = ReplaceCollection(invoker, indexString, item, result);
                }
            }
            return result;
        }
        public static bool IsSpecialText(string text)
        {

            // Only a leading @ or % counts here; a backslash, or markup later in the string, does
            // not.
            if (text.StartsWith(KeywordPrefix) || text.StartsWith(VariableSnippetPrefix))
            {
                return true;
            }
            return false;
        }


        public static string GetPrefixString(int value, bool hasSignPrefix)
        {
            // Zero yields an empty string, a positive value gets + only on request, and negatives
            // always keep their minus sign.
            if (value == 0)
            {
                return "";
            }
            else if (value > 0 && hasSignPrefix)
            {
                return "+" + value.ToString();
            }
            return value.ToString();
        }
        public static string GetDiceValueText(string dice, string value, bool hasSignPrefix = true ,DiceModifierType modifierType = DiceModifierType.None)
        {
            string resultString = "";

            int intValue = 0;
            if (!string.IsNullOrEmpty(dice))
            {
                // A non-numeric dice string parses to 0 and is shown as a reference: "STR" with a
                // sign prefix gives "+[STRと同じ値]d". The literal "0" adds no dice text, although the
                // halving suffix below still follows for any non-empty dice.
                int.TryParse(dice, out intValue);
                if (intValue != 0)
                {
                    resultString += string.Format("{0}d", GetPrefixString(intValue, hasSignPrefix));
                }
                else if (dice != "0")
                {
                    if (hasSignPrefix)
                    {
                        resultString += "+";
                    }
                    resultString += string.Format("[{0}と同じ値]d", dice);
                }

                if (modifierType == DiceModifierType.HalfRoundUp)
                {
                    resultString += "の半分(切り上げ)";
                }
                else if (modifierType == DiceModifierType.HalfRoundDown)
                {
                    resultString += "の半分";
                }
            }

            if (!string.IsNullOrEmpty(value))
            {
                int intValue2 = 0;

                int.TryParse(value, out intValue2);
                if (intValue2 != 0)
                {
                    // Once dice text exists, a space separates the parts and the value is always
                    // signed, so dice "2" and value "3" without a sign prefix give "2d +3".
                    bool semiSpace = !string.IsNullOrEmpty(resultString);
                    if (semiSpace)
                    {
                        resultString += " ";
                    }
                    resultString += GetPrefixString(intValue2, hasSignPrefix || semiSpace);
                }
                else if (value != "0")
                {
                    bool semiSpace = !string.IsNullOrEmpty(resultString);
                    if (semiSpace)
                    {
                        resultString += " ";
                    }
                    if (hasSignPrefix || semiSpace)
                    {
                        resultString += "+";
                    }
                    resultString += string.Format("[{0}と同じ値]", value);
                }
            }


            return resultString;
        }
        public static string GetDiceValueText(int dice, int value , bool hasSignPrefix = true, DiceModifierType modifierType = DiceModifierType.None)
        {

            string resultString = "";

            // Integer version. Dice 2, value -1 with a sign prefix gives "+2d -1", and dice 0,
            // value 5 without one gives "5". Unlike the string overload, the halving suffix is
            // added only when dice is non-zero.
            if (dice != 0)
            {
                if (hasSignPrefix && dice > 0)
                {
                    resultString += "+";
                }
                resultString += dice + "d";
                if (modifierType == DiceModifierType.HalfRoundUp)
                {
                    resultString += "の半分(切り上げ)";
                }
                else if (modifierType == DiceModifierType.HalfRoundDown)
                {
                    resultString += "の半分";
                }
            }

            if (value != 0)
            {
                string valueString = value.ToString();
                if (dice != 0 || hasSignPrefix)
                {
                    if (value > 0)
                    {
                        valueString = "+" + valueString;
                    }
                    if (dice != 0)
                    {
                        valueString = " " + valueString;
                    }
                }
                resultString += valueString;
            }


            return resultString;
        }


    }
}
