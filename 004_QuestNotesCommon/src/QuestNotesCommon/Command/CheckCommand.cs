/*
 * Defines the data for a check command, which tests a status against a target value or against an
 * opponent, with branch event IDs, party options and a result variable. The file declares no
 * consumer; it holds only the editable settings, their defaults and a summary string. Per the
 * attribute text, the Shared and RequiredAPI markings do not apply to personal events.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Command
{
    [Category("基本")]
    [Shared("個人イベントの場合は除きます。")]
    [RequiredAPI("個人イベントの場合は除きます。")]
    [Description("ステータスや対戦による判定を行います。")]
    [Header("判定の操作")]
    public class CheckCommand : CommandBase, ICommandRequireOperation
    {
        public override CommandInvokeType CommandInvokerType
        {
            // Reports None, while the other commands here report OwnWithQuest or Compact.
            get { return CommandInvokeType.None; }
        }

        [Header("ステータス")]
        [Category("基本")]
        [Description("判定に利用するステータスを選択します。")]
        public Statuses RefferedStatus { get; set; }

        [CommandControlMember(CommandControlMemberType.Number)]
        [Header("目標値")]
        [Description("判定に利用する目標値を設定します。")]
        public VariableProperty<int> TargetValue { get; set; }

        [Description("判定するキャラクターのIDを指定します。")]
        [Header("対抗キャラクター")]
        [CommandControlMember(CommandControlMemberType.BoardObject)]
        public VariableProperty<string> OpponentCharacterId { get; set; }

        [Category("基本")]
        [Description("対抗判定に利用するステータスを選択します。")]
        [Header("対抗ステータス")]
        public Statuses OpponentRefferedStatus { get; set; }

        /// <summary>
        /// Per its description, this adjusts the opponent's value in a contest check.
        /// </summary>
        [Header("対決ハンデキャップ")]
        [Description("対決者の値を修正することができます。")]
        public VariableProperty<int> Handicap { get; set; }

        [CommandControlMember(CommandControlMemberType.None)]
        [Description("表示するメッセージを入力します。")]
        [Header("メッセージ")]
        public string Message { get; set; }

        /// <summary>
        /// Has no Header or Description attribute, unlike the user-facing settings. The same is
        /// true of FailurEventId.
        /// </summary>
        public string SuccessEventId { get; set; }

        public string FailurEventId { get; set; }

        /// <summary>
        /// Per its description, this controls whether a failure branch is created.
        /// </summary>
        [Header("偽文に分岐")]
        [Description("判定が失敗した場合の分岐を作るかどうかを設定します。")]
        public bool IsFalseEventNodeEnabled { get; set; }

        [CommandControlMember(CommandControlMemberType.None)]
        [Description("持っていると判定が有利になるスキルのIDを選択します。")]
        [Header("スキルID")]
        public VariableProperty<string> SkillId { get; set; }

        [CommandControlMember(CommandControlMemberType.None)]
        [Description("コマンドの実行者を指定します。")]
        [Header("実行者ID")]
        public VariableProperty<string> ServiceNotifierCharacterId { get; set; }

        [Description("判定しないことを許可するかどうかを設定します。")]
        [Header("キャンセル可")]
        public bool IsCancelAllowed { get; set; }

        [Header("パーティーチェック")]
        [Description("パーティー全員が行う判定かどうかを設定します。")]
        public bool IsPartyCheck { get; set; }

        /// <summary>
        /// Per its description, the stored content depends on the check type: the check's value for
        /// a personal check, or the IDs of successful characters for a party check.
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Variable)]
        [Header("結果保存変数ID")]
        [Description("IDで指定した保存変数に、[対象]がパーソナルのときは判定結果の値が、パーティーのときは成功したキャラクターのIDが格納されます。")]
        public VariableId ResultVariableId { get; set; }

        /// <summary>
        /// Per its description, this switches the stored IDs to those of characters who failed.
        /// </summary>
        [Header("失敗者のIDを記録")]
        [Description("保存変数に判定に失敗したキャラクターのIDを格納するかどうかを設定します。")]
        public bool SavesFailedCharactersId { get; set; }

        /// <summary>
        /// Chooses between two goals: all members must succeed, or at least one must succeed.
        /// </summary>
        [Header("全員成功")]
        [Description("全員が成功することを目標にするか、少なくとも一人成功することを目標にするか選択します。")]
        public bool RequiresAllMembersToSucceed { get; set; }

        public CheckCommand()
        {
            RefferedStatus = Statuses .None;
            OpponentRefferedStatus = Statuses .None;
            // Starts with a target value of 10 and no handicap. Both statuses are None, and every
            // ID and flag is empty or false until edited.
            TargetValue = 10;
            Handicap = 0;
            OpponentCharacterId = "";
            Message = "";
            SuccessEventId = "";
            FailurEventId = "";
            IsFalseEventNodeEnabled = false;
            ResultVariableId = "";
            SkillId = "";
            IsCancelAllowed = false;
            SavesFailedCharactersId = false;
            IsPartyCheck = false;
            RequiresAllMembersToSucceed = false;
            ServiceNotifierCharacterId = "";
        }

        public override string ToString()
        {
            // Shows the name followed by the message passed through RemoveIf(30), the same helper
            // the equip command uses for item names.
            return string.Format("[{0}]{1}", Name, Message.RemoveIf(30));
        }
    }
}
