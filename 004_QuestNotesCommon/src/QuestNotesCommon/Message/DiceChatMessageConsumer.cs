/*
 * Turns a DiceChatMessage into a dice log entry. Invoke drops messages with no DiceRoll, from
 * blocked senders, or whose rolling character is unknown. It then plays the dice sound and builds
 * the result text with GetDiceRollText, parsing it into fragments. Personal broadcasts pass
 * through OnPrivateMessage, which can end processing, and Board or Party rolls show a character
 * tag at once with a Notice-type log. The Dice-type MessageLog is created and appended only after
 * fragments.Load() completes.
 */
using System;
using QuestNotesCommon.Command.ScriptCommand;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ダイスでのチャットメッセージを受け取った際の動作
    /// </summary>
    [ConsumerType(typeof(DiceChatMessage))]
    public class DiceChatMessageConsumer : BroadcastMessageConsumerBase<DiceChatMessage>
    {
        public override void Invoke()
        {
            // 古いバージョンは無し
            if (this.Message.DiceRoll == null)
            {
                return;
            }

            if (BlockChecker.IsBlocked(this.Message.FromCharacterId))
            {
                return;
            }

            // The character comes from DiceRoll.CharacterId, while the block check uses
            // FromCharacterId, so these two ids are checked separately.
            var character = DataContainerManager.CharacterContainer.Get(this.Message.DiceRoll.CharacterId);
            if (character == null)
            {
                // 居ない時は音もメッセージもない
                return;
            }

            // 音を鳴らす
            UserDataManager.SoundManager.PlaySystemSound("Sound/dice.mp3");

            // The view is resolved after the sound has played, so a null view ends processing with
            // the sound already heard.
            var logView = UserDataManager.MainView.GetLogView(this.Message.BroadcastType, GetViewCharacterId());
            if (logView == null)
            {
                return;
            }

            // ダイス状態テキストを生成
            var renderText = GetDiceRollText(this.Message.Text, this.Message.DiceRoll);
            var parser = new TextParser(true);
            var fragments = parser.Parse(renderText);

            // SetTempFace runs before the personal check, so it happens even when OnPrivateMessage
            // then returns false.
            logView.SetTempFace(this.Message.BroadcastType, fragments, character);

            if (this.Message.BroadcastType == BroadcastType.Personal || this.Message.BroadcastType == BroadcastType.PersonalGlobal)
            {
                if (!OnPrivateMessage(character, renderText, "{0}のダイスロール : {1}"))
                {
                    return;
                }
            }

            // ボードダイアログへ飛ぶ場合
            if (this.Message.BroadcastType == BroadcastType.Board || this.Message.BroadcastType == BroadcastType.Party)
            {
                UserDataManager.MainView.ShowCharacterTag(character, new MessageLog(renderText, ChatMessageType.Notice, character));
            }

            // 非同期でデータ取得を開始し、終了後に処理実行
            fragments.Load().ContinueWithOnDispatcher(p =>
            {
                var messageLog = CreateMessageLog(character, fragments);

                // 個別の場合は会話履歴に残しておく
                if (this.Message.BroadcastType == BroadcastType.PersonalGlobal)
                {
                    UserDataManager.TalkHistory.Add(GetViewCharacterId(), messageLog);
                }

                // ログを追加
                logView.AddMessageLog(messageLog, true);

            });

        }

        /// <summary>
        /// Dice logs are always created with ChatMessageType.Dice and are marked read for private
        /// callbacks.
        /// </summary>
        private MessageLog CreateMessageLog(Model.Entity.Character character, FragmentCollection fragments)
        {
            var messageLog = new MessageLog(character, fragments, ChatMessageType.Dice);
            if (this.IsPrivateCallback)
            {
                messageLog.IsRead = true;
            }

            return messageLog;
        }

        /// <summary>
        /// Builds text of the form (content) -&gt; expression=value result. The value is HitValue,
        /// unless the roll is a check and DiceUtility.GetDiceResult on HitDices returns something
        /// other than HitResult.None; then that result's text replaces it. For a non-check roll the
        /// result part stays empty. Content for which GetDiceMax is 6 uses ToExpression, and other
        /// content uses GetDiceText with one extra trailing space.
        /// </summary>
        private String GetDiceRollText(string content, IDicesData dicesData)
        {
            var hitValueText = dicesData.HitValue.ToString();
            var diceRollResultText = "";

            // 判定値情報
            if (dicesData.IsCheck())
            {
                var hitResult = DiceUtility.GetDiceResult(dicesData.HitDices);
                if (hitResult != HitResult.None)
                {
                    hitValueText = hitResult.GetText();
                }

                diceRollResultText = GetDiceRollResult((DiceRoll)dicesData);
            }

            if (IsDefaultDiceContent(content))
            {
                return String.Format("({0}) -> {1}={2} {3}", content, dicesData.ToExpression(), hitValueText, diceRollResultText);
            }
            else
            {
                return String.Format("({0}) -> {1}={2} {3} ", content, dicesData.GetDiceText(), hitValueText, diceRollResultText);
            }
        }

        /// <summary>
        /// True only when DiceUtility.GetDiceMax returns exactly 6 for the message text; any other
        /// value selects the GetDiceText form.
        /// </summary>
        public bool IsDefaultDiceContent(string message)
        {
            var diceVerNum = DiceUtility.GetDiceMax(message);
            if (diceVerNum == 6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when the roll has no target value. Otherwise
        /// DiceTargetValue.IsSuccess picks the Hit or Miss expression followed by its label, ending
        /// in a space.
        /// </summary>
        private String GetDiceRollResult(DiceRoll diceRoll)
        {
            if (diceRoll.DiceTargetValue == null)
                return "";
            if (diceRoll.DiceTargetValue.IsSuccess(diceRoll))
                return HitResult.Hit.ToExpression() + "成功! ";
            else
                return HitResult.Miss.ToExpression() + "失敗・・ ";
        }
    }
}
