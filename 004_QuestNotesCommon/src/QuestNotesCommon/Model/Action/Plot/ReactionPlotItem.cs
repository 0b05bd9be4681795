/*
 * Reaction counterpart of ActionPlotItem; the base constructor sets the starting list, and
 * SetByCharacterStatus gives an empty reaction plan to characters under the reaction condition,
 * knocked out, or without reaction AI items.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action.Plot
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    public class ReactionPlotItem:ActionPlotItemBase<ReactionData>
    {
        /// <summary>
        /// 反応プロットを作成する。
        /// </summary>
        public ReactionPlotItem(Character character) : base(character)
        {
        }

        protected override  void SetByCharacterStatus(Character character)
        {
            if (character.HasCondition(ConditionType.Reaction)
                || character.IsKnockedOut()
                || character.CharacterBase.AIItemsReaction.Any() == false)
            {
                ActionDatas = new List<ReactionData>();
            }
        }
    }
}
