/*
 * Decides whether an action or reaction record meets a configured condition, and renders that
 * condition as display text. The selected Type picks which figure is compared: action points, the
 * number of wills, the action kind, the reaction kind or the hit result. OperatorType then
 * compares that figure with Value. IsMatch does the check. GetValueText and GetEnumValue turn
 * Value into the matching enum for display and for editors.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Trigger
{
    /// <summary>
    /// アクションデータで判定 トリガーです。
    /// </summary>
    [Browsable(false)]
    [Attribute.Header("アクションデータ")]
    [Description("アクションの内容で判定します。")]
    public class ActionDataTrigger : TriggerBase
    {
        /// <summary>
        /// Chooses both the figure IsMatch compares and the text layout ToString produces.
        /// </summary>
        [Description("種類を選択します。")]
        [Attribute.Header("種類")]
        public ActionDataTriggerType Type { get; set; }

        [Attribute.Header("論理式")]
        [Description("判定方法を選択します。")]
        public Enums.ComparisonOperator OperatorType { get; set; }

        [Attribute.Header("値")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("判定する値を設定します。")]
        public VariableProperty<int> Value { get; set; }

        /// <summary>
        /// The defaults are the action-type kind, the Equal operator and Value 0, and that
        /// combination makes IsMatch accept every ActionData. Assigning 0 relies on an implicit
        /// conversion from int to VariableProperty&lt;int&gt;.
        /// </summary>
        public ActionDataTrigger()
        {
            this.Type = ActionDataTriggerType.ActionType;

            this.OperatorType = ComparisonOperator.Equal;

            this.Value = 0;
        }

        /// <summary>
        /// 閾値などに達しているかどうか
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool IsMatch(ActionDataBase action)
        {

            // Revision is added only here, so it affects only the ActionPoint and Will
            // comparisons; the enum-backed cases below compare against Value alone. Example: Value
            // 3 with Revision 1 gives 4, which is compared with AP or the will count.
            int valueInt = this.Value.GetActualValue(null) + this.Revision;

            if (this.Type == ActionDataTriggerType.ActionPoint)
            {

                return this.OperatorType.IsMatch(action.AP, valueInt);
            }
            else if (this.Type == ActionDataTriggerType.Will)
            {
                return this.OperatorType.IsMatch(action.Wills.Count, valueInt);
            }
            else if (this.Type == ActionDataTriggerType.ActionType && action is ActionData)
            {
                // Value 0 works as a wildcard, so every ActionData matches whatever OperatorType
                // is. A ReactionData with Type ActionType fails this branch's type test, also
                // fails the ReactionType and HitResult tests, and ends at false.
                if (this.Value.GetActualValue(null) == 0) { return true; }
                
                ActionData actionData = (ActionData)action;

                return this.OperatorType.IsMatch((int)actionData.ActionType, this.Value.GetActualValue(null));
            }
            else if (this.Type == ActionDataTriggerType.ReactionType && action is ReactionData)
            {

                if (this.Value.GetActualValue(null) == 0) { return true; }

                ReactionData reactionData = (ReactionData)action;

                return this.OperatorType.IsMatch((int)reactionData.ReactionType, this.Value.GetActualValue(null));
            }
            else if (this.Type == ActionDataTriggerType.HitResult)
            {
                // HitResult has no wildcard, so Value 0 is compared like any other value.
                return this.OperatorType.IsMatch((int)action.HitResult, this.Value.GetActualValue(null));
            }

            // Reached when the kind-specific case does not fit the record's runtime type, for
            // example ReactionType against an ActionData.
            return false;
        }

        /// <summary>
        /// For the three enum-backed types, casts Value to the matching enum and returns its
        /// display text. ActionPoint and Will give an empty string.
        /// </summary>
        private string GetValueText()
        {
            if (this.Type == ActionDataTriggerType.ActionType)
            {
                return this.Value.GetActualValue(null).ToEnum<ActionType>().GetText();
            }
            else if (this.Type == ActionDataTriggerType.ReactionType)
            {
                return this.Value.GetActualValue(null).ToEnum<ReactionType>().GetText();
            }

            else if (this.Type == ActionDataTriggerType.HitResult)
            {
                return this.Value.GetActualValue(null).ToEnum<HitResult>().GetText();
            }

            return "";
        }

        /// <summary>
        /// Uses the same mapping as GetValueText but returns the boxed enum itself. For ActionPoint
        /// and Will it returns a string instead, so callers may receive an object that is not an
        /// enum.
        /// </summary>
        public object GetEnumValue()
        {
            if (this.Type == ActionDataTriggerType.ActionType)
            {
                return this.Value.GetActualValue(null).ToEnum<ActionType>();
            }
            else if (this.Type == ActionDataTriggerType.ReactionType)
            {
                return this.Value.GetActualValue(null).ToEnum<ReactionType>();
            }
            else if (this.Type == ActionDataTriggerType.HitResult)
            {
                return this.Value.GetActualValue(null).ToEnum<HitResult>();
            }

            return "";
        }

        /// <summary>
        /// Produces one of three shapes. Numeric types show the type name and Value. Action and
        /// reaction types with Value 0 show only the type name, which mirrors the wildcard in
        /// IsMatch. Every other case, HitResult included, shows the enum text of Value. Each shape
        /// appends the operator's conjunction text through GetConnectString.
        /// </summary>
        public override string ToString()
        {
            string type = this.Type.GetText();
            string defaultType = this.OperatorType.GetText("conjunction");

            if (this.Type == ActionDataTriggerType.ActionPoint || this.Type == ActionDataTriggerType.Will)
            {

                return string.Format("{0}が{1}{2}場合", type, this.Value, this.GetConnectString(defaultType));
            }
            else if (this.Type == ActionDataTriggerType.ActionType || this.Type == ActionDataTriggerType.ReactionType)
            {

                if (this.Value.GetActualValue(null) == 0)
                {
                    return string.Format("{0}{1}場合", type, this.GetConnectString(defaultType));
                }
            }

            return string.Format("{0}{1}場合", this.GetValueText(), this.GetConnectString(defaultType));
        }
    }
}
