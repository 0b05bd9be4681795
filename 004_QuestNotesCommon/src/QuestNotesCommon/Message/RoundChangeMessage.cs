/*
 * Reports round progress: the acting character, round number, action data, round data and whether
 * the message came from a command. The consumer drops messages sent by the local character and
 * passes all other fields, in order, to ActionManager.OnRoundChange.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Action = QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ラウンド進行通知
    /// </summary>
    public class RoundChangeMessage : CallbackMessageBase
    {
        [DataMember]
        public string CharacterId { get; set; }

        [DataMember]
        public int Round { get; set; }

        [DataMember]
        public Action.ActionData[] ActionDatas { get; set; }

        [DataMember]
        public List<Model.RoundData> RoundDatas { get; set; }

        /// <summary>
        /// ラウンドを遂行するメッセージを送出したキャラクターID
        /// RoundActionMessageで送られて来たデータであるか(Plotコマンド)
        /// または他の画面からのコマンドであるかの区別のために使う
        ///
        /// Note: 今のところはこのフラグによる挙動の変化はなし。
        /// RoundActionMessageのコマンドと他の画面からのコマンドは
        /// RoundChangeMessageだったりRoundActionMessageだったりはあれど
        /// 別々に扱われているため、同じJSConnectionKeyを同時に発行することはない。
        /// </summary>
        [DataMember]
        public bool ByCommand { get; set; }

        public override string ToString()
        {
            return "RoundChange:" + this.Round;
        }
    }

    [ConsumerType(typeof(RoundChangeMessage))]
    public class RoundChangeMessageConsumer : MessageConsumerBase<RoundChangeMessage>
    {
        public override void Invoke()
        {
            // Messages whose FromCharacterId is the local character are dropped, so OnRoundChange
            // only sees rounds reported by other clients.
            if (this.Message.FromCharacterId == UserDataManager.Character.Id)
            {
                // 登録時は処理しない
                return;
            }

            UserDataManager.ActionManager.OnRoundChange(
                this.Message.Round, this.Message.CharacterId,
                this.Message.ActionDatas, this.Message.RoundDatas,
                this.Message.ByCommand);
        }
    }
}
