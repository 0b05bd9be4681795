/*
 * Registers a new player character and loads the class and skill lists shown on the registration
 * screen. Register fills fixed values into the message, validates it and asks the user for
 * confirmation. It then checks on the server whether the name is free and finally sends the
 * message. Its result comes from a TaskCompletionSource that is completed inside dispatcher
 * continuations. LoadClasses requests every basic class at once and appends a placeholder "none"
 * class; Register turns that placeholder id back into null before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel.Entrance
{
    using BasicIds = QuestNotesCommon.Utility.BasicIds;
    public class RegisterCharacterViewModel : StructuralObjectBase
    {
        /// <summary>
        /// 職業未指定を表す職業ID
        /// </summary>
        private const string NoneClassId = "none";

        /// <summary>
        /// 初期の能力値ポイント
        /// </summary>
        public const int InitialCharacterPoint = 20;

        /// <summary>
        /// 技能に加算するポイント
        /// </summary>
        public const int InitialSkillPoint = 3;

        /// <summary>
        /// The returned task gives false on a validation error, a cancelled confirmation or a name
        /// already taken. It gives true after the message is sent and the success dialog is closed,
        /// and it faults when a dialog or the server step throws.
        /// </summary>
        public Task<bool> Register(IServiceClient client, RegisterCharacterMessage message)
        {
            // 必ずリーンの拠点とする。
            message.CharacterBase.PlayerCharacter.HomePoint = "http://www.game-host.example/ClientBin/lean.qns";
            // The home point and starting money are set before validation, so validation checks
            // these fixed values rather than user input.
            message.CharacterBase.PlayerCharacter.Money = 200;


            // The "none" placeholder added by LoadClasses stands for no class, so it becomes null
            // and is never sent as a real class id.
            if (message.ClassId == NoneClassId)
            {
                message.ClassId = null;
            }

            // Only the first validation error is shown. The method then returns an already
            // completed false without waiting for the dialog to close.
            var error = Validator.Validate(message.CharacterBase).FirstOrDefault();
            if (error != null)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync(error.Message, NotifyWindowButton.OK, NotifyWindowType.Error);
                return TaskUtility.False;
            }

            // 新規キャラクター作成
            var confirmMessage = string.Format("新規キャラクター[{0}]を作成しますか？", message.CharacterBase.Name);

            var task = DependencyUtility.Current.ShowModalNotifyTaskAsync(confirmMessage, NotifyWindowButton.OKCancel , NotifyWindowType.Info);
            // This source lets the returned task outlive the nested callbacks. Every path below
            // must complete it exactly once.
            var taskSource = new TaskCompletionSource<bool>();
            task.ContinueWithOnDispatcher(p =>
            {
                if (p.Exception != null)
                {
                    const string message2 = "通信に失敗しました。";
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK, NotifyWindowType.Info);
                    taskSource.SetException(p.Exception);
                    return;
                }

                // A false result from the confirmation dialog (Cancel) completes with false, and
                // no server call is made.
                if (p.Result == false)
                {
                    taskSource.SetResult(false);
                    return;
                }

                // The loading id is kept so that each later outcome can close the same indicator.
                var loadingId = DependencyUtility.Current.ShowLoading("Creating...");

                // キャラクター作成チェック
                client.GetCharacterFromNameAsync(message.CharacterBase.Name, delegate(Character characterResult)
                {
                    // characterResult is the existing character with this name, or null if the
                    // name is free.
                    var task2 = OnGetCharacterFromNameCompleted(characterResult, message, client);
                    task2.ContinueWithOnDispatcher(result=>
                    {
                        if (result.Exception != null)
                        {
                            DependencyUtility.Current.CloseLoading(loadingId);
                            const string message2 = "通信に失敗しました。";
                            DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK, NotifyWindowType.Info);
                            taskSource.SetException(result.Exception);
                            return;
                        }

                        // The loading indicator is closed before any result message is shown.
                        DependencyUtility.Current.CloseLoading(loadingId);

                        // On success the task completes only after the user dismisses the success
                        // dialog. When the name was taken, it completes at once with false.
                        if (result.Result)
                        {
                            const string message3 = "新規キャラクターを登録しました。";
                            DependencyUtility.Current.ShowModalNotifyTaskAsync(message3, NotifyWindowButton.OK,
                                NotifyWindowType.Info).ContinueWithOnDispatcher(p2 =>
                            {
                                taskSource.SetResult(result.Result);
                            });
                        }
                        else
                        {
                            taskSource.SetResult(result.Result);
                        }
                    });
                });
            });

            return taskSource.Task;
        }


        private Task<bool> OnGetCharacterFromNameCompleted(Character result, RegisterCharacterMessage message, IServiceClient client)
        {
            var taskSource = new TaskCompletionSource<bool>();

            // A non-null character means the name is in use. The task completes with false and the
            // registration message is not sent.
            if (result != null)
            {
                const string message2 = "既に使用されているキャラクター名です。";
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message2, NotifyWindowButton.OK, NotifyWindowType.Error);
                taskSource.SetResult(false);
                return taskSource.Task;
            }

            // The task becomes true only when the reply callback from SendReplyMessage runs.
            client.SendReplyMessage(message, () =>
            {
                taskSource.SetResult(true);
            });

            return taskSource.Task;
        }

        /// <summary>
        /// 年齢と性別から、デフォルト画像を取得する
        /// </summary>
        public string GetDefaultCharacterImage(bool isMale, AgeType type, int index)
        {
            var sex = isMale ? "M" : "W";

            // Builds the file name from the age type name, then M or W, then the index. For
            // example, a male with index 2 gives the type name followed by "M2.png".
            return string.Format("https://www.game-host.example/image/character/{0}{1}{2}.png", type.ToString(), sex, index);
        }

        public Task<IEnumerable<Class>> LoadClasses()
        {
            var classTypes = BasicIds.BasicClassTypes.GetBasicClasses();

            var tasks = new List<Task<Class>>();

            foreach (var classType in classTypes)
            {
                // One request is started per basic class without waiting, so all the requests run
                // concurrently.
                tasks.Add(UserDataManager.QuestNotesClient.GetClassTaskAsync(classType.ToString()));
            }

            return UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithHandled<IEnumerable<Class>>(
                p =>
                {
                    // 職業が指定されなかった場合はNone扱いとする、
                    var classResultList = new List<Class>();
                    // Results are read in the order the requests were made, after WhenAll, so the
                    // order follows GetBasicClasses.
                    classResultList.AddRange(tasks.Select(p2=>p2.Result));

                    // The placeholder class is always appended last, after every class loaded from
                    // the server.
                    classResultList.Add(new Class() { Id = NoneClassId, Name = "なし", Description = "クラスを選択しません。" });
                    return classResultList;
                });
        }

        public Task<IEnumerable<Skill>> LoadSkills()
        {
            var task = new TaskCompletionSource<IEnumerable<Skill>>();
            // The basic skill ids are passed as an observable collection. The task completes with
            // whatever skills the callback delivers.
            UserDataManager.QuestNotesClient.GetSkillsAsync(BasicIds.BasicSkillIds.GetBasicSkillIdList().ToObservableCollection(),
                (IEnumerable<Skill> skills) => task.SetResult(skills));
            return task.Task;
        }
    }
}
