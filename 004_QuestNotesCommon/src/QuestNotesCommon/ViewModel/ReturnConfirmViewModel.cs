/*
 * Backs the return-confirmation dialog: it picks the home point or the quest point from
 * IsReturnToHome and builds the warning text for that choice. Return starts the navigator call
 * without awaiting it.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.ViewModel
{
    public class ReturnConfirmViewModel : StructuralObjectBase
    {
        /// <summary>
        /// ホームポイントに戻るかどうか。(戻らない場合は、クエストポイントに戻る
        /// </summary>
        public bool IsReturnToHome { get; set; }

        public void Return()
        {
            if (IsReturnToHome)
            {
                UserDataManager.BoardNavigator.ReturnHomePointAsync();
            }
            else
            {
                UserDataManager.BoardNavigator.ReturnQuestPointAsync();
            }
        }

        public string GetReturnQuetPointText()
        {
            return "クエストポイントに戻ると、クエストがキャンセルされます。";
        }

        public string GetReturnHomText()
        {
            string text = "ホームポイントに戻りますか？";
            // Four cases: in a quest with a party, in a quest alone, outside a quest in a party,
            // and otherwise the plain question.
            if (UserDataManager.IsInQuest())
            {
                if (UserDataManager.Character.Party != null)
                {
                    text = "ホームポイントに戻ると、パーティーから自動的に脱退され、クエストがキャンセルされます。";
                }
                else
                {
                    text = "ホームポイントに戻ると、クエストがキャンセルされます。";
                }
            }
            else
            {
                if (UserDataManager.Character.Party != null)
                {
                    text = "ホームポイントに戻ると、パーティーから自動的に脱退されます。";
                }
            }

            return text;
        }
    }
}
