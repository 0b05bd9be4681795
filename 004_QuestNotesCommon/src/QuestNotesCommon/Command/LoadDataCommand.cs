/*
 * Preloads a character, item or skill by ID through the QuestNotes client. The consumer queues Run
 * on the dispatcher, which resolves the ID and hands the fetch to AsyncContext.RequestAsync. When
 * WaitsCompletion is set, TaskSource completes from the fetch callback. Otherwise it completes
 * right after the request is queued, and the callback passed is null.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    [Category("その他")]
    [Header("データの先行読み込み")]
    [Description("データを予めロードします。")]
    [Browsable(false)]
    [RequiredAPI]
    public class LoadDataCommand : CommandBase
    {
        /// <summary>
        /// Each member selects one of the three client fetch calls in the consumer.
        /// </summary>
        public enum LoadDataType
        {
            [Label("キャラクター")]
            [Description("キャラクターを読み込みます。")]
            Character,
            [Label("アイテム")]
            [Description("アイテムを読み込みます。")]
            CharacterItem,
            [Description("スキルを読み込みます。")]
            [Label("スキル")]
            CharacterSkill
        }

        [Description("ロードする対象のIDを指定します。")]
        [Header("対象ID")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> TargetId { get; set; }

        [Header("タイプ")]
        [Description("ロードする対象の種類を選択します。")]
        public LoadDataType LoadType { get; set; }

        [Description("ロードが完了するまで待機するかどうかを設定します。")]
        [Header("ウェイト")]
        public bool WaitsCompletion { get; set; }

        public LoadDataCommand()
            : base()
        {
            TargetId = "";
            LoadType = LoadDataType.Character;
            // Waiting is the default, so a new command holds the event until the data arrives.
            WaitsCompletion = true;
        }

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public override string ToString()
        {
            return string.Format("[{0}] タイプ：{1} ID：{2} ", Name, LoadType, TargetId);
        }
    }

    [Dependency.ConsumerType(typeof(LoadDataCommand))]
    public class LoadDataCommandConsumer : CommandConsumerBase<LoadDataCommand>
    {
        public override System.Threading.Tasks.Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);

            return TaskSource.Task;
        }
        
        private void Run(EventInvoker eventInvoker)
        {
            // The ID is resolved once on the dispatcher before the request runs, so the lambda
            // below captures the final ID string.
            var replaceId = Command.TargetId.GetActualValue(eventInvoker);

            UserDataManager.AsyncContext.RequestAsync(() =>
            {
                if (Command.LoadType == LoadDataCommand.LoadDataType.Character)
                {
                    if (Command.WaitsCompletion)
                    {
                        // The fetched character is ignored. Only the callback's arrival matters,
                        // and the result is true whatever it receives.
                        UserDataManager.QuestNotesClient.GetCharacterAsync(replaceId, new System.Action<Model.Entity.Character>(c =>
                        {
                            TaskSource.TrySetResult(true);
                        }));
                    }
                    else
                    {
                        // A null callback means nothing is notified when this load finishes.
                        UserDataManager.QuestNotesClient.GetCharacterAsync(replaceId, null);
                    }
                }
                else if (Command.LoadType == LoadDataCommand.LoadDataType.CharacterItem)
                {
                    if (Command.WaitsCompletion)
                    {
                        // This follows the same pattern as the character branch: the callback only
                        // completes the task.
                        UserDataManager.QuestNotesClient.GetCharacterItemAsync(replaceId, new System.Action<Model.Entity.CharacterItem>(c =>
                        {
                            TaskSource.TrySetResult(true);
                        }));
                    }
                    else
                    {
                        UserDataManager.QuestNotesClient.GetCharacterItemAsync(replaceId, null);
                    }
                }
                else if (Command.LoadType == LoadDataCommand.LoadDataType.CharacterSkill)
                {
                    if (Command.WaitsCompletion)
                    {
                        // This follows the same pattern again, for skills.
                        UserDataManager.QuestNotesClient.GetCharacterSkillAsync(replaceId, new System.Action<Model.Entity.CharacterSkill>(c =>
                        {
                            TaskSource.TrySetResult(true);
                        }));
                    }
                    else
                    {
                        UserDataManager.QuestNotesClient.GetCharacterSkillAsync(replaceId, null);
                    }
                }
            }, false);

            // This is checked after RequestAsync returns, so with waiting off the event moves on
            // without knowing whether the fetch succeeded.
            if (!Command.WaitsCompletion)
            {
                TaskSource.TrySetResult(true);
            }
        }
    }
}
