/*
 * Supplies script variables, written \e.type, that read the current event invoker's argument or
 * return value.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Event;
using System;
using System.Collections.Generic;

namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// 実行中のイベントの引数、戻り値を変数に代入します。
    /// </summary>
    [Header("イベント")]
    [Description("実行中のイベントの引数、戻り値を変数に代入します。")]
    public class EventVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// 代入する情報の種類を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("代入する情報の種類を指定します。")]
        public EventVariableType Type { get; set; }

        public override VariableValueType ValueType
        {
            get { return VariableAttribute.GetValueType(Type); }
        }

        public EventVariableSetter()
        {
            // Argument is the type used when nothing is parsed.
            Type = EventVariableType.Argument;
        }

        public EventVariableSetter(string type = null, string argument = null, string index = null)
        {
            // Parses the type name, ignoring case; argument and index are ignored. A null or
            // unknown name throws.
            Type = (EventVariableType)Enum.Parse(typeof(EventVariableType), type, true);
        }

        public override string ToScript()
        {
            return CreateString(Type.ToString(), null, null);
        }

        public override string ToString()
        {
            return string.Format("[{1}] タイプ：{0}", LabelAttribute.GetText(Type), Name);
        }

        public override IEnumerable<string> GetExpression()
        {
            yield return "\\" + VariableName + ".{0}";
            yield return "タイプID";
        }

        public override string VariableName
        {
            // Because of this short name, the expression pattern becomes \e.{0}.
            get { return "e"; }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            if (eventInvoker == null)
            {
                // Without an invoker, every type, handled or not, reads as an empty string.
                return "";
            }
            // A null argument or return value also reads as empty, so only a type with no branch
            // here yields null.
            if (Type == EventVariableType.Argument) return eventInvoker.Argument ?? "";
            if (Type == EventVariableType.Return) return eventInvoker.ReturnValue ?? "";
            return null;
        }
    }
}
