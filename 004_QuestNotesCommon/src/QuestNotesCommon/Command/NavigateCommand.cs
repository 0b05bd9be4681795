/*
 * Describes a command that sends players to another board or, when the destination text is a web
 * address, runs in compact mode. Besides the destination it holds an optional entry position and
 * whether the move may be cancelled. It also holds which parts of the current presentation (sound,
 * controls, background, window) are reset.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Scenario;
using System.Linq;
using System;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 別のボードへ移動するコマンドを表します。
    /// </summary>
    [RequiredAPI]
    [Description("他のボードへ移動させます。")]
    [Header("移動の操作")]
    [Category("基本")]
    public class NavigateCommand : CommandBase, ICommandRequireOperation
    {
        /// <summary>
        /// Chooses the mode from the raw Destination text, not its resolved value. Anything
        /// starting with http, such as an https address, gives Compact; a board ID or a null Value
        /// gives Own.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                if (Destination.Value != null && Destination.Value.StartsWith("http"))
                {
                    return CommandInvokeType.Compact;
                }
                else
                {
                    return CommandInvokeType.Own;
                }
            }
        }
        /// <summary>
        /// 移動先のボードIdを取得または設定します。
        /// </summary>
        [Header("移動先")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Required]
        [Description("移動先のボードを指定します。")]
        public VariableProperty<string> Destination { get; set; }

        /// <summary>
        /// キャンセルメニューを有効にするかどうか取得または設定します。
        /// </summary>
        [Header("キャンセル")]
        [Description("移動の取り消しを許可するかどうかを設定します。")]
        public bool IsAllowCancel { get; set; }

        /// <summary>
        /// 移動先での初期位置のX座標を取得または設定します。
        /// </summary>
        [Header("X")]
        [Description("参加位置となるX座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int?> LocationX { get; set; }

        /// <summary>
        /// 移動先での初期位置のY座標を取得または設定します。
        /// </summary>
        [Header("Y")]
        [Description("参加位置となるY座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int?> LocationY { get; set; }

        /// <summary>
        /// Soundの初期化を有効にするかどうか取得または設定します。
        /// </summary>
        [Header("サウンドの初期化")]
        [Description("サウンドを初期化するかどうかを設定します。")]
        public bool ResetsSound { get; set; }

        /// <summary>
        /// Controlの初期化を有効にするかどうか取得または設定します。
        /// </summary>
        [Header("コントロールの初期化")]
        [Description("コントロールを初期化するかどうかを設定します。")]
        public bool ResetsControl { get; set; }

        /// <summary>
        /// Backgroundの初期化を有効にするかどうか取得または設定します。
        /// </summary>
        [Header("背景の初期化")]
        [Description("背景を初期化するかどうかを設定します。")]
        public bool ResetsBackground { get; set; }

        /// <summary>
        /// Unlike the other reset flags, this one has no Header or Description attributes.
        /// </summary>
        public bool ResetsWindow { get; set; }

        /// <summary>
        /// Every reset flag starts on and cancelling is allowed; the coordinates are built from an
        /// empty string rather than from a number.
        /// </summary>
        public NavigateCommand()
        {
            ResetsSound = true;
            ResetsControl = true;
            ResetsBackground = true;
            ResetsWindow = true;
            Destination = "";
            IsAllowCancel = true;
            LocationY = new VariableProperty<int?>("");
            LocationX = new VariableProperty<int?>("");
        }

        /// <summary>
        /// Resolves Destination without an invoker and looks it up among the scenario's boards to
        /// show the board name. If no board has that ID, as with a web address, the raw Destination
        /// is shown.
        /// </summary>
        public override string ToString()
        {
            var destination = Destination.GetActualValue();
            var boardData = UserDataManager.ScenarioData.BoardDataList.Where(p => p.Id == destination).FirstOrDefault();
            if (boardData != null)
            {
                return string.Format("[{0}]　移動先:{1}", Name, boardData.Name);
            }
            return string.Format("[{0}]　移動先:{1}", Name, Destination);
        }
    }
}
