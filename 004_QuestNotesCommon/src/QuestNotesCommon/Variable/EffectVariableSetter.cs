/*
 * Reads a character value from one participant of an effect, such as its target, the acting
 * character or whoever attached it, for use in effect formulas. Type picks the participant,
 * ActualType names the character value and Index is passed through unchanged. GetValueAsString
 * resolves the participant's id from an EffectContext and delegates to a CharacterVariableSetter
 * evaluated with the context's invoker. GetValue(EffectContext) turns that text into an int. The
 * EventInvoker override has no context and returns empty text.
 */
namespace QuestNotesCommon.Variable
{
    using Attribute;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Utility;
    using Model.Event;

    /// <summary>
    /// エフェクトの情報を変数に代入します。
    /// </summary>
    [Description("エフェクトの情報を変数に代入します。"), Header("エフェクト")]
    public class EffectVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// タイプを取得するか、設定します。
        /// </summary>
        [Header("対象")]
        [Description("代入する情報の対象を指定します。")]
        public EffectVariableType Type { get; set; }

        /// <summary>
        /// 代入する情報の種類を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("代入する情報の種類を指定します。")]
        public string ActualType { get; set; }

        /// <summary>
        /// 位置を取得または設定します。
        /// </summary>
        [Header("位置"), Description("位置を指定します。")]
        public string Index { get; set; }

        /// <summary>
        /// 参照の名称を取得します。
        /// </summary>
        public override string VariableName
        {
            get { return "effect"; }
        }

        /// <summary>
        /// 値のタイプを取得します。
        /// </summary>
        public override VariableValueType ValueType
        {
            // The value type is derived from the participant Type, not from ActualType.
            get { return VariableAttribute.GetValueType(Type); }
        }

        /// <summary>
        /// EffectVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        public EffectVariableSetter()
        {
            Index = "";
            // Defaults to the CurrentHP character value name and the ActionOwner participant.
            ActualType = CharacterVariableType.CurrentHP.ToString();
            Type = EffectVariableType.ActionOwner;
        }

        public static EffectVariableSetter Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            // The regex's "argument" group is passed as the constructor's type parameter and so
            // becomes the participant Type. Its "type" group becomes ActualType.
            var match = TextUtility.EffectVariableGetterRegex.Match(text);
            if (!match.Success) return null;
            try
            {
                return new EffectVariableSetter(match.Groups["argument"].Value,
                    match.Groups["type"].Value, match.Groups["index"].Value);
            }
            catch (Exception)
            {
                // Any failure while building, such as an unknown participant name, yields null,
                // just as text that does not match does.
                return null;
            }
        }

       /// <summary>
        /// EffectVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="type">タイプを指定します。</param>
        /// <param name="argument">代入する情報の種類を指定します。</param>
        public EffectVariableSetter(string type = null,
            string argument = null, string index = null) : base()
        {
            // Parsing ignores case, and a null or unknown type throws.
            Type = (EffectVariableType)Enum.Parse(typeof(EffectVariableType), type, true);
            ActualType = argument;
            Index = index;
        }

        /// <summary>
        /// この変数を文字列型として出力します。
        /// </summary>
        public override string ToScript()
        {
            // Emits ActualType, then the participant name, then Index.
            return CreateString(ActualType, Type.ToString(), Index);
        }

      
        /// <summary>
        /// 入力インターフェースのための式を取得します。
        /// </summary>
        public override IEnumerable<string> GetExpression()
        {
            // A template with two placeholders, followed by the labels for {0} and {1} in that
            // order.
            yield return "\\" + VariableName + "[{0}].{1}";
            yield return "参照タイプ";
            yield return "タイプID";
        }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="eventInvoker"></param>
        public override string GetValue(EventInvoker eventInvoker)
        {
            // Without an EffectContext no participant can be resolved, so this override always
            // returns an empty string.
            return "";
        }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public int GetValue(EffectContext context)
        {
            try
            {
                var value = GetValueAsString(context);
                int r = 0;
                // TryParse leaves r at 0 for null or non-numeric text, so "12" gives 12 and "abc"
                // gives 0. The catch also maps any exception from the lookup to 0.
                int.TryParse(value, out r);
                return r;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public string GetValueAsString(EffectContext context)
        {
            if (Type == EffectVariableType.EffectTarget)
            {
                // These first three branches read EffectData, Actor and ActionData without null
                // checks, so the context must supply whichever one the chosen Type uses.
                return new CharacterVariableSetter(ActualType, context.EffectData.TargetCharacterId, Index).GetValue(context.Invoker);
            }
            if (Type == EffectVariableType.Self)
            {
                return new CharacterVariableSetter(ActualType, context.Actor.Id, Index).GetValue(context.Invoker);
            }
            if (Type == EffectVariableType.ActionTarget)
            {
                return new CharacterVariableSetter(ActualType, context.ActionData.TargetCharacterId, Index).GetValue(context.Invoker);
            }
            // The owner and target of a targeted action are resolved only when TargetActionData
            // exists. Otherwise these Types fall through to null.
            if (context.TargetActionData != null)
            {
                if (Type == EffectVariableType.TargetActionOwner)
                {
                    return new CharacterVariableSetter(ActualType, context.TargetActionData.CharacterId, Index).GetValue(context.Invoker);
                }
                if (Type == EffectVariableType.TargetActionTarget)
                {
                    return new CharacterVariableSetter(ActualType, context.TargetActionData.TargetCharacterId, Index).GetValue(context.Invoker);
                }
            }
            // The attaching character is used only when its id is non-empty.
            if (!string.IsNullOrEmpty(context.EffectData.AttachedBy))
            {
                if (Type == EffectVariableType.AttachedBy)
                {
                    return new CharacterVariableSetter(ActualType, context.EffectData.AttachedBy, Index).GetValue(context.Invoker);
                }
            }
            // Any Type without a matching branch, or whose required data is absent, yields null,
            // which GetValue(EffectContext) turns into 0.
            return null;
        }

        public override string ToString()
        {
            // The participant label plus the possessive particle prefixes the description, and
            // Self drops the prefix.
            var text = LabelAttribute.GetText(Type) + "の";
            if (Type == EffectVariableType.Self) text = "";
            try
            {
                // An empty character id is passed because this setter only produces a description
                // and is never evaluated. If construction or description throws, the text is "0".
                var s = new CharacterVariableSetter(ActualType, "", Index);
                return s.ToDescriptionString(text);
            }
            catch (Exception)
            {
                return "0";
            }
        }
    }
}
