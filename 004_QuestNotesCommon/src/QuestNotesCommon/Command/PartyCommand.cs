/*
 * Defines the party command data: the target character, resolved through a variable property, and
 * whether that character is invited or removed.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Variable;
using System;

namespace QuestNotesCommon.Command
{
    [Category("キャラクター")]
    [Description("パーティーに関する操作を行います。")]
    [Shared]
    [RequiredAPI]
    [Header("パーティーの操作")]
    public class PartyCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.Compact; }
        }

        /// <summary>
        /// Unlike the other members this property has no attributes, and the constructor defaults
        /// it to true.
        /// </summary>
        public bool IsLocal { get; set; }

        [Required]
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("対象となるキャラクターを選択します。")]
        [Header("キャラクター")]
        public VariableProperty<string> CharacterId { get; set; }

        /// <summary>
        /// True invites the character into the party and false removes it, and the constructor
        /// defaults to inviting.
        /// </summary>
        [Header("タイプ")]
        [Description("パーティーに招待するか、パーティーから外すかを設定します。")]
        public bool IsJoin { get; set; }

        public PartyCommand()
        {
            this.IsJoin = true;
            this.CharacterId = "";
            this.IsLocal = true;
        }

        public override System.String ToString()
        {
            return string.Format("[{0}]　対象:{1}", this.Name, this.CharacterId);
        }
    }
}
