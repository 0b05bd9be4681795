/*
 * Builds the character-slot picker shown at entrance and then confirms and submits the chosen
 * slots. It makes one load task per slot of the user's highest membership type. Each task resolves
 * to the stored character or to an empty-slot character. LoadSelectableCharacters and
 * SendAvailableCharacterIdMessage share only the injected service client and the global user held
 * by UserDataManager. The second method receives the characters the user picked from those the
 * first one produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Message;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using PhoneGapSharpCore;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.View;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Entity;


namespace QuestNotesCommon.ViewModel.Entrance
{
    public class SelectAvailableCharacterViewModel : StructuralObjectBase
    {
        IServiceClient _client;

        public SelectAvailableCharacterViewModel(IServiceClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The tasks are returned unawaited, so the caller can show each slot as it arrives. Slot
        /// ids are the user id, '@' and a zero-based index: with a count of 3 and user id u1, the
        /// requests are u1@0, u1@1 and u1@2.
        /// </summary>
        public IEnumerable<Task<Model.Entity.Character>> LoadSelectableCharacters()
        {
            var count = UserDataManager.User.HighestUserType.GetCharacterCount();

            var result = new List<Task<Model.Entity.Character>>();

            for (int i = 0; i < count; i++)
            {
                // The loop variable is copied so that each continuation keeps its own slot number.
                // The lambda runs after the loop has moved on, and a for-loop variable is shared
                // across iterations.
                int index = i;
                string characterId = UserDataManager.User.Id + "@" + index;
                var task = _client.GetCharacterWithFlagTaskAsync(characterId, GetCharacterDataFlag.ClassDeep).ContinueWithHandled(taskLoadResult =>
                {
                    // A null result means the slot holds no character. It becomes a character that
                    // keeps the slot id and is named with the one-based slot number, so index 0
                    // shows as slot 1.
                    if (taskLoadResult.Result == null)
                    {
                        return new Model.Entity.Character() { Id = characterId, CharacterBase = new CharacterBase() { Name = "空スロット" + (index + 1) } };
                    }
                    else
                    {
                        return taskLoadResult.Result;
                    }
                });

                result.Add(task);
            }

            return result;
        }

        /// <summary>
        /// The chosen count must equal the slot count of the current membership type. Otherwise a
        /// caution is shown and false is returned at once, without waiting for the notice to close.
        /// </summary>
        public Task<bool> SendAvailableCharacterIdMessage(IEnumerable<Model.Entity.Character> characters)
        {
            if (characters.Count() != UserDataManager.User.UserType.GetCharacterCount())
            {
                string text = string.Format("キャラクタースロットを{0}個選択してください。", UserDataManager.User.UserType.GetCharacterCount());
                DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OK, NotifyWindowType.Caution);
                return TaskUtility.False;
            }
            else
            {
                var name = string.Join(",",characters.Select(p => p.Name));
                string text = string.Format("[{0}]を利用キャラクタースロットとして設定してよろしいですか？\r\n選択しなかったスロットのキャラクターではログインできなくなります。\r\n\r\n（選択されなかったキャラクターのデータは残りますので、改めて会員種別を変更していただければ再度ログイン可能になります）", name);
                var result = DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OKCancel, NotifyWindowType.Info);
                // The returned task stays pending until the user answers the dialog. Cancel
                // completes it with false; on OK, taskSource is handed to PassThrough together
                // with the completion notice's task.
                TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
                result.ContinueWithOnDispatcher(p =>
                {
                    if (p.Result == true)
                    {
                        // The selected ids are joined with commas, for example u1@0,u1@2, and
                        // handed with the client to the user object.
                        string id = string.Join(",",characters.Select(p2 => p2.Id));
                        UserDataManager.User.ChangeAvailableCharacterIdMessage(_client, id);
                        string resultText = "利用登録キャラクターの設定が完了しました。\r\n今後ともQuestNotesをよろしくお願いいたします。";
                        DependencyUtility.Current.ShowModalNotifyTaskAsync(resultText, NotifyWindowButton.OK, NotifyWindowType.Info).PassThrough(taskSource);
                    }
                    else
                    {
                        taskSource.SetResult(false);
                    }
                });

                return taskSource.Task;
            }
        }
    }
}
