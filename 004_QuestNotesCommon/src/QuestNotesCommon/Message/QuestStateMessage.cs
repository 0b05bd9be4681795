/*
 * Reports a change in quest state. Nothing happens until board data exists. For the local
 * character's own messages with a known scenario, Failed, Abeyance and Canceled share one path: it
 * logs, shows a modal notice and then returns to the quest point. The first Cleared message stores
 * the reward, shows the clear view and makes party members speak. After this, the sender's
 * character object is hidden for messages from any sender.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// クエストの状態通知
    /// </summary>
    public class QuestStateMessage : CallbackMessageBase
    {
        [DataMember]
        public QuestState State { get; set; }

        [DataMember]
        public int Money { get; set; }

        [DataMember]
        public int Experience { get; set; }

        [DataMember]
        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}] {1} ", this.GetType().Name, this.State);
        }
    }

    [ConsumerType(typeof(QuestStateMessage))]
    public class QuestStateMessageConsumer : MessageConsumerBase<QuestStateMessage>
    {
        public override void Invoke()
        {
            // ボード情より前のクエスト状態がまだ通知されないように。
            if (UserDataManager.BoardData == null)
            {
                // Returning here also skips hiding the sender's object.
                return;
            }

            if (this.Message.FromCharacterId == UserDataManager.Character.Id)
            {
                var scenario = DataContainer.DataContainerManager.CharacterScenarioContainer.GetByScenarioId(UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);

                if (scenario == null)
                {
                    // A missing scenario returns early, which also skips the hiding step below.
                    return;
                }

                if (this.Message.State == QuestState.Failed ||
                    this.Message.State == QuestState.Abeyance ||
                    this.Message.State == QuestState.Canceled)
                {
                    // クエスト失敗・中止・放棄はひとつに丸める
                    var message = "";

                    // Canceled and Abeyance share the cancel text. Only Failed writes a result
                    // onto the scenario.
                    if (this.Message.State == QuestState.Canceled ||
                        this.Message.State == QuestState.Abeyance)
                    {
                        // ログ表示
                        UserDataManager.MainView.LogView.AddMessage("クエストをキャンセルしました。", null);
                        message = "クエストをキャンセルします。";
                    }
                    else
                    {
                        // 失敗(死亡)時は結果を保存し、他の人はクエストを取得できないように
                        scenario.QuestState = QuestState.Failed;

                        // ログ表示
                        UserDataManager.MainView.LogView.AddMessage("クエストに失敗しました・・・。", null);
                        message = "クエストに失敗しました。" + Environment.NewLine + "クエストポイントに戻ります。";
                    }

                    // ReturnQuestPointAsync runs on the dispatcher, after the modal notice is
                    // closed.
                    DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution).ContinueWithOnDispatcher(p =>
                    {
                        UserDataManager.BoardNavigator.ReturnQuestPointAsync();    
                    });
                }
                else if (this.Message.State == QuestState.Cleared &&
                    scenario.QuestState != QuestState.Cleared)
                {
                    // The branch skips a scenario already marked Cleared, so a repeated Cleared
                    // message does not reset BaseReward or show the view again. Experience is
                    // stored as BaseReward, and Money is not read.
                    scenario.BaseReward = this.Message.Experience;

                    UserDataManager.MainView.LogView.AddMessage("クエストをクリアしました。", null);
                    UserDataManager.MainView.ShowClearQuestView();

                    foreach (var character in UserDataManager.Character.GetPartyCharactersOrOwn())
                    {
                        character.TalkPhrase(Model.PhraseType.QuestClear, true);
                    }
                }
            }

            // ボードオブジェクトの非表示処理
            var characterObject = DataContainer.DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
            // Reached for messages from any character after the own-message handling, unless an
            // earlier return was taken.
            if (characterObject != null)
            {
                characterObject.IsVisible = false;
            }
        }
    }
}
