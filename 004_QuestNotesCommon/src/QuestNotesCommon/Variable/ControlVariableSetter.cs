/*
 * Reads a property of a UI control, or the list of all control ids, and returns it as a string for
 * assignment to a script variable. GetValue resolves the control id for the event, answers the
 * List type from the control manager's full list via the index, and otherwise looks up the single
 * control and switches on Type. A missing control is logged and yields an empty string, while a
 * type with no matching case yields null.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Variable
{
    [Header("コントロール")]
    [Description("コントロールのプロパティを変数に代入します。")]
    public class ControlVariableSetter : VariableSetterBase
    {
        [Description("代入するプロパティの種類を指定します。")]
        [Header("タイプ")]
        public ControlVariableType Type { get; set; }

        [Header("コントロールID")]
        [Description("参照するコントロールのIDを指定します。")]
        public VariableProperty<string> Value { get; set; }

        [Header("位置")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("配列の位置を指定します。")]
        public VariableProperty<int?> Index { get; set; }

        public override VariableValueType ValueType
        {
            get
            {
                return VariableAttribute.GetValueType(Type);
            }
        }

        /// <summary>
        /// Defaults to the List type, which needs no control id, with an empty id and an index with
        /// no text.
        /// </summary>
        public ControlVariableSetter()
        {
            Value = "";
            Type = ControlVariableType.List;
            Index = new VariableProperty<int?>();
        }
        public ControlVariableSetter(string type = null, string argument = null, string indexString = null)
        {
            // Enum.Parse is case-insensitive; a null or unknown type name throws, so this
            // constructor needs a valid name.
            Type = (ControlVariableType)Enum.Parse(typeof(ControlVariableType), type, true);
            Value = argument;
            Index = new VariableProperty<int?>(indexString);
        }

        public override string ToScript()
        {

            // Arguments go in the same order as the string constructor's parameters: type, control
            // id, index.
            return CreateString(Type.ToString(), Value, Index);
        }

        public override string ToString()
        {
            return string.Format("[{1}] タイプ：{0}", LabelAttribute.GetText(Type), Name);
        }

        public override IEnumerable<string> GetExpression()
        {
            // The template gives "\control.{0}", with its one placeholder labelled as the type id.
            yield return "\\" + VariableName + ".{0}";
            yield return "タイプID";
        }

        public override string VariableName
        {
            get
            {
                return "control";
            }
        }

        public override string GetValue(EventInvoker eventInvoker)
        {
            string controlId = Value.GetActualValue(eventInvoker);
            // The List type ignores the control id and indexes into the ids of every control the
            // manager returns.
            if (Type == ControlVariableType.List)
            {
                var index = Index.GetActualValue(eventInvoker);
                return GetCollectionOrIndexedData(UserDataManager.ControlManager.GetControls().Select(p=>p.Id).ToList(),index);
            }

            var control = UserDataManager.ControlManager.Get(controlId);
            if (control == null)
            {
                MasterUtility.AddLog("コントロールが見つかりません。", CommandLogType.Error);
                return "";
            }

            var command = control.Command;
            switch (Type)
            {
                case ControlVariableType.Width:
                    return control.Width.ToString();
                case ControlVariableType.Height:
                    return control.Height.ToString();
                case ControlVariableType.LocationX:
                    return control.LocationX.ToString();
                case ControlVariableType.LocationY:
                    return control.LocationY.ToString();
                case ControlVariableType.Depth:
                    return control.Depth.ToString();
                case ControlVariableType.ClickEventId:
                    return command.ClickEventId;
                case ControlVariableType.EnterEventId:
                    return command.EnterEventId;
            }
            // Types not handled above return null rather than the empty string used when the
            // control is missing.
            return null;
        }
    }
}
