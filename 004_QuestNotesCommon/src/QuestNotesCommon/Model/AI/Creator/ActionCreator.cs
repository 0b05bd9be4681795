/*
 * Builds the ordered list of actions a character will take next by walking its AI items in list
 * order. Each item must pass its triggers, produce action data, survive the shared availability
 * checks and get a target, as implemented in ActionCreatorBase. An item whose target is out of
 * reach can be kept only when the item allows an automatic move, and at most one such move is
 * inserted per call, ahead of the action it serves. The chosen target result is stored on the AI
 * item itself, so GetTargetResult must run before IsAvailable and SetTarget read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Target;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.AI.Creator
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// 次回行動を決定するクラス。
    /// </summary>
    public class ActionCreator : ActionCreatorBase
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="character">コンバート元となるキャラクター。</param>
        public ActionCreator(Character character)
            : base(character)
        {
        }

        /// <summary>
        /// 行動抽選に使用するアイテムを取得します。
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<AIItem> GetAIItems()
        {
            // DefaultActionCreator overrides this to supply the default item list, so Create runs
            // unchanged over either list.
            return _character.CharacterBase.AIItems;
        }

        /// <summary>
        /// 行動を作成する。
        /// </summary>
        /// <returns>作成された行動データ。</returns>
        public IEnumerable<ActionData> Create()
        {
            // Shared across the whole loop, so once a move has been inserted or attempted no later
            // item gets another one.
            bool isInserted = false;
            var actions = new List<ActionData>();

            foreach (var item in GetAIItems())
            {
                // Passing null as the reaction target marks this as a normal action rather than a
                // reaction.
                if (IsTriggered(_character, item, null) == false) { continue; }

                var action = item.Action.CreateActionData(_character.Id);
                if (action == null || action.EffectableData == null || action.Character == null) { continue; }

                {
                    var targetContext = new TargetContext(_character);
                    item.TargetResult = item.GetTargetResult(targetContext, action);
                }
                // IsAvailable also prunes item.TargetResult, so SetTarget below only sees targets
                // that survived that pruning.
                if (IsAvailable(_character, action, item, actions) == false) { continue; }

                {
                    // Null means the target can already be hit from where the character stands; a
                    // value is the path length to the target, which calls for a move or rejection.
                    int? distance = SetTarget(item, action);
                    if (distance.HasValue)
                    {
                        if (item.HasAutoInsertMoveAction && isInserted == false)
                        {
                            isInserted = true;
                            var moveAction = CreateAutoMoveAction(action, distance.Value);
                            // A failed move or one that breaks the AP budget drops this item, and
                            // isInserted stays true for the rest of the loop.
                            if (moveAction == null) { continue; }
                            if (actions.Sum(p => p.EffectableData.AP) + moveAction.EffectableData.AP > _character.CurrentAP) { continue; }
                            actions.Add(moveAction);
                        }
                        var actionRange = action.GetActionRange();

                        // Example: Move 3 and range Max 2 allow distances up to 5; a distance of 6
                        // drops the item.
                        if (distance > _character.RevisionData.Move + actionRange.Max) { continue; }
                        // Example: Min 4 and Move 1 reject a distance of 2, since even a full move
                        // does not reach the minimum.
                        if (distance < actionRange.Min - _character.RevisionData.Move) { continue; }
                        // Without automatic move insertion an out-of-range action is never kept,
                        // however close it is.
                        if (item.HasAutoInsertMoveAction == false) { continue; }
                    }
                }
                actions.Add(action);

                if (item.IsStopAction == true) { break; }  // この行動で打ち切り。
            }
            return actions;
        }

        /// <summary>
        /// 自動挿入移動行動を作成する。
        /// </summary>
        /// <param name="action">元となる行動。</param>
        /// <param name="range">作成する範囲。</param>
        /// <returns>生成された自動挿入移動行動。</returns>
        private ActionData CreateAutoMoveAction(ActionDataBase action, int range)
        {
            Character character = action.Character;
            ActionData moveAction = DefaultActionFactory.CreateActionData(ActionType.Move, character);
            Location targetLocation = action.Location;
            if (action.TargetCharacter != null)
            {
                targetLocation = action.TargetCharacter.Location;
            }
            var actRange = action.GetActionRange();  // この行動を実行に必要な距離。

            // Positive diff means the target is beyond maximum range. Example: range 5, Max 2
            // gives diff 3, and with Move 2 the move stops at path[1], the second step.
            int diff = range - actRange.Max;
            if (diff > 0)
            {
                int moveCount = Math.Min(diff, character.RevisionData.Move);
                // 移動できなければnullを返す。
                List<Location> path = _locationSimulator.LocationSelector.GetShortestPath(character, targetLocation, false);
                // A second search with the flag set to true is tried only when the first finds no
                // path.
                if (path.Count == 0)  // 地形侵入不可の時は再計算してみる。
                {
                    path = _locationSimulator.LocationSelector.GetShortestPath(character, targetLocation, true);
                }
                // Rejects a path shorter than the intended step count and any non-positive step
                // count.
                if (moveCount > path.Count || moveCount <= 0) { return null; }
                Location newLocation = path[moveCount - 1];
                moveAction.Location = newLocation;  // パスから行動基点となる位置を取り出して設定。
            }
            else
            {
                // Here the target is at or inside maximum range. needDiff is how far short of
                // minimum range it is, and a value of zero or less runs no iterations, leaving the
                // move at the current location.
                var needDiff = actRange.Min - range; // 近づかなければならない距離。
                if (range > 0)
                {
                    var moveCount = Math.Min(needDiff, character.RevisionData.Move);  // 最大移動範囲。
                    Location currentLocation = character.Location; // 現在位置。
                    // Each pass feeds the previous result back in as the context location, so the
                    // position is advanced one step per iteration.
                    for (var i = 0; i < moveCount; i++) // 近づかなければならない距離が最大移動範囲を超えていた場合は使用可能な限界ストライド分だけ近づく。
                    {
                        var alTarget = new TargetResult();
                        alTarget.TargetLocation = targetLocation;
                        var awayTarget = new AwayTarget();
                        awayTarget.SetTargetCharacter(alTarget, new TargetContext(currentLocation));
                        currentLocation = alTarget.TargetLocation.Value;
                    }
                    moveAction.Location = currentLocation;
                }
            }

            return moveAction;
        }
    }
}
