/*
 * Describes a command that moves a board object to a position. The move is either a jump or a move
 * at a chosen speed, and it goes either to absolute coordinates or relative to where the object
 * is. MoveCommandConsumer turns LocationX and LocationY into a location through GetLocation and
 * carries out the move; the class also implements ISyncRequiredCommand.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// BoardObjectを移動する操作を行う命令を表します。
    /// </summary>
    [Shared]
    [RequiredAPI]
    [Description("オブジェクトを移動させます。")]
    [Header("オブジェクトの移動")]
    [Category("オブジェクト")]
    public class MoveCommand : CommandBase, ILocationCommand, ISyncRequiredCommand
    {
        /// <summary>
        /// Returns OwnWithQuest for every instance.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.OwnWithQuest;
            }
        }
        /// <summary>
        /// ターゲットオブジェクトのIDを取得または設定します。
        /// </summary>
        [Required]
        [Description("移動させるオブジェクトのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        [Header("対象ID")]
        public VariableProperty<string> TargetId { get; set; }

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        [Required]
        [Description("移動先となるX座標を設定します。")]
        [Header("X")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> LocationX { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        [Required]
        [Description("移動先となるY座標を設定します。")]
        [Header("Y")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> LocationY { get; set; }

        /// <summary>
        /// ジャンプ移動かどうかを取得または設定します。
        /// </summary>
        [Description("位置を直接移動させるかどうかを設定します。")]
        [Header("ジャンプ移動")]
        public bool IsJump { get; set; }

        /// <summary>
        /// 移動スピードを取得または設定します。
        /// </summary>
        [Optional]
        [Description("移動の速度を指定します。")]
        [Header("速度")]
        public MoveSpeed Speed { get; set; }

        /// <summary>
        /// 現在の位置を起点に移動する場合にTrueを取得または設定します。
        /// </summary>
        [Description("現在の位置を起点に移動させます。")]
        [Header("相対移動")]
        public bool IsRelative { get; set; }

        /// <summary>
        /// Shows the target ID and the configured X and Y properties, not a resolved location.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]　オブジェクトID:{1}　位置:{2},{3}", Name, TargetId, LocationX, LocationY);
        }

        /// <summary>
        /// The defaults describe an absolute, non-jump move to 0,0 at the default speed with an
        /// empty target, so the consumer will report a missing object until a target is chosen.
        /// </summary>
        public MoveCommand()
        {
            LocationX = 0;
            LocationY = 0;
            TargetId = "";
            IsRelative = false;
            IsJump = false;
            Speed = MoveSpeed.Default;
        }
    }
}
