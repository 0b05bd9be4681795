/*
 * Runs a check command and a class-change command. For a check, Invoke works out the acting
 * character, handicap, skill id and target value, then picks a check object: BoardCheck for a
 * party check, BattleCheck when an opponent is set, and PersonalCheck otherwise. It then queues
 * Run on the dispatcher and returns TaskSource.Task, which stays pending until the result event,
 * CallNext or Break completes it. Window and message callbacks (SendCheck, NotifyMessage,
 * InvokeEvent, the result queries) all go through _check, so Invoke must run before any of them.
 * The class consumer asks for confirmation and then sends a class Get message.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command.Check;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 判定コマンドを処理します。
    /// </summary>
    public abstract class CheckCommandConsumerBase : ParentCommandConsumerBase<CheckCommand>, ICheckConsumer, IAsyncCommandConsumer
    {
        /// <summary>
        /// Strategy created in Invoke by CreateCheck and null until then; CheckResultList,
        /// GetResult, IsOperatable, SendCheck and NotifyMessage all dereference it.
        /// </summary>
        private CheckBase _check;

        /// <summary>
        /// Set only by Break; once true, the parameterless InvokeEvent no longer fires a success or
        /// failure event.
        /// </summary>
        private bool _isBroken;

        /// <summary>
        /// Completed from the dispatcher task of Run through PassThrough and exposed as
        /// InvokingTask, so it tracks when Run has executed, separately from TaskSource, which
        /// tracks when the whole command ends.
        /// </summary>
        private TaskCompletionSource<bool> _runTaskSource;

        /// <summary>
        /// 判定ウィンドウを表示します。
        /// </summary>
        protected abstract void ShowCheckWindow();

        public ICheckViewer CheckWindow { get; set; }

        /// <summary>
        /// Resolved from the command's SkillId variable in Invoke.
        /// </summary>
        public string ReplacedSkillId { get; set; }

        public Character Character { get; set; }

        public int ReplacedTargetValue { get; set; }

        public Character TargetCharacter { get; set; }

        /// <summary>
        /// Set by SendCheck just before the check is sent.
        /// </summary>
        public int WillCount { get; set; }

        public int Handicap { get; set; }

        public string Content { get; set; }

        public NotifyWindowType NotifyType { get; set; }

        /// <summary>
        /// Returns the task that finishes when all character loads tracked by the action manager's
        /// load monitor are done.
        /// </summary>
        public override Task Prepare(EventInvoker invoker)
        {
            return UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll();
        }

        public IEnumerable<CheckResult> CheckResultList
        {
            get
            {
                return this._check.CheckResultList;
            }
        }

        public IEnumerable<CheckResult> GetOrderedResultList()
        {
            return this._check.GetOrderedResultList();
        }

        public override void OnChangedProcessMode()
        {
            if (this.CheckWindow != null)
            {
                this.CheckWindow.OnChangedProcessMode();
            }
        }

        private bool GetResult()
        {
            return this._check.GetResult();
        }

        public bool IsOperatable()
        {
            return this._check.IsOperatable();
        }

        public CheckCommandConsumerBase()
        {
            this._runTaskSource = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// The order matters: Invoker, Character, TargetCharacter, Handicap, ReplacedSkillId and
        /// ReplacedTargetValue are all filled in before CreateCheck passes this consumer to the new
        /// check object.
        /// </summary>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            this.SetOperatorCharacter(eventInvoker);

            this.Handicap = this.Command.Handicap.GetActualValue(eventInvoker);
            this.ReplacedSkillId = this.Command.SkillId.GetActualValue(eventInvoker);
            this.ReplacedTargetValue = this.Command.TargetValue.GetActualValue(eventInvoker);

            this._check = this.CreateCheck();

            // Run is deferred to the dispatcher, so Invoke returns before validation or any window
            // appears.
            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker).PassThrough(this._runTaskSource);

            return this.TaskSource.Task;
        }

        protected void Run(EventInvoker eventInvoker)
        {
            // A check that fails validation ends the command with true, and neither the success
            // nor the failure event fires.
            if (!this._check.Validate(eventInvoker))
            {
                this.TaskSource.TrySetResult(true);
                return;
            }

            // In the main event the check is interactive. Run returns without completing
            // TaskSource, which completes later through the result event, CallNext or Break.
            if (eventInvoker.IsMainEvent())
            {
                TutorialUtility.ShowTutorial(TutorialType.Check);
                UserDataManager.SoundManager.PlaySystemSound("Sound/critical.mp3", 1d);

                this.ShowCheckWindow();

                // Registers this consumer with the check message container so that incoming check
                // messages can reach NotifyMessage.
                UserDataManager.EventManager.CheckMessageContainer.SetCheckCommandConsumer(this);

                this._check.CheckStart();
                return;
            }

            // Outside the main event the check is settled at once with no window, and the matching
            // success or failure event is invoked.
            if (this._check.Check())
            {
                this.InvokeEvent(this.Command.SuccessEventId, null);
                return;
            }

            this.InvokeEvent(this.Command.FailurEventId, null);
        }

        private CheckBase CreateCheck()
        {
            // A party check wins over an opponent: with IsPartyCheck true and an opponent id set,
            // a BoardCheck is still created.
            if (this.Command.IsPartyCheck)
            {
                return new BoardCheck(this);
            }

            // Tests the property's raw string value, not the value resolved through the invoker.
            if (!string.IsNullOrEmpty((string)this.Command.OpponentCharacterId))
            {
                return new BattleCheck(this);
            }

            return new PersonalCheck(this);
        }

        private void SetOperatorCharacter(EventInvoker eventInvoker)
        {
            // The invoker's default operator is replaced by the operated character for a party
            // check, or by a non-empty service notifier for other checks. For example, if the
            // notifier resolves to "" the default operator stays.
            var characterId = eventInvoker.GetDefaultOperator();

            if (this.Command.IsPartyCheck)
            {
                characterId = UserDataManager.OperateContext.GetCharacter().Id;
            }
            else
            {
                var notifierId = this.Command.ServiceNotifierCharacterId.GetActualValue(eventInvoker);

                if (!string.IsNullOrEmpty(notifierId))
                {
                    characterId = notifierId;
                }
            }

            this.Character = DataContainerManager.CharacterContainer.Get(characterId);

            // TargetCharacter is assigned only when an opponent id is present; otherwise it keeps
            // its earlier value.
            if (!string.IsNullOrEmpty((string)this.Command.OpponentCharacterId))
            {
                this.TargetCharacter = DataContainerManager.CharacterContainer.Get(this.Command.OpponentCharacterId.GetActualValue(eventInvoker));
            }
        }

        /// <summary>
        /// 判定結果に応じたイベントを実行します。
        /// </summary>
        public void InvokeEvent()
        {
            // After Break the result event is suppressed.
            if (this._isBroken)
            {
                return;
            }

            // Only an invoker in the notify role chooses and fires the result event; on other
            // invokers this method does nothing.
            if (this.Invoker.IsInNotifyRole())
            {
                var result = this.GetResult();
                var eventId = this.Command.SuccessEventId;

                if (!result)
                {
                    eventId = this.Command.FailurEventId;
                }

                this.InvokeEventOrServiceNotice(eventId, null);
            }
        }

        public override void CallNext(EventProgress progress)
        {
            // Progress sent by this client's own character is ignored, so the command is neither
            // closed nor completed by it.
            if (progress.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }

            // Progress from another character closes the window before base.CallNext completes the
            // command with true.
            if (this.CheckWindow != null)
            {
                this.CheckWindow.Break();
            }

            base.CallNext(progress);
        }

        public void SendCheck(int willCount)
        {
            // The will count is stored before _check.SendCheck runs.
            this.WillCount = willCount;
            this._check.SendCheck();
        }

        public void Cancel()
        {
            // Guests get a GoNext message when progress notification is required, and then the
            // parent's two-argument InvokeEvent runs with no event id instead of a success or
            // failure id.
            if (this.Invoker.IsRequireProgressNotify(true))
            {
                this.SendGoNextMessage(null);
            }

            this.InvokeEvent(null, null);
        }

        public override void Break()
        {
            // The flag is set before base.Break completes TaskSource with false, which blocks any
            // later call of the parameterless InvokeEvent.
            this._isBroken = true;

            base.Break();

            if (this.CheckWindow != null)
            {
                this.CheckWindow.Break();
            }
        }

        public void NotifyMessage(CheckMessage checkMessage)
        {
            // Messages sent by this client's own character are dropped; messages from any other
            // character are passed to the check.
            if (checkMessage.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }

            this._check.NotifyMessage(checkMessage);
        }

        public Task InvokingTask
        {
            get
            {
                // Completes when the dispatcher has run Run, not when the command itself finishes.
                return this._runTaskSource.Task;
            }
        }
    }

    /// <summary>
    /// クラスを変更します。
    /// </summary>
    [Shared]
    [RequiredAPI]
    [Browsable(false)]
    [Category("キャラクター")]
    [Header("クラスの操作")]
    [Description("キャラクターのクラスを変更します。")]
    public class ClassCommand : CommandBase
    {
        /// <summary>
        /// 取得するクラスのIDを指定します。
        /// </summary>
        [Description("取得するクラスを指定します。")]
        [Header("クラスID")]
        [Required]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> ClassId { get; set; }

        public ClassCommand()
        {
            // The empty string is converted to the variable property, so a new command starts with
            // an empty class id.
            this.ClassId = "";
        }

        public override string ToString()
        {
            return string.Format("[{0}] クラス：{1}", this.Name, this.ClassId);
        }
    }

    #region クラスを変更するをコンシューム

    [ConsumerType(typeof(ClassCommand))]
    public class ClassCommandConsumer : CommandConsumerBase<ClassCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            // Run is queued on the dispatcher, and the returned task completes inside Run.
            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return this.TaskSource.Task;
        }

        private bool CanGetClass()
        {
            // Checks run in order and the first failing one logs its reason and returns false. For
            // example, a character that is level-synced (ActualLevel not 0) is refused before its
            // classes are examined.
            if (UserDataManager.Character.ActualLevel != 0)
            {
                UserDataManager.MainView.LogView.AddMessage("レベルシンク中はクラスを取得できません。");
                return false;
            }

            // Any enabled class entry blocks getting a new class.
            if (UserDataManager.Character.CharacterBase.CharacterClass.Where(p => p.IsEnabled).Any())
            {
                UserDataManager.MainView.LogView.AddMessage("既に別のクラスになっています。");
                return false;
            }

            // A character that holds a class whose id is "Master" cannot change class, whether or
            // not that entry is enabled.
            if (UserDataManager.Character.CharacterBase.CharacterClass.Where(p => p.ClassId == "Master").Any())
            {
                var message = "マスターはクラスの変更ができません。";

                UserDataManager.MainView.LogView.AddMessage(message);
                return false;
            }

            if (UserDataManager.IsInQuest())
            {
                UserDataManager.MainView.LogView.AddMessage("クエスト中はクラスを取得できません。");
                return false;
            }

            return true;
        }

        private void Run(EventInvoker eventInvoker)
        {
            // CanGetClass is evaluated first, so its refusal message is logged even when the
            // invoker is not in the notify role.
            if (this.CanGetClass() &&
                eventInvoker.IsInNotifyRole())
            {
                var message = string.Format("クラス[{0}]を取得しますか？", this.Command.ClassId.GetActualValue(eventInvoker));

                // The Get message is sent only when the dialog result is true, which is the OK
                // button.
                DependencyUtility.Current.ShowNotifyTaskAsync(message, NotifyWindowButton.OKCancel).ContinueWithIfOnDispatcher(p =>
                {
                    if (p.Result == true)
                    {
                        this.SendGetMessage();
                    }
                });
            }

            // The command completes right away, without waiting for the dialog answer.
            this.TaskSource.TrySetResult(true);
        }

        private void SendGetMessage()
        {
            var classMessage = new ClassMessage();
            // The class id is resolved through the consumer's stored Invoker at the moment the
            // dialog is confirmed.
            classMessage.Class = new Class { Id = this.Command.ClassId.GetActualValue(this.Invoker) };
            classMessage.Type = ClassMessageType.Get;

            UserDataManager.QuestNotesClient.SendMessage(classMessage);
        }
    }

    #endregion クラスを変更するをコンシューム
}
