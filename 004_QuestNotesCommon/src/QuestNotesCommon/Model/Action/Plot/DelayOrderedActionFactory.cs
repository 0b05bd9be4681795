/*
 * Merges per-character action plans into one execution order by accumulated delay. Create keeps a
 * DelayOrder cursor per plan and keeps yielding the next action of the cursor with the lowest
 * delay, breaking ties by higher initiative of that action, then higher agility, then character
 * id. Each popped action adds its delay to its cursor. WithDelayed instead tags each action with
 * the delay summed over the earlier actions of the same character.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Model.Action.Plot
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// 評価値とアクションの優先順に行動順を作成するファクトリクラスです。
    /// </summary>
    public class DelayOrderedActionFactory
    {
        public IEnumerable<DelayWithActionData> WithDelayed(IEnumerable<ActionData> actions)
        {
            var items = new List<DelayWithActionData>();
            // Delay restarts at zero for each character. Example: actions A, B, C of one character
            // with delays 2, 3 and 1 get 0, 2 and 5.
            foreach (var actionByCharacter in actions.GroupBy(p => p.CharacterId))
            {
                var delay = 0;
                foreach (var actionData in actionByCharacter)
                {
                    items.Add(new DelayWithActionData() { Delay = delay, ActionData = actionData});
                    delay += actionData.EffectableData.GetDelay();
                }
            }
            return items;
        }


        /// <summary>
        /// ディレイを加味してイニシアチブと敏捷と指名の優先度を考慮して行動順を作成します。
        /// </summary>
        /// <param name="plots">アクション計画</param>
        public IEnumerable<ActionData> Create(List<ActionPlotItem> plots)
        {
            // Each cursor starts at index 0 with delay 0.
            var delayOrders = plots.Select(p => new DelayOrder() { Character = p.Character, Plot = p}).ToList();
            while (true)
            {
                // The cursor is chosen again each round because a pop changes its delay and next
                // action, and the sequence is lazy, running as the caller enumerates. Example: A
                // holds actions with delays 3 and 1, and B holds one with delay 2. At delay 0 both
                // are tied, so initiative decides; if A wins, A pops, then B (0 < 3), then A's
                // second action.
                var delayOrder = delayOrders.Where(p => p.HasNext()).OrderBy(p => p.Delay).ThenByDescending(p => p.GetActualInitiative()).ThenByDescending(p => p.Character.CharacterBase.Agility).ThenBy(p => p.Character.Id).FirstOrDefault();
                if (delayOrder != null)
                {
                    yield return delayOrder.Pop();
                    continue;
                }
                break;
            }
        }

        public class DelayWithActionData
        {
            /// <summary>
            /// キャラクターごとに累算オーダーする。
            /// </summary>
            public int Delay { get; set; }

            public ActionData ActionData { get; set; }
        }

        /// <summary>
        /// Cursor over one ActionPlotItem; Index is the step passed to GetTopAction and Delay is
        /// the sum of the delays of actions already popped.
        /// </summary>
        public class DelayOrder
        {
            /// <summary>
            /// 所持者（キャラクター）を取得、設定します。
            /// </summary>
            public Character Character { get; set; }

            /// <summary>
            /// 累進ディレイ値
            /// </summary>
            public int Delay { get; set; }

            /// <summary>
            /// 現在のオーダー序列
            /// </summary>
            public int Index { get; set; }

            public ActionPlotItem Plot { get; set; }

            public ActionData Peek()
            {
                return Plot.GetTopAction(Index);
            }

            public int GetActualInitiative()
            {
                var actionData = Peek();
                if (actionData == null)
                {
                    return 0;
                }
                return actionData.GetActualInitiative();
            }

            public ActionData Pop()
            {
                var actionData = Peek();
                Index++;
                // Pop needs a next action; Create only calls it on cursors that passed HasNext.
                Delay += actionData.EffectableData.GetDelay();
                return actionData;
            }

            public bool HasNext()
            {
                return Peek() != null;
            }
        }
    }
}
