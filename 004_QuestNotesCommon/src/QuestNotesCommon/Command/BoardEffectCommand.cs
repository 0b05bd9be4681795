/*
 * Holds the data for a board effect command: a list of EffectData, a target character ID, an
 * optional source character ID, and board coordinates. It implements ILocationCommand, so
 * GetLocation can build a Location from LocationX and LocationY. It also implements
 * ISyncRequiredCommand. BoardEffectCommandConsumer turns these values into an ActionData.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System.Collections.Generic;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ボード上でエフェクトを発生させるコマンド
    /// </summary>
    [Description("キャラクターにダメージや状態変化などの効果を与えます。")]
    [Category("キャラクター")]
    [RequiredAPI]
    [Shared]
    [Header("エフェクト")]
    public class BoardEffectCommand : CommandBase, ILocationCommand, ISyncRequiredCommand
    {

        /// <summary>
        /// The consumer passes this list unchanged to ActionData.Create, with each effect's Invoker
        /// set to the running event.
        /// </summary>
        public List<EffectData> Effects { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.OwnWithQuest;
            }
        }

        [Description("対象のキャラクターのIDを指定します。")]
        [Header("対象ID")]
		[CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> TargetCharacterId { get; set; }

        [Optional]
		[CommandControlMember(CommandControlMemberType.BoardObject)]
        [Description("エフェクトの発生源のキャラクターのIDを指定します。")]
        [Header("発生源ID")]
        public VariableProperty<string> FromCharacterId { get; set; }

		[CommandControlMember(CommandControlMemberType.Number)]
        [Description("エフェクトの対象となるX座標を設定します。")]
        [Header("X")]
        public VariableProperty<int> LocationX { get; set; }

		[CommandControlMember(CommandControlMemberType.Number)]
        [Description("エフェクトの対象となるY座標を設定します。")]
        [Header("Y")]
        public VariableProperty<int> LocationY { get; set; }

        /// <summary>
        /// Starts with no effects, coordinates (0, 0) and empty IDs; the literals convert into
        /// VariableProperty values.
        /// </summary>
        public BoardEffectCommand()
        {
            Effects = new List<EffectData>();
            LocationX = 0;
            LocationY = 0;
            TargetCharacterId = "";
            FromCharacterId = "";
        }

        public override string ToString()
        {
            // Shows only the name and the unresolved target ID; effects and coordinates are not
            // listed.
            return string.Format("[{0}]　対象ID:{1}　　", Name, TargetCharacterId);
        }

    }
}
