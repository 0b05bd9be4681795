/*
 * Character trigger that checks whether the character currently has a condition. A ConditionType
 * other than None is tested through HasCondition. With None, ConditionTypeId is resolved against
 * the invoker and matched against the Type of each entry in the character's Condition list. An
 * empty ID or a missing character gives false.
 */
namespace QuestNotesCommon.Trigger
{
    using System.Linq;

    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Model.Entity;

    /// <summary>
    /// 状態トリガークラス。
    /// </summary>
    [Header("状態")]
    [Description("キャラクターの状態で判定します。")]
    public class ConditionTrigger : CharacterTriggerBase
    {
        /// <summary>
        /// 条件タイプを取得、設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("条件の種類を選択します。")]
        public ConditionTriggerType ConditionTriggerType { get; set; }

        /// <summary>
        /// 条件ステータスを取得、設定します。
        /// </summary>
        [Header("状態")]
        [Description("どの状態を判定に利用するか選択します。")]
        public ConditionType ConditionType { get; set; }

        /// <summary>
        /// 条件ステータスを取得、設定します。
        /// </summary>
        [Header("状態ID")]
        [Description("どの状態IDを判定に利用するか選択します。")]
        public VariableProperty<string> ConditionTypeId { get; set; }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public ConditionTrigger()
        {
            this.ConditionTypeId = string.Empty;
        }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            Character character = this.GetCharacterOrDefault(context.Invoker, context.Actor);
            if (character != null)
            {
                // ConditionType takes priority: when it is set, ConditionTypeId is ignored
                // entirely.
                if (this.ConditionType != ConditionType.None)
                {
                    if (character.HasCondition(this.ConditionType))
                    {
                        return true;
                    }
                }
                else
                {
                    // The emptiness check is made on the configured text before it is resolved, so
                    // an unset ID never matches.
                    if (!string.IsNullOrEmpty(this.ConditionTypeId))
                    {
                        var type = this.ConditionTypeId.GetActualValue(context.Invoker);
                        // A single condition entry whose Type equals the resolved ID is enough.
                        if (character.Condition.Where(p => p.Type == type).FirstOrDefault() != null)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            if (this.ConditionType != ConditionType.None)
            {
                return string.Format("{0}{1}{2}場合", this.GetStringPrefix("が"), this.ConditionType.GetText(), this.GetConnectString());
            }

            // The ID branch is worded as 状態[...]になっている, with いる passed to GetConnectString as its
            // connecting word.
            return string.Format("{0}状態[{1}]になって{2}場合", this.GetStringPrefix("の"), this.ConditionTypeId, this.GetConnectString("いる"));
        }
    }
}
