/*
 * Tells the client to change to the area at Url. The consumer first clears the party's event
 * context. It then sets each party member's (or the local character's) location to NoLocation and
 * drops any pending navigate request. Next it empties the board's player characters, closes the
 * waiting window, refreshes round status and re-enables the board. Last, it sets the message's X
 * and Y on the local character alone and navigates.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// エリア移動通知
    /// </summary>
    public class NavigateMessage : CallbackMessageBase
    {
        [DataMember]
        [ValueRange(50, -1)]
        public int X { get; set; }

        [ValueRange(50, -1)]
        [DataMember]
        public int Y { get; set; }

        [DataMember]
        public string Url { get; set; }

        public override string ToString()
        {
            return "Navigate " + this.Url + " ";
        }
    }

    [ConsumerType(typeof(NavigateMessage))]
    public class NavigateMessageConsumer : MessageConsumerBase<NavigateMessage>
    {
        public override void Invoke()
        {
            if (Manager.UserDataManager.Character.Party != null)
            {
                Manager.UserDataManager.Character.Party.EventContextId = null;
            }

            foreach (var character in Manager.UserDataManager.Character.GetPartyCharactersOrOwn())
            {
                // 終了位置をクリアしておく
                character.Location = Model.Board.Location.NoLocation;

                if (character.CharacterBase.PlayerCharacter != null)
                {
                    character.CharacterBase.PlayerCharacter.NavigateRequest = null;
                }
            }

            // Board characters are cleared after the locations are reset and before the new area
            // is requested.
            DataContainer.DataContainerManager.ClearPlayerCharactersInBoard();

            Manager.UserDataManager.MainView.CloseWaitingWindow();
            Manager.UserDataManager.Character.RefreshRoundStatus();
            Manager.UserDataManager.MainView.IsEnabledBoard = true;

            // Requestに最後に設定された座標を自分自身にのみ設定する
            Manager.UserDataManager.Character.LocationX = this.Message.X;
            Manager.UserDataManager.Character.LocationY = this.Message.Y;
            // Period conditions are cleared together with the location, before navigation starts.
            Manager.UserDataManager.Character.ClearPeriodConditon();

            var request = new Model.Board.BoardNavigateRequest(this.Message.Url);
            // Navigation is the final step and runs only after all local state above has been
            // reset.
            Manager.UserDataManager.BoardNavigator.Navigate(request);
        }
    }
}
