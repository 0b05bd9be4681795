/*
 * Drives an active scene's rounds for the board-event notifier. When the base bundler reports that
 * all action plots are in, Round_Completed switches to reaction mode and starts step 0. Each step
 * gathers every character's action at that index and orders them by initiative, agility and id.
 * SetStep stores the step index on the board and sends a DemandReactionMessage with those actions.
 * When Step ends, the next index is tried. An empty step 0 ends the scene, and a later empty step
 * runs the queued round effects one by one and raises RoundChanged with round + 1.
 * InvokeRoundEvent separately starts the board events tied to scene start, each round and scene
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// アクティブシーンのラウンドを管理します。
    /// 全員のアクションの計画が揃うと、各キャラクターのN番目のアクションを1ステップとして順にリアクションを求めて結果を出し、
    /// 全てのステップが終わるとラウンド終了時の効果を実行して次のラウンドに進めます。
    /// 進行はボードイベントの通知者（<see cref="UserDataManager.IsBoardEventNotifier"/>）が行います。
    /// </summary>
    public class Round : ActionPlotBundllerBase<ActionPlotItem, ActionData>
    {
        /// <summary>
        /// ラウンドが終了し、次のラウンドに進める時に発生します。値は次のラウンドです。
        /// </summary>
        public event EventHandler<Extend.EventArgs<int>> RoundChanged;

        /// <summary>
        /// ステップのアクションが決まり、リアクションを求める時に発生します。
        /// </summary>
        public event EventHandler RoundSet;

        /// <summary>
        /// 現在のステップ（リアクションの集計と結果）
        /// </summary>
        public Step Step { get; private set; }

        /// <summary>
        /// Wires the two transitions that move the round forward: step completion advances the
        /// step, and plot completion starts the first step.
        /// </summary>
        public Round()
        {
            Step = new Step();
            Step.Ended += Step_Ended;
            Completed += Round_Completed;
        }

        protected virtual void OnRoundChanged(int round)
        {
            if (RoundChanged != null)
            {
                RoundChanged(this, new Extend.EventArgs<int>(round));
            }
        }

        protected virtual void OnRoundSet()
        {
            if (RoundSet != null)
            {
                RoundSet(this, new System.EventArgs());
            }
        }

        protected override bool HasValidAI(Character character)
        {
            return !character.CharacterBase.AIItems.Any(); // ActionAIなし
        }

        protected override ActionPlotItem CreatePlot(Character character)
        {
            return new ActionPlotItem(character);
        }

        protected override TacticsMode HandledTacticsMode
        {
            get { return TacticsMode.Action; }
        }

        /// <summary>
        /// ラウンドの開始時に、参加しているキャラクターのアクションとリアクションの計画を初期化します。
        /// </summary>
        public void InitializeItemList()
        {
            // Plots are reset before the step so that a new round starts with no actions and an
            // empty step.
            InitializePlots();
            Step.InitializeRoundStep(new List<ActionData>());
        }

        /// <summary>
        /// ラウンドの変更に伴うボードのイベント（アクティブシーン開始時・毎ラウンド・アクティブシーン終了時）を実行します。
        /// </summary>
        /// <param name="round">変更後のラウンド</param>
        /// <param name="isNotifier">ラウンドを変更する側として呼ぶ場合はtrue。
        /// ボードのイベントは起動した側から他のプレイヤーに共有されるので、変更を受け取った側では起動しません。</param>
        /// <returns>イベントの間にボードを移動していなければtrue</returns>
        public Task<bool> InvokeRoundEvent(int round, bool isNotifier = false)
        {
            // Only the side that changes the round starts board events; receivers get them shared,
            // and without board data there are no events.
            if (!isNotifier || UserDataManager.BoardData == null)
            {
                return TaskUtility.True;
            }

            var invokers = GetIgnitionTypes(round)
                .SelectMany(p => UserDataManager.BoardData.GetInvokers(p))
                .ToList();
            if (!invokers.Any())
            {
                return TaskUtility.True;
            }

            // Running invokers are queued behind the current main event, and the call reports true
            // at once without waiting for them.
            if (UserDataManager.EventManager.HasMainEvent)
            {
                // シーンコマンド等、イベントの中から変更された場合は、実行中のイベントの後に実行する。
                UserDataManager.EventManager.InvokeOrContinue(invokers);
                return TaskUtility.True;
            }

            return UserDataManager.EventManager.Invoke(invokers).WithBoardPin();
        }

        private static IEnumerable<BoardEventIgnitionType> GetIgnitionTypes(int round)
        {
            // The scene-end round yields only SceneEnd. Round 0 yields SceneStart then Round, and
            // any other round, such as round 3, yields only Round.
            if (round == ActionManagerBase.NotActiveSceneRound)
            {
                yield return BoardEventIgnitionType.SceneEnd;
                yield break;
            }
            if (round == 0)
            {
                yield return BoardEventIgnitionType.SceneStart;
            }
            yield return BoardEventIgnitionType.Round;
        }

        /// <summary>
        /// 前のラウンドで登録されたラウンド終了時の効果を消去します。
        /// </summary>
        public void ClearRoundEffects()
        {
            // Round effects live on the board, so nothing is cleared when there is no character or
            // board.
            if (UserDataManager.Character != null && UserDataManager.Character.Board != null)
            {
                UserDataManager.Character.Board.RoundEffects.Clear();
            }
        }

        /// <summary>
        /// 不意打ち（アクションによるアクティブシーンの開始）の状態にします。
        /// 最初のラウンドでは開始したキャラクターだけがアクションを行い、他のキャラクターはリアクションのみ行います。
        /// </summary>
        /// <param name="characterId">アクティブシーンを開始したキャラクターのID</param>
        /// <param name="actionDatas">開始したアクション</param>
        public void SetSurpriseState(string characterId, IEnumerable<ActionData> actionDatas)
        {
            // Every other character gets an empty action list, so the starting character's actions
            // are the only ones planned for this round.
            foreach (var item in PlotItems.Where(p => p.CharacterId != characterId))
            {
                item.ActionDatas = new List<ActionData>();
            }
            SetPlotAsync(characterId, actionDatas.ToList());
        }

        /// <summary>
        /// リアクションにより、現在のステップより後のアクションを取り消します。
        /// </summary>
        /// <param name="characterId">キャラクターのID</param>
        public void CancelAfterCurrentStep(string characterId)
        {
            var item = PlotItems.Where(p => p.CharacterId == characterId).FirstOrDefault();
            if (item == null || item.ActionDatas == null)
            {
                return;
            }

            // A null board step counts as step 0. Take(step + 1) keeps the current step's action,
            // so at step 1 a four-action plan is cut to its first two.
            var step = UserDataManager.Character.Board.Step ?? 0;
            item.ActionDatas = item.ActionDatas.Take(step + 1).ToList();
        }

        /// <summary>
        /// ラウンドを打ち切り、アクティブシーンを終了させます。
        /// </summary>
        public void End()
        {
            var board = UserDataManager.Character.Board;
            // A missing board or a scene already ended makes End a no-op, so calling it twice
            // raises RoundChanged only once.
            if (board == null || board.Round == ActionManagerBase.NotActiveSceneRound)
            {
                return;
            }
            OnRoundChanged(ActionManagerBase.NotActiveSceneRound);
        }

        private void Round_Completed(object sender, System.EventArgs e)
        {
            // 完了後に計画を出し直されても、ステップを二重に開始しない。
            UserDataManager.ActionManager.TacticsMode = TacticsMode.Reaction;
            // The first step starts later on the dispatcher, not inside the Completed handler.
            UserDataManager.AsyncContext.DispatcherBeginInvoke(() => SetStep(0));
        }

        private void Step_Ended(object sender, System.EventArgs e)
        {
            var board = UserDataManager.Character.Board;
            // Round_Completed and Step_Ended both pass through this guard, so nothing advances
            // after End.
            if (board == null || board.Round == ActionManagerBase.NotActiveSceneRound)
            {
                return; // ラウンドが強制終了されたら次のステップに進まない
            }
            // A null board step counts as 0, so the step after an unset one is 1.
            SetStep((board.Step ?? 0) + 1);
        }

        /// <summary>
        /// 各キャラクターの指定した番目のアクションを、ステップとしてリアクションを求めます。
        /// アクションが残っていない場合はラウンドを終了し、最初のステップから無い場合はアクティブシーンを終了します。
        /// </summary>
        private void SetStep(int step)
        {
            var board = UserDataManager.Character.Board;
            if (board == null || board.Round == ActionManagerBase.NotActiveSceneRound)
            {
                return;
            }

            // Materialized once so the same ordered list is stored in Step, sent in the message
            // and tested for emptiness.
            var actionDatas = GetStepActions(step).ToList();
            if (!actionDatas.Any())
            {
                // An empty step 0 means nobody acted this round, which ends the scene; an empty
                // later step only means every plan has run out, which ends the round.
                if (step == 0)
                {
                    // 誰も行動しなかったラウンド（敵がいなくなった時の自動終了など）でアクティブシーンを終える
                    End();
                    return;
                }
                NextRound();
                return;
            }

            // The index is stored on the board before the message is sent, because Step_Ended and
            // CancelAfterCurrentStep read it from there.
            board.Step = step;
            Step.InitializeRoundStep(actionDatas);

            var message = new DemandReactionMessage();
            message.Step = step;
            message.ActionDatas = actionDatas.ToArray();
            UserDataManager.QuestNotesClient.SendMessage(message);

            OnRoundSet();
        }

        private IEnumerable<ActionData> GetStepActions(int step)
        {
            // Plot items without an action at this index, and actions without a character, are
            // dropped. Higher actual initiative goes first, ties go to higher agility, then to
            // character id. For example, two actions at initiative 5 with agility 3 and 7 run the
            // agility-7 one first.
            return PlotItems
                .Select(p => p.GetTopAction(step))
                .WithoutNull()
                .Where(p => p.Character != null)
                .OrderByDescending(p => p.GetActualInitiative())
                .ThenByDescending(p => p.Character.CharacterBase.Agility)
                .ThenBy(p => p.CharacterId);
        }

        /// <summary>
        /// ラウンド終了時の効果を実行し、次のラウンドに進めます。
        /// </summary>
        private void NextRound()
        {
            var board = UserDataManager.Character.Board;
            // Board and round are captured so that the continuation can tell whether the scene
            // moved on while the effects ran.
            var round = board.Round;
            InvokeRoundEffects().ContinueWithOnDispatcher(p =>
            {
                // If another board is now current or this board's round has changed, the increment
                // is skipped so a round is not advanced twice or on the wrong board.
                if (UserDataManager.Character.Board != board || board.Round != round)
                {
                    return; // 効果の間にラウンドが変更された
                }
                OnRoundChanged(round + 1);
            });
        }

        private Task<bool> InvokeRoundEffects()
        {
            // The effect list is copied so that effects that change the board's list while running
            // do not disturb this iteration.
            var effects = UserDataManager.Character.Board.RoundEffects.ToList();
            // Each effect is wrapped in a factory, so its task is not created until Sequence
            // invokes the factory.
            return effects.Select(p => new Func<Task<bool>>(() => InvokeRoundEffect(p)))
                .Sequence()
                .ContinueWithHandled(p => true);
        }

        /// <summary>
        /// ラウンド効果（<see cref="QuestNotesCommon.Effect.RoundEffect"/>）を登録したキャラクターから、連鎖する効果を実行します。
        /// </summary>
        /// <param name="effectData">登録されたラウンド効果。Tagは「キャラクターID@スキル等のID」</param>
        private Task<bool> InvokeRoundEffect(EffectData effectData)
        {
            // Effects without a tag, without "@" in the tag, or without chained effects are
            // skipped and count as success.
            if (string.IsNullOrEmpty(effectData.Tag) || !effectData.Tag.Contains("@") || !effectData.ChainedEffect.Any())
            {
                return TaskUtility.True;
            }

            // The id is cut at the last "@", so a tag such as "a@b@skill" gives the character id
            // "a@b".
            var characterId = effectData.Tag.Substring(0, effectData.Tag.LastIndexOf("@"));
            // A character that no longer exists is skipped rather than failing the whole sequence.
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character == null)
            {
                return TaskUtility.True;
            }

            // The action is built from the registering character's id and location and carries
            // only the chained effects.
            var action = ActionData.Create(characterId, characterId, character.Location, effectData.ChainedEffect);
            // Anything other than a Hit from IsValid skips the effect with success.
            if (action.IsValid() != HitResult.Hit)
            {
                return TaskUtility.True;
            }

            action.SetTargetEach(null);
            return ResultData.Create(action, null).Broadcast(false, true, characterId);
        }
    }
}
