/*
 * Character trigger that passes when the selected character matches a configured ID. Value is
 * first resolved against the invoker. The resolved text is then tried as a serialized string list,
 * and the trigger passes if any entry equals the character's Id, PrivateId or BaseCharacterId.
 * Otherwise the text itself is compared with the same three identifiers.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Attribute.Validation;
    using QuestNotesCommon.Enums;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Utility;

    /// <summary>
    /// キャラクターIDトリガークラス。
    /// </summary>
    [Header("キャラクターID")]
    [Description("キャラクターIDで判定します。")]
    public class CharacterIdTrigger : CharacterTriggerBase
    {
        /// <summary>
        /// 値を取得、設定します。
        /// </summary>
        [Required]
        [Header("キャラクターID")]
        [Description("条件とするキャラクターIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> Value { get; set; }

        /// <summary>
        /// 編集可能なタイミングを取得します。
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            get
            {
                // This trigger can be edited in the reaction, action, target, command, talk and
                // both AI timings, and the CanNest flag allows it to be nested.
                return EditableTimingType.Reaction | EditableTimingType.Action
                    | EditableTimingType.Target | EditableTimingType.Command
                    | EditableTimingType.Talk | EditableTimingType.AIAction
                    | EditableTimingType.AIReaction | EditableTimingType.CanNest;
            }
        }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public CharacterIdTrigger()
        {
            this.Value = string.Empty;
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
                // 指定制御文字へ変換を行う
                var characterIdValue = this.Value.GetActualValue(context.Invoker);

                // 先にIdのString Collectionが指定されているか判定
                if (this.HasCharacterIdInVariableCollection(characterIdValue, character))
                {
                    return true;
                }

                // Any of the three identifiers may match, so a base character ID matches every
                // character whose BaseCharacterId equals it.
                if (character.Id == characterIdValue || character.PrivateId == characterIdValue || character.BaseCharacterId == characterIdValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 文字列リスト変数でIdを指定している場合の判定を行います
        /// </summary>
        /// <param name="value">変数制御文字取得後の値</param>
        /// <param name="character">判定対象</param>
        /// <returns>判定結果</returns>
        private bool HasCharacterIdInVariableCollection(string value, Character character)
        {
            // When DeserializeList returns null this check gives false, and the plain ID
            // comparison in the caller decides.
            var characterIdList = value.DeserializeList<string>();

            if (characterIdList != null)
            {
                return (characterIdList.Contains(character.Id) || characterIdList.Contains(character.PrivateId) || characterIdList.Contains(character.BaseCharacterId));
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            return string.Format("{0}キャラクターIDが[{1}]{2}場合", this.GetStringPrefix("の"), this.Value, this.GetConnectString());
        }
    }
}
