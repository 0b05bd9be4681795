/*
 * Drives commands that compute a value and store it in a variable. Invoke queues Run on the
 * dispatcher. On the notify-role holder, Run resolves the target and response IDs and starts
 * GetAndSet, which awaits the subclass's GetValue, sets the variable and, unless temporary, saves
 * it. GoNextOrCallNext then either sends the outcome as a serialized VariableCallNext or calls
 * CallNext locally. CallNext stores the result, does the write for participants entitled to it,
 * and completes TaskSource. The two ID fields carry the resolved IDs between these steps, and
 * CallNext reloads them.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 変数操作を行うコマンドのコンシューマー
    /// </summary>
    /// <typeparam name="T">変数を操作を行うコマンド</typeparam>
    public abstract class VariableCommandConsumerBase<T> : CommandConsumerBase<T>
        where T : CommandBase, IVariableCommand
    {
        /// <summary>
        /// Set by Run on the notify-role holder or by CallNext from the progress value, and read
        /// through GetTargetVariableId.
        /// </summary>
        protected string _variableId;

        protected string _responseVariableId;
        /// <summary>
        /// 値を取得する
        /// </summary>
        protected abstract Task<string> GetValue(EventInvoker eventInvoker);

        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke<EventInvoker>(Run, eventInvoker);
            return TaskSource.Task;
        }

        /// <summary>
        /// Completes with null when GetValue yields null and nothing is written, with true after a
        /// temporary write, and otherwise with Save's result. For example, a value of "5" with
        /// IsTemporary false is set, then saved, and the task takes whatever Save returns.
        /// </summary>
        private Task<bool?> GetAndSet()
        {
            var task = new TaskCompletionSource<bool?>();
            GetValue(Invoker).ContinueWithOnDispatcher(p =>
            {
                if (p.Result != null)
                {
                    // Both branches call SetValue; the temporary branch only skips the save.
                    if (Command.IsTemporary)
                    {
                        this.SetValue(p.Result);
                        task.SetResult(true);
                    }
                    else
                    {
                        this.SetValue(p.Result);
                        UserDataManager.VariableManager.Save(this.GetTargetVariableId(), Invoker, null, true).ContinueWith(p2 =>
                        {
                            task.SetResult(p2.Result);
                        });
                    }
                }
                else
                {
                    task.SetResult(null);
                }
            });
            return task.Task;
        }

        /// <summary>
        /// Only the notify-role holder resolves the IDs and writes here. Others act when CallNext
        /// is given the progress value.
        /// </summary>
        protected virtual void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                _variableId = Command.VariableId.GetActualId(eventInvoker);
                _responseVariableId = Command.ResponseId.GetActualId(eventInvoker);

                var task = GetAndSet();
                GoNextOrCallNext(task);
            }


        }

        /// <summary>
        /// 値を設定する
        /// </summary>
        protected virtual void SetValue(string value)
        {
            // Writes through VariableManager.Set to GetTargetVariableId(), so a subclass that
            // overrides that method redirects both the write and the save.
            UserDataManager.VariableManager.Set(GetTargetVariableId(), value, Invoker);
        }

        protected virtual string GetTargetVariableId()
        {
            return _variableId;
        }

        /// <summary>
        /// Rebuilds its state from progress.Value, the JSON made by CreateProgressValue, so the IDs
        /// and outcome are known even on a participant whose Run did nothing.
        /// </summary>
        public override void CallNext(EventProgress progress)
        {
            var value = SerializeUtility.DeserializeJson<VariableCallNext>(progress.Value);
            _variableId = value.VariableId;
            _responseVariableId = value.ResponseId;
            // The response variable gets IsSuccess as text. true gives "True", and a null result
            // gives an empty string, because an empty bool? converts to "".
            if (!string.IsNullOrEmpty(_responseVariableId))
            {
                UserDataManager.VariableManager.SetAndSave(_responseVariableId, value.IsSuccess.ToString(), Invoker);
            }

            // Outside the notify role, the code decides here whether this participant performs the
            // write itself.
            if (!Invoker.IsInNotifyRole())
            {
                // 代入先が自分の場合はここで実行する
                var type = UserDataManager.VariableManager.GetVariableType(_variableId, this.Invoker);
                // A private variable type is written locally through GetAndSet, and TaskSource
                // follows that write.
                if (type.IsPrivate())
                {
                    GetAndSet().PassThrough(TaskSource);
                }
                else if (type == VariableType.Party && Invoker.IsInNotifyRoleForParty())
                {
                    GetAndSet().PassThrough(TaskSource);
                }
                else
                {
                    // A non-null IsSuccess means a write was attempted, so TaskSource follows the
                    // VariableMonitor task for that variable. A null result means nothing was
                    // written, so the command completes at once.
                    if (value.IsSuccess != null)
                    {
                        //  属性以上の権限があることが確定した場合は、おのおのの保存が成功したことを念のため待ってから実行する
                        UserDataManager.VariableManager.VariableMonitor.CreateTask(value.VariableId)
                            .PassThrough(TaskSource);
                    }
                    else
                    {
                        TaskSource.TrySetResult(true);
                    }
                }
            }
            else
            {
                // 代入権のある人が代入先の場合は、ここで終了する。
                TaskSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// タスク終了後の分岐
        /// </summary>
        protected void GoNextOrCallNext(Task<bool?> task)
        {
            // When a progress notification is required, the outcome goes out through
            // SendGoNextMessage. Otherwise an EventProgress with the same serialized value is
            // built and passed to CallNext directly.
            task.ContinueWithHandled((p) =>
            {
                if (Invoker.IsRequireProgressNotify(false))
                {
                    SendGoNextMessage(CreateProgressValue(p.Result));
                }
                else
                {
                    var progress = new EventProgress();
                    progress.CommandId = CommandId;
                    progress.Value = CreateProgressValue(p.Result);
                    CallNext(progress);
                }
            });
        }

        /// <summary>
        /// Packs the current IDs and the outcome, where null means no value was produced, into the
        /// JSON that CallNext later deserializes.
        /// </summary>
        private string CreateProgressValue(bool? isSuccess)
        {
            var value = new VariableCallNext()
            {
                VariableId = _variableId,
                ResponseId = _responseVariableId,
                IsSuccess = isSuccess,
            };
            return SerializeUtility.SerializeJson(value);
        }
    }
}
