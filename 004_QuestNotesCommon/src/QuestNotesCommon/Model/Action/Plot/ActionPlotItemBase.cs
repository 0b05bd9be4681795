/*
 * Base for per-character plan items holding a list of actions or reactions, where null means the
 * plan is still awaited and an empty list means nothing will be done. The constructor sets the
 * starting list from the character's state. Characters not attending the scene get an empty list.
 * Some non-manual characters pass through the subclass's SetByCharacterStatus. Logged-out original
 * non-party characters are flagged involuntary with an empty list.
 */
using System.Collections.Generic;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action.Plot
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// アクションの計画をするプロクです。
    /// アクションリスト、反応リストからアクション、反応を走らせます。
    /// </summary>
    public abstract class ActionPlotItemBase<T> where T:IActionData 
    {
        protected abstract void SetByCharacterStatus(Character character);

        /// <summary>
        /// キャラクターのID
        /// </summary>
        public string CharacterId
        {
            // This reads through Character, which the constructor sets before anything else.
            get { return Character.Id; }
        }

        /// <summary>
        /// ActionsLogoutで発生したかどうかを取得、設定します。
        /// </summary>
        public bool IsInvoluntary { get; set; }

        /// <summary>
        /// 所有キャラクター
        /// </summary>
        public Character Character { get; private set; }

        /// <summary>
        /// アクション、または反応のリスト
        /// </summary>
        public List<T> ActionDatas { get; set; }

        /// <summary>
        /// キャラクターのリストを作成します。
        /// </summary>
        /// <param name="character">現在のキャラクター</param>
        public ActionPlotItemBase(Character character)
        {
            Character = character;
            if (!character.IsAttendScene())
            {
                //存在しないキャラクターは空
                ActionDatas = new List<T>();
            }

            // Only characters not in DefaultManual operation, and among them only those with
            // IsOriginal false or IsPartyMember true, have their status checked; the rest keep
            // what the earlier step left.
            if (character.GetOperationStateType() != OperationStateType.DefaultManual)
            {
                ////契約モンスターはアクションを取らないようにする。一度取って契約魔法をキャンセルすると同盟軍契約が見てない時に実行されてしまう。
                ////反応にアクションを作らないようにする。
                if (character.IsOriginal == false || character.IsPartyMember == true)   // 契約者は書き換えない。
                {
                    SetByCharacterStatus(character);
                }
            }
            // This runs last, so a logged-out original non-party character ends with an empty list
            // even if the earlier steps left null.
            SetActionsLogoutCharacter(character);
        }

        private void SetActionsLogoutCharacter(Character character)
        {
            if (!character.IsLogin && !character.IsPartyMember && character.IsOriginal)
            {
                IsInvoluntary = true;
                //求められたアクションは何れにしても行えないのでインターバルで求めることもしない。
                ActionDatas = new List<T>();
            }
        }
    }
}
