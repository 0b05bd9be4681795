/*
 * Passive variant of the action-type trigger, limited to the Passive editing timing. It keeps the
 * base judgement and only rewrites the base description so it reads as being on the receiving end
 * of the action.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Interface;

    /// <summary>
    /// アクションタイプリアクション（被動）クラス。
    /// </summary>
    [Header("行動タイプ")]
    [Description("アクションのタイプで判定します。")]
    public class ActionTypeReactionPassiveTrigger : ActionTypeReactionTrigger, IAlias
    {
        /// <summary>
        /// 編集可能なタイミングを取得します。
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Passive;
            }
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            string baseString = base.ToString();
            if (this.IsCounterTrigger)
            {
                // With the counter flag set, ではない場合 becomes ではない行動の対象となった場合; otherwise every
                // occurrence of の場合 becomes の対象となった場合.
                return baseString.Replace("ではない場合", "ではない行動の対象となった場合");
            }
            else
            {
                return baseString.Replace("の場合", "の対象となった場合");
            }
        }
    }
}
