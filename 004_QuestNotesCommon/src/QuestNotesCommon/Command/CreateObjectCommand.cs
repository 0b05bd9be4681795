/*
 * Describes a shared command that places a new board object, built from a base character, at an
 * X/Y location under a given ID. The X and Y values are variable-backed and are resolved when the
 * command runs. IsBoss and IsInitializing are marked XmlIgnore, so they are not serialized with
 * the command. IsLocal selects whether the base character is looked up in the scenario data or
 * loaded from the character container.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Xml.Serialization;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// The class-level attributes supply the label, category and description shown for this
    /// command.
    /// </summary>
    [Description("新たにオブジェクトを作成します。")]
    [Shared, RequiredAPI]
    [Category("オブジェクト")]
    [Header("オブジェクトの作成")]
    public class CreateObjectCommand : CommandBase, IBoardObjectCommand, ILocationCommand
    {
        /// <summary>
        /// ボスであるかどうか。(受信側の設定)
        /// </summary>
        [XmlIgnore]
        public bool IsBoss { get; set; }

        /// <summary>
        /// 初めに作成されたかどうか。(受信側の設定)
        /// </summary>
        [XmlIgnore]
        public bool IsInitializing { get; set; }

        /// <summary>
        /// IDを取得または設定します。
        /// </summary>
        [Header("オブジェクトID")]
        [Required]
        [Description("作成するオブジェクトに割り当てるIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> PrivateId { get; set; }

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        [Header("X")]
        [Required]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("作成するオブジェクトのX座標を指定します。")]
        public VariableProperty<int> LocationX { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("作成するオブジェクトのY座標を指定します。")]
        [Header("Y")]
        [Required]
        public VariableProperty<int> LocationY { get; set; }

        /// <summary>
        /// オブジェクトが重複するかどうかを取得または設定します。
        /// </summary>
        [Description("指定した位置にオブジェクトがある場合、重ねるかどうかを設定します。")]
        [Header("スタック")]
        public bool Stacks { get; set; }

        /// <summary>
        /// プロパティを取得または設定します。
        /// </summary>
        [Description("作成するオブジェクトのプロパティを設定します。")]
        [Header("プロパティ")]
        public BoardObject BoardObject { get; set; }

        /// <summary>
        /// Defaults to true; the consumer then finds the base character in the scenario's own
        /// characters, and when false it loads the character from the shared container instead.
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// ベースキャラクターのIDを取得または設定します。
        /// </summary>
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> BaseCharacterId { get; set; }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public CreateObjectCommand()
        {
            // Stacks defaults to false, so the consumer moves the object to the nearest free
            // location when the target cell is taken.
            Stacks = false;
            PrivateId = "";
            LocationY = 0;
            LocationX = 0;
            BaseCharacterId = "";
            BoardObject = new BoardObject();
            IsLocal = true;
        }

        /// <summary>
        /// Shows the base character's name in brackets only when the container already returns it
        /// for BaseCharacterId; otherwise only the command name and object ID are shown.
        /// </summary>
        public override string ToString()
        {
            var chara = DataContainerManager.CharacterBaseContainer.Get((string)this.BaseCharacterId);
            if (chara != null)
            {
                return string.Format("[{0}] ID:{1}({2})", this.Name, this.PrivateId, chara.Name);
            }
            else
            {
                return string.Format("[{0}] ID:{1} ", this.Name, this.PrivateId);
            }
        }
    }
}
