/*
 * Shared base for consumers that run an AnimationCommand. Invoke queues the subclass's Run on the
 * dispatcher and returns TaskSource's task, so the command finishes only when the subclass
 * completes that source. GetTargetControl resolves the target ID against the current event,
 * returns the control, and logs an error and returns null when the control cannot be used.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View.Control;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// アニメーションコマンドのコンシューマー基底クラス
    /// </summary>
    public abstract class AnimationCommandConsumerBase : CommandConsumerBase<AnimationCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // base.Invoke runs before Run is queued, and Invoke itself returns at once without
            // waiting for Run.
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke<EventInvoker>(Run, eventInvoker);
            return TaskSource.Task;
        }

        protected abstract void Run(EventInvoker eventInvoker);

        /// <summary>
        /// 対象のコントロールを取得する。正しい対象でない場合は、nullを返す
        /// </summary>
        protected T GetTargetControl<T>() where T : class ,IControl
        {
            // Resolves the ID through the stored Invoker rather than a parameter, so this helper
            // is meant to be called from Run after Invoke.
            var id = Command.TargetId.GetActualValue(Invoker);
            var control = UserDataManager.ControlManager.Get<T>(id);
            if (control == null)
            {
                //  対象がいない場合は処理を終了。
                MasterUtility.AddLog(string.Format("コントロール[id:{0}]が見つかりません。", id), CommandLogType.Error);
                // Callers must check for null and stop; the error has already been logged here.
                return null;
            }
            else if (control.Type == ControlType.Button)
            {
                // A Button target rejects Height, Opacity and Width. Other properties on a button,
                // and any property on a non-button control, return the control.
                if (Command.Property == ControlPropertyType.Height || Command.Property == ControlPropertyType.Opacity || Command.Property == ControlPropertyType.Width)
                {
                    MasterUtility.AddLog("ボタンコントロールは指定した要素を変更できません。", CommandLogType.Error);
                    return null;
                }
            }
            return control;
        }
    }
}
