/*
 * Character trigger that checks the character's classes. The ClassType text is resolved against
 * the invoker. When it converts to ClassType.None, the trigger passes only for a character with no
 * classes. Otherwise it passes when an enabled class has an Id equal to that text.
 */
namespace QuestNotesCommon.Trigger
{
    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Attribute.Validation;
    using QuestNotesCommon.Model.Entity;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Utility;
    using System.Linq;

    /// <summary>
    /// クラストリガークラス。
    /// </summary>
    [Header("クラス")]
    [Description("キャラクターのクラスで判定します。")]
    public class ClassTrigger : CharacterTriggerBase
    {
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public ClassTrigger()
        {
            // The default is the name of ClassType.None, so a trigger left unconfigured means the
            // character has no class.
            this.ClassType = Trigger.ClassType.None.ToString();
        }

        /// <summary>
        /// クラスタイプを取得、設定します。
        /// </summary>
        [Required]
        [Header("クラス")]
        [Description("判定に利用するクラスIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableProperty<string> ClassType { get; set; }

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
                // The enum conversion only detects None; the match below compares the raw resolved
                // text with the class IDs.
                if (this.ClassType.GetActualValue(context.Invoker).ToEnum<Trigger.ClassType>() == Trigger.ClassType.None)
                {
                    if (character.CharacterBase.CharacterClass.Count == 0)
                    {
                        return true;
                    }
                }
                else if (character.CharacterBase.CharacterClass.Any(p => p.IsEnabled && p.Class.Id == this.ClassType.GetActualValue(context.Invoker)))
                {
                    // Only enabled class entries count, so a disabled class with the matching Id
                    // does not pass.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            var type = this.ClassType.GetActualValue().ToEnum<ClassType>();
            return string.Format("{0}クラスが{1}{2}場合", this.GetStringPrefix("の"), type.GetText(), this.GetConnectString());
        }
    }
}
