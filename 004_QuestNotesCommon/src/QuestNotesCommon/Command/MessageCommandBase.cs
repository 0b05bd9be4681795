/*
 * Holds the settings shared by message commands: who delivers the message, what kind of input the
 * player is asked for, which variable stores that input, who sees it, and which options are
 * offered. MessageCommandConsumer reads these through its Command property when it prepares the
 * speaker, filters Options, decides whether a viewer is needed and saves input.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.View;
using System.Collections.Generic;

namespace QuestNotesCommon.Command
{
    public abstract class MessageCommandBase : CommandBase
    {

        /// <summary>
        /// メッセージの操作キャラクターIDを指定できます。
        /// </summary>
        [Header("実行者ID")]
        [Description("コマンドの実行者を指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> ServiceNotifierCharacterId { get; set; }

       /// <summary>
        /// 入力の種類を指定できます。
        /// </summary>
        [Description("プレイヤーに入力を求めるデータの種類を選択します。")]
        [Header("ユーザー入力")]
        public virtual InputDataType InputDataType { get; set; }

        /// <summary>
        /// ユーザーが設定した入力を保存する変数IDを指定できます。
        /// </summary>
        [Header("保存先変数ID")]
        [Description("プレイヤーが入力するデータを保存する変数のIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public virtual VariableId TargetVariableId { get; set; }

        /// <summary>
        /// 表示先を指定できます。
        /// </summary>
        [Description("プレイヤーに入力を求めるデータの種類を選択します。")]
        [Header("ターゲット")]
        public TargetSelector TargetSelector { get; set; }

        /// <summary>
        /// 提示する選択肢を操作します。
        /// </summary>
        [Description("選択肢を追加・削除します。")]
        [Header("選択肢")]
        public virtual List<Option> Options { get; set; }

        /// <summary>
        /// Every message command reports CommandInvokeType.None unless a derived type overrides it.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }


        /// <summary>
        /// Starts with empty IDs, no input type, an empty option list and a fresh selector, so
        /// consumers can read Options and TargetSelector without null checks.
        /// </summary>
        public MessageCommandBase()
        {
            ServiceNotifierCharacterId = "";
            TargetVariableId = "";
            InputDataType = InputDataType.None;
            Options = new List<Option>();
            TargetSelector = new TargetSelector();
        }
    }

}
