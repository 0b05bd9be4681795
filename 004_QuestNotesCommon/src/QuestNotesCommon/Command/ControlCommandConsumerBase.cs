/*
 * Carries out a control command on the UI dispatcher and keeps the shared ControlManager registry
 * in step with the view. Invoke first resolves the target ID into a field, then queues Run, which
 * chooses show, hide or remove from the command type and completes the task with true. Showing
 * either updates the registered control with that ID or creates a new one through the subclass's
 * CreateControl and AddControl. Click and enter handlers read the event IDs from the command
 * stored on the control, then raise a new event whose argument is this consumer's resolved target
 * ID.
 */
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View.Control;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コントロールコマンド消費者を表す基本クラス。
    /// </summary>
    /// <typeparam name="T">コントロールコマンド。</typeparam>
    /// <typeparam name="TControl">コントロール。</typeparam>
    public abstract class ControlCommandConsumerBase<T, TControl> : CommandConsumerBase<T>
        where T : ControlCommandBase
        where TControl : IControl
    {
        #region Fields

        /// <summary>
        /// 置換済みのターゲットIDを格納するフィールドです。
        /// </summary>
        private string _replacedTargetId;

        /// <summary>
        /// 置換済みのヘルプ文字列を格納するフィールドです。
        /// </summary>
        protected string _replacedHelpText = "";

        #endregion

        #region Inherited methods

        /// <summary>
        /// コントロールを削除します。
        /// </summary>
        /// <param name="control">コントロール。</param>
        protected abstract void DeleteControl(TControl control);

        /// <summary>
        /// コントロールを追加します。
        /// </summary>
        /// <param name="control">コントロール。</param>
        protected abstract void AddControl(TControl control);

        /// <summary>
        /// コントロールを作成します。
        /// </summary>
        /// <returns>コントロール。</returns>
        public abstract TControl CreateControl();

        /// <summary>
        /// 規定の動作を実行します。
        /// </summary>
        /// <param name="eventInvoker">イベント実行者。</param>
        protected void Run(EventInvoker eventInvoker)
        {
            // Create and Change share Show's numeric value, so they arrive here too; any other
            // value falls through and the task still completes.
            if (Command.Type == ControlCommandBase.ControlCommandType.Show)
            {
                ShowControl(eventInvoker);
            }
            else if (Command.Type == ControlCommandBase.ControlCommandType.Hide)
            {
                HideControl();
            }
            else if (Command.Type == ControlCommandBase.ControlCommandType.Remove)
            {
                RemoveControl();
            }

            // The task completes with true on every path, including those that only log an error,
            // so the awaiting caller always resumes.
            TaskSource.TrySetResult(true);
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Hook for subclasses to map a command X value to control coordinates; the base returns it
        /// unchanged and it applies only to LocationX.
        /// </summary>
        protected virtual double GetAdjustedX(double value)
        {
            return value;
        }

        protected virtual double GetAdjustedY(double value)
        {
            return value;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// コントロールの表示動作を実行します。
        /// </summary>
        /// <param name="eventInvoker">イベント実行者。</param>
        private void ShowControl(EventInvoker eventInvoker)
        {
            // The check uses the current count before any add, so with 101 controls registered
            // even an update to an existing ID is refused; with exactly 100, a new control is
            // still added, bringing the total to 101.
            if (UserDataManager.ControlManager.Count > 100)
            {
                MasterUtility.AddLog("100個以上のコントロールを配置できません。", CommandLogType.Error);
                return;
            }

            var isVisible = true;
            // The trigger is evaluated once, at show time, with a context built from null; with no
            // trigger the control is visible.
            if (Command.Trigger != null)
            {
                isVisible = Command.Trigger.IsTriggered(new Trigger.TriggerContext(null));
            }

            // An existing control is reused and cast to TControl, so a different control type
            // stored under the same ID throws InvalidCastException.
            if (UserDataManager.ControlManager.Contains(_replacedTargetId))
            {
                var control = UserDataManager.ControlManager.Get(_replacedTargetId) as IControl;
                SetControlProperties((TControl)control, eventInvoker);

                control.IsVisible = isVisible;
                control.Command = Command;

                // The same instance is removed and added back under the same ID, and AddControl is
                // not called, so the view keeps the existing control object.
                UserDataManager.ControlManager.Remove(_replacedTargetId);
                UserDataManager.ControlManager.Add(_replacedTargetId, control);
            }
            else
            {
                // Properties are applied before Id and Command are set and before AddControl
                // places the control in the view; it is registered in ControlManager last.
                var control = this.CreateControl();
                SetControlProperties(control, eventInvoker);
                control.IsVisible = isVisible;
                control.Id = _replacedTargetId;
                control.Command = Command;

                this.AddControl(control);
                UserDataManager.ControlManager.Add(_replacedTargetId, control);
            }
        }

        /// <summary>
        /// コントロールの非表示動作を実行します。
        /// </summary>
        private void HideControl()
        {
            // Only visibility changes; the control stays registered, so a later Show with the same
            // ID updates it instead of creating a new one.
            if (UserDataManager.ControlManager.Contains(_replacedTargetId))
            {
                UserDataManager.ControlManager.Get(_replacedTargetId).IsVisible = false;
            }
            else
            {
                MasterUtility.AddLog(string.Format("コントロール[id:{0}]が見つかりません。", _replacedTargetId), CommandLogType.Error);
            }
        }

        /// <summary>
        /// コントロールの削除動作を実行します。
        /// </summary>
        private void RemoveControl()
        {
            if (UserDataManager.ControlManager.Contains(_replacedTargetId))
            {
                // The control is unregistered before DeleteControl removes it from the view.
                var control = (TControl)UserDataManager.ControlManager.Get(_replacedTargetId);
                UserDataManager.ControlManager.Remove(_replacedTargetId);

                this.DeleteControl(control);
            }
            else
            {
                MasterUtility.AddLog(string.Format("コントロール[id:{0}]が見つかりません。", _replacedTargetId), CommandLogType.Error);
            }
        }

        /// <summary>
        /// コントロールにプロパティを設定します。
        /// </summary>
        /// <param name="control">コントロール。</param>
        public void SetControlProperties(TControl control)
        {
            // Public overload that resolves every variable value with a null invoker, that is,
            // without an event context.
            SetControlProperties(control, null);
        }

        /// <summary>
        /// コントロールにプロパティを設定します。
        /// </summary>
        /// <param name="control">コントロール。</param>
        /// <param name="invoker"></param>
        protected virtual void SetControlProperties(TControl control, EventInvoker invoker)
        {
            // Depth is passed through Within(0, 300) before it is assigned to the control.
            var depth = this.Command.Depth.GetActualValue(invoker);
            depth = depth.Within(0, 300);
            control.Depth = depth;
            // Help text is only stored in the field, for subclasses to use; it is not set on the
            // control here.
            _replacedHelpText = this.Command.HelpText.GetActualValue(invoker);

            control.Opacity = this.Command.Opacity.GetActualValue(invoker);

            // Each of X, Y, Width and Height is skipped when the property is null or resolves to
            // null, so on an update the control keeps its previous value for that setting.
            if (this.Command.LocationX != null)
            {
                var valueX = this.Command.LocationX.GetActualValue(invoker);
                if (valueX != null)
                {
                    control.LocationX = GetAdjustedX(valueX.Value);
                }
            }

            if (this.Command.LocationY != null)
            {
                var valueY = Command.LocationY.GetActualValue(invoker);
                if (valueY != null)
                {
                    control.LocationY = GetAdjustedY(valueY.Value);
                }
            }

            if (this.Command.Width != null)
            {
                var valueW = Command.Width.GetActualValue(invoker);
                if (valueW != null)
                {
                    control.Width = valueW.Value;
                }
            }

            if (this.Command.Height != null)
            {
                var valueH = Command.Height.GetActualValue(invoker);
                if (valueH != null)
                {
                    control.Height = valueH.Value;
                }
            }
        }

        /// <summary>
        /// イベントを実行します。
        /// </summary>
        /// <param name="eventInvoker">イベント実行者。</param>
        /// <returns>非同期処理のタスク。</returns>
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // The target ID is resolved here, before Run is queued, and Run, the hide and remove
            // paths and InvokeEvent all read this field.
            base.Invoke(eventInvoker);
            this._replacedTargetId = this.Command.TargetId.GetActualValue(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);
            // The returned task completes only when Run calls TrySetResult on the dispatcher.
            return TaskSource.Task;
        }

        /// <summary>
        /// クリック時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者。</param>
        protected void OnClick(object sender)
        {
            // The event ID comes from the command last applied to the clicked control, not
            // necessarily from this consumer's Command.
            var control = sender as IControl;
            var command = control.Command;
            if (string.IsNullOrEmpty(command.ClickEventId))
            {
                return;
            }

            // A knocked-out operated character, or a tactics mode of Result, blocks the click and
            // logs a message to the user.
            if (UserDataManager.OperateContext.GetCharacter().IsKnockedOut())
            {
                UserDataManager.MainView.LogView.AddMessage("操作中のキャラクターは行動できません。");
                return;
            }

            if (UserDataManager.ActionManager.TacticsMode == Model.Action.TacticsMode.Result)
            {
                UserDataManager.MainView.LogView.AddMessage("アクション処理中は実行できません。");
                return;
            }

            this.InvokeEvent(command.ClickEventId);
        }

        /// <summary>
        /// エンター時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者。</param>
        protected void OnEnter(object sender)
        {
            // Same checks as OnClick, but a blocked enter is silent, with no log message.
            var control = sender as IControl;
            var command = control.Command;
            if (string.IsNullOrEmpty(command.EnterEventId))
            {
                return;
            }

            if (UserDataManager.OperateContext.GetCharacter().IsKnockedOut())
            {
                return;
            }

            if (UserDataManager.ActionManager.TacticsMode == Model.Action.TacticsMode.Result)
            {
                return;
            }

            this.InvokeEvent(command.EnterEventId);
        }

        /// <summary>
        /// イベントを呼び出します。
        /// </summary>
        private void InvokeEvent(string eventId)
        {
            // The new event runs in the same scenario as the invoker that ran this command, and
            // its argument is the resolved target ID.
            var eventInvoker = new EventInvoker();
            eventInvoker.EventIdOrUrl = eventId;
            eventInvoker.ScenarioId = this.Invoker.ScenarioId;
            eventInvoker.Argument = _replacedTargetId;
            UserDataManager.EventManager.Invoke(eventInvoker);
        }

        #endregion
    }
}
