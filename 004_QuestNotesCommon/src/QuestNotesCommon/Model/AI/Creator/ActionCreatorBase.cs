/*
 * Holds the checks shared by action and reaction creation: trigger evaluation, effect simulation,
 * pruning of unusable targets, SP and AP budgets, and target selection by path length. Each
 * creator owns a LocationSimulator whose simulated positions feed the pathfinding used for
 * distances. The expected order per AI item is IsTriggered, then GetTargetResult stored on the
 * item, then IsAvailable, which prunes that stored result, then SetTarget. ActionCreator and
 * DefaultActionCreator run this over the character's planned item lists. ReactionCreator runs it
 * once per action it reacts to, advancing the simulator after each so later checks see the moved
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuestNotesCommon.Trigger;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Target;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.AI;


namespace QuestNotesCommon.Model.AI.Creator
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// 抽象行動クリエイター。
    /// </summary>
    public abstract class ActionCreatorBase
    {
        /// <summary>
        /// 位置情報。
        /// </summary>
        protected LocationSimulator _locationSimulator;
        /// <summary>
        /// 生成元になるキャラクター。
        /// </summary>
        protected Character _character;
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="character"></param>
        public ActionCreatorBase(Character character)
        {
            _character = character;
            // A fresh simulator per creator, so simulated positions live only as long as this
            // creator.
            _locationSimulator = new LocationSimulator();
        }

        /// <summary>
        /// 次の行動要求に応じた行動データを生成するか判別する。
        /// </summary>
        /// <returns>true:生成する false:生成しない。</returns>
        public virtual bool IsRequiredCreateActions()
        {
            // The checks run in order: knocked-out characters, characters that need no action
            // item, and the DefaultManual operation state all stop here before the party check.
            if (_character.IsKnockedOut()) { return false; }
            if (_character.IsRequireActionItem() == false) { return false; }
            if (_character.GetOperationStateType() == Enums.OperationStateType.DefaultManual) { return false; }
            // Only characters that are not original, or that are party members, get generated
            // actions.
            return _character.IsOriginal == false || _character.IsPartyMember == true;
        }

        /// <summary>
        /// ターゲットとしてしようできない対象を使用候補から除去する。
        /// </summary>
        /// <param name="character">行動するキャラクター。</param>
        /// <param name="reactionTarget">対象行動。nullの場合はリアクションではない。</param>
        /// <param name="aiItem">抽出用項目。</param>
        /// <param name="action">行動データ。</param>
        protected void RemoveNoUseTarget(Character character, ActionData reactionTarget, AIItem aiItem, ActionDataBase action)
        {
            // Iterates over a copy because ids are removed from the live collection inside the
            // loop.
            foreach (string id in aiItem.TargetResult.TargetCharacterIds.ToList())
            {
                Character targetCharacter = DataContainerManager.CharacterContainer.Get(id);
                // Ids with no character in the container are dropped, which later lets
                // SetValidTarget resolve every remaining id.
                if (targetCharacter == null)
                {
                    aiItem.TargetResult.TargetCharacterIds.Remove(id);
                    continue;
                }
                // An action with no effects keeps every resolvable target.
                if (action.EffectList.Count() == 0) { continue; }
                if (action.EffectList.Any(p => { return p.GetEffect().IsEffectable(character, targetCharacter, action, reactionTarget); }) == false)
                {
                    // どの効果要求も満たさない場合は選択対象から除外する。
                    aiItem.TargetResult.TargetCharacterIds.Remove(id);
                }
            }
            if (aiItem.TargetResult.TargetLocation != null)
            {
                // All-direction effects keep the location without checking who stands there.
                if (action.EffectableData.IsAllDirectionTargetEffect()) { return; }
                Location location = (Location)aiItem.TargetResult.TargetLocation;
                // Occupancy comes from the scene, not from the simulator's moved positions.
                Character targetCharacter = UserDataManager.Scene.GetAttendCharactersByLocation(location).FirstOrDefault();
                if (targetCharacter == null) {
                    // An empty location is cleared, which may leave TargetResult with no target at
                    // all.
                    aiItem.TargetResult.TargetLocation = null;
                    return; 
                }
                if (action.EffectList.Any(p => { return p.GetEffect().IsEffectable(character, targetCharacter, action, reactionTarget); }) == false)
                {
                    // どの効果要求も満たさない場合は選択対象から除外する。
                    aiItem.TargetResult.TargetLocation = null;
                }
            }
            
        }

        /// <summary>
        /// 指定したAIItemがトリガーされたか判別する。
        /// </summary>
        /// <param name="character">行動するキャラクター。</param>
        /// <param name="aiItem">行動リスト項目。</param>
        /// <param name="actionData">対象行動データ。nullの場合はリアクションではない。</param>
        /// <returns>true:トリガー成功 false:トリガー失敗</returns>
        protected bool IsTriggered(Character character, AIItem aiItem, ActionData actionData)
        {
            var context = new TriggerContext(character) { TargetActionData = actionData };
            // Every trigger must pass; an item with no triggers is always triggered.
            foreach (var t in aiItem.Triggers)
            {
                if (t.IsTriggered(context) == false) { return false; }
            }
            return true;
        }

        /// <summary>
        /// 行動データが対応可能な状態にあるか。
        /// </summary>
        /// <param name="action">行動データ。</param>
        /// <returns>true:対応可能。</returns>
        private bool IsValidEffectableData(ActionDataBase action)
        {
            // どこかの効果エレメントで発動ができない場合は使用不可。
            if (action.IsValid().IsFailed()) { return false; }
            // 使用する効果をシミュレートする。
            action.ApplyOwnEffect();
            // The hit result is read only after ApplyOwnEffect has run on this action.
            if (action.HitResult.IsHit() == false) { return false; }

            return true;
        }

        /// <summary>
        /// ターゲットを可能なキャラクターに設定する。
        /// </summary>
        /// <param name="actionData">設定する行動データ。</param>
        /// <param name="targetCharacterIds">探索するキャラクターの範囲。</param>
        /// <returns>処理が成功した場合は距離が、失敗した場合はnull。</returns>
        private int? SetValidTarget(ActionDataBase actionData, IEnumerable<String> targetCharacterIds)
        {
            // Relies on RemoveNoUseTarget having already dropped ids that resolve to no character.
            List<Character> candidateCharacters = targetCharacterIds.Select(p => DataContainerManager.CharacterContainer.Get(p)).ToList();
            // The first candidate already hittable from the current position wins, and null here
            // means success with no movement.
            foreach (var character in candidateCharacters)
            {
                actionData.TargetCharacterId = character.Id;
                if (actionData.HasValidTarget(_locationSimulator).IsHit())
                {
                    return null;
                }
            }
            Character ownCharacter = actionData.Character;
            // Picks the candidate with the shortest non-empty path. OrderBy is stable, so on equal
            // lengths the earlier candidate in the list wins.
            DistanceCharacterPair target = candidateCharacters.Select(p => { 
                var path = _locationSimulator.LocationSelector.GetShortestPath(ownCharacter, p.Location, false); 
                return new DistanceCharacterPair{Path = path, Character = p}; 
            })
                .Where(p => p.Path.Any())
                .OrderBy(p => p.Path.Count)
                .FirstOrDefault();
            if (target != null)
            {
                actionData.TargetCharacterId = target.Character.Id;
                return target.Path.Count;
            }

            // Same search with the flag set to true, reached only when no candidate had a path in
            // the first pass.
            target = candidateCharacters.Select(p => { 
                var path = _locationSimulator.LocationSelector.GetShortestPath(ownCharacter, p.Location, true); 
                return new DistanceCharacterPair{Path = path, Character = p}; 
            })
                .Where(p => p.Path.Any())
                .OrderBy(p => p.Path.Count)
                .FirstOrDefault();
            if (target != null)
            {
                actionData.TargetCharacterId = target.Character.Id;
                return target.Path.Count;
            }
            // Null is also returned on success, so callers tell failure apart by TargetCharacterId
            // being null.
            actionData.TargetCharacterId = null;
            return null;
        }

        /// <summary>
        /// ターゲットを設定する。
        /// </summary>
        /// <param name="actionData">設定する行動データ。</param>
        /// <param name="aiItem">行動抽出アイテム。</param>
        /// <returns>処理が成功した場合は距離が、失敗した場合はnull。</returns>
        protected int? SetTarget(AIItem aiItem, ActionDataBase action)
        {
            if (aiItem.TargetResult.TargetCharacterIds.Any())
            {
                return SetValidTarget(action, aiItem.TargetResult.TargetCharacterIds);
            }
            else
            {
                // Location targeting: returns null when the location is hittable now, otherwise
                // the path length, which is 0 when no path is found.
                action.Location = (Location)aiItem.TargetResult.TargetLocation;
                if (action.HasValidTarget(null).IsHit()) { return null; }
                var character = action.Character;
                return _locationSimulator.LocationSelector.GetShortestPath(character, (Location)aiItem.TargetResult.TargetLocation, false).Count;
            }
        }

        /// <summary>
        /// MPが足りているかどうか判別する。
        /// </summary>
        /// <param name="character">キャラクター。</param>
        /// <param name="action">行動。</param>
        /// <param name="actionDatas">行動リスト。</param>
        /// <param name="aiItem">行動抽出アイテム。</param>
        /// <param name="reactionTarget">対象行動。nullの場合はリアクションではない。</param>
        /// <returns>true 使用する。false 使用しない。</returns>
        protected bool IsAvailable(Character character, ActionDataBase action, AIItem aiItem, IEnumerable<IActionData> actionDatas, ActionData reactionTarget = null)
        {
            // Validation and effect simulation run before pruning, and pruning runs before the
            // HasTarget check, which depends on it.
            if (IsValidEffectableData(action) == false) { return false; }
            RemoveNoUseTarget(character, reactionTarget, aiItem, action);
            if (aiItem.TargetResult.HasTarget == false) { return false; }
            if (action.EffectableData.SP != 0)
            {
                // SP must stay strictly above the total: with 3 queued, 2 needed and 5 current, 5
                // >= 5 rejects the action.
                if (actionDatas.Sum(p => p.EffectableData.SP) + action.EffectableData.SP >= character.CurrentSP)
                {
                    return false;
                }
            }
            if (action.EffectableData.AP != 0)
            {
                // AP may be used up exactly: with 3 queued, 2 needed and 5 current, 5 > 5 is
                // false, so the action is allowed.
                if (actionDatas.Sum(p => p.EffectableData.AP) + action.EffectableData.AP > character.CurrentAP)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pairs a candidate with its path so candidates can be sorted by path length.
        /// </summary>
        private class DistanceCharacterPair
        {
            public List<Location> Path { get; set; }
            public Character Character { get; set; }
        }
    }

    /// <summary>
    /// デフォルトアイテムを用いる行動クリエイター。
    /// </summary>
    public class DefaultActionCreator : ActionCreator
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="character">コンバート元となるキャラクター。</param>
        public DefaultActionCreator(Character character)
            : base(character)
        {
        }

        /// <summary>
        /// 次の行動要求に応じた行動データを生成するか判別する。
        /// </summary>
        /// <returns>true:生成する false:生成しない。</returns>
        public override bool IsRequiredCreateActions()
        {
            // Unlike the base check, this one ignores IsRequireActionItem and the operation state.
            // It instead requires a non-empty default item list and excludes objects.
            if (_character.IsKnockedOut() == false && _character.CharacterBase.AIItemsDefault.Any())
            {
                if (_character.IsOriginal == false || _character.IsPartyMember == true)
                {
                    return _character.IsObject() == false;
                }
            }
            return false;
        }

        /// <summary>
        /// 行動抽選に使用するアイテムを取得します。
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<AIItem> GetAIItems()
        {
            return _character.CharacterBase.AIItemsDefault;
        }
    }

    /// <summary>
    /// 次回反応を作成する。
    /// </summary>
    public class ReactionCreator : ActionCreatorBase
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="character">コンバート元となるキャラクター。</param>
        public ReactionCreator(Character character)
            : base(character)
        {
        }

        /// <summary>
        /// 行動プランに残る行動が何か一つでもターゲットになることができるか判定する。
        /// </summary>
        /// <param name="plot">行動プラン。</param>
        /// <returns>true:行動プランに残る行動が何か一つでもターゲットになる。</returns>
        public bool IsValidRemainAction(ActionPlotItem plot)
        {
            // A missing board step counts as 0. Example: step 1 skips the first two planned
            // actions and checks the rest.
            int step = 0;
            if (UserDataManager.Character.Board.Step.HasValue)
            {
                step = UserDataManager.Character.Board.Step.Value;
            }
            step++;
            List<ActionData> remainData = plot.ActionDatas.Skip(step).ToList();
            // An empty remainder counts as valid.
            if (remainData.Any() == false) { return true; }
            foreach (var r in remainData)
            {
                // Only range failures count against the plan, so a remaining action that fails for
                // any other reason still makes this true.
                if (r.HasValidTarget(_locationSimulator) != HitResult.FailedByRange) { return true; }
            }
            return false;
        }

        /// <summary>
        /// リアクションを作成する。
        /// </summary>
        /// <param name="actionDatas">リアクション対象となる行動データ群。</param>
        /// <returns>作成したリアクション。</returns>
        public List<ReactionData> Create(IEnumerable<ActionData> actionDatas, ActionPlotItem plot)
        {
            var result = new List<ReactionData>();
            foreach (var reactionTarget in actionDatas)
            {
                // Target actions that are invalid or have no valid target are skipped before any
                // movement is simulated, so their moves never reach the simulator.
                reactionTarget.SetTargetEach(_locationSimulator);
                if (reactionTarget.IsValid().IsHit() == false) { continue; }
                if (reactionTarget.HasValidTarget(_locationSimulator).IsHit() == false) { continue; }

                // The character's own actions are never reacted to, but their movement is still
                // recorded.
                if (reactionTarget.CharacterId == _character.Id)
                {
                    _locationSimulator.ApplyMoveEffect(reactionTarget);  // 次の移動行動に備えて移動をシミュレートしておく。
                    continue; 
                }
                // The growing result list is passed in so each new reaction is costed against the
                // reactions already chosen.
                var act = this.Create(reactionTarget, result, plot);
                if (act != null) { result.Add(act); }
                // Movement is applied after the reaction is chosen, so the reaction is judged
                // against positions before this action's move.
                _locationSimulator.ApplyMoveEffect(reactionTarget);  // 次の移動行動に備えて移動をシミュレートしておく。
            }
            return result;
        }

        private bool CanUseAPWithActionPlot(IActionData reaction, IEnumerable<IActionData> actions, ActionPlotItem plot)
        {
            if (reaction.EffectableData.AP == 0) { return true; }
            // Sums the planned actions from index Round onward, the reactions chosen so far and
            // this reaction. Example: planned 2, chosen 1 and reaction 2 against CurrentAP 4 gives
            // 5 > 4, so it is rejected.
            if (plot.ActionDatas.Skip((int)UserDataManager.Character.Board.Round).Sum(p => p.EffectableData.AP) + actions.Sum(p => p.EffectableData.AP) + reaction.EffectableData.AP > _character.CurrentAP)
            {
                return false;
            }
            return true;
        }
        private bool CanUseSPWithActionPlot(IActionData reaction, IEnumerable<IActionData> actions, ActionPlotItem plot)
        {
            if (reaction.EffectableData.SP == 0) { return true; }
            // Same budget test as AP, but for SP and against CurrentSP.
            if (plot.ActionDatas.Skip((int)UserDataManager.Character.Board.Round).Sum(p => p.EffectableData.SP) + actions.Sum(p => p.EffectableData.SP) + reaction.EffectableData.SP > _character.CurrentSP)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 反応を作成する。
        /// </summary>
        /// <param name="reactionTarget">反応対象となる行動。</param>
        /// <param name="actions">すでに作成している反応行動リスト。</param>
        /// <returns>作成した反応行動。</returns>
        private ReactionData Create(ActionData reactionTarget, IEnumerable<IActionData> actions, ActionPlotItem plot)
        {
            // Returns the first reaction item that passes every check, so item order sets
            // priority.
            foreach (var item in _character.CharacterBase.AIItemsReaction)
            {
                if (IsTriggered(_character, item, reactionTarget) == false) { continue; }

                var reaction = item.Reaction.CreateActionData(_character.Id);
                if (reaction == null || reaction.EffectableData == null || reaction.Character == null) { continue; }
                // Links the reaction to the action it answers.
                reaction.ActionId = reactionTarget.Id; // 反応対象のIDを設定する。

                var targetContext = new TargetContext(_character);
                targetContext.TargetActionData = reactionTarget;
                item.TargetResult = item.GetTargetResult(targetContext, reaction);

                if (IsAvailable(_character, reaction, item, actions, reactionTarget) == false) { continue; }

                // Prior items skip the AP budget check but still face the SP check on the next
                // line.
                if (!item.IsPrior && CanUseAPWithActionPlot(reaction, actions, plot) == false) { continue; }  // APが足りなければ使用しない。
                if (CanUseSPWithActionPlot(reaction, actions, plot) == false) { continue; }  // SPが足りなければ使用しない。
                // A distance value means the target is not hittable from here. Reactions insert no
                // moves, so the item is dropped.
                if (SetTarget(item, reaction).HasValue) { continue; }
                // Catches the case where SetValidTarget found no candidate at all and cleared the
                // target id.
                if (item.TargetResult.TargetCharacterIds.Any() && reaction.TargetCharacterId == null) { continue; }

                // ターゲットが対象範囲になければ使用しない。
                return reaction;
            }
            return null;
        }
    }
}
