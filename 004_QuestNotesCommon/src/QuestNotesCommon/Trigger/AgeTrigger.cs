/*
 * Character trigger that compares the character's stored Age with the integer value of the
 * selected AgeType. The character comes from GetCharacterOrDefault on the invoker and actor, and
 * when there is no character the result is false.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Model.Entity;

    /// <summary>
    /// 年代トリガークラス。
    /// </summary>
    [Header("年齢")]
    [Description("キャラクターの年齢タイプで判定します。")]
    public class AgeTrigger : CharacterTriggerBase
    {
        /// <summary>
        /// 年代タイプを取得、設定します。
        /// </summary>
        [Header("年齢")]
        [Description("キャラクターの年齢タイプで判定します。")]
        public AgeType Type { get; set; }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            Character character = this.GetCharacterOrDefault(context.Invoker, context.Actor);
            // The comparison uses the enum's numeric value, so AgeType values must line up with
            // the integers stored in CharacterBase.Age.
            if (character != null && character.CharacterBase.Age == (int)this.Type)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            return string.Format("{0}{1}{2}場合", this.GetStringPrefix("が"), this.Type.GetText(), this.GetConnectString());
        }
    }
}
