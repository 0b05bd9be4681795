/*
 * Carries an update to a board object. The consumer acts only on the Update type: it finds the
 * character by ObjectId and copies event ids, status-change and enter event ids, color and trigger
 * source from the sent BoardObject onto the local board object. It then refreshes that object's
 * view. Location, level, visibility, boss and base-character fields are not read by this consumer.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// オブジェクト更新通知
    /// </summary>
    public class ObjectMessage : CallbackMessageBase
    {
        [DataMember]
        public string ObjectId { get; set; }

        [DataMember]
        public string BaseCharacterId { get; set; }

        [DataMember]
        public Location Location { get; set; }

        [DataMember]
        public int ActualLevel { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public BoardObject BoardObject { get; set; }

        [DataMember]
        public ObjectMessageType Type { get; set; }

        [DataMember]
        public bool IsBoss { get; set; }
    }

    [ConsumerType(typeof(ObjectMessage))]
    public class ObjectMessageConsumer : MessageConsumerBase<ObjectMessage>
    {
        public override void Invoke()
        {
            // Any other ObjectMessageType is ignored.
            if (this.Message.Type == ObjectMessageType.Update)
            {
                var c = DataContainerManager.CharacterContainer.Get(this.Message.ObjectId);
                // An ObjectId unknown to the character container drops the message.
                if (c != null)
                {
                    var boardObj = UserDataManager.Scene.GetBoardObject(c.Id);
                    var nbo = this.Message.BoardObject;
                    boardObj.EventId = nbo.EventId;
                    boardObj.StatusChangeEventId = nbo.StatusChangeEventId;
                    boardObj.Color = nbo.Color;
                    boardObj.EnterEventId = nbo.EnterEventId;
                    // Trigger is cleared rather than copied. Only TriggerSource comes from the
                    // message.
                    boardObj.Trigger = null;
                    boardObj.TriggerSource = nbo.TriggerSource;
                    // The view is refreshed once, after every field has been set.
                    boardObj.View.Refresh(true);
                }
            }
        }
    }
}
