/*
 * Holds one character's tactics for the current round: the actions to plot, the reactions to plot
 * during a step, and the step's actions those reactions can answer. ConfirmSend first refuses
 * while a main event runs, then asks in turn about short AP and short SP. After that, SendAction
 * or SendReaction hands a snapshot of the lists to the action manager, and Cancel withdraws the
 * plot and broadcasts a message. AddBeforeAction and SetActionsByAI do not fill the lists
 * themselves; they only raise ActionAdded for each item. Changing SelectedActionData moves the
 * board highlight from the old action's actor and target to the new one's.
 */
using System;
using PhoneGapSharpCore;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Model.AI.Creator;
using QuestNotesCommon.Utility.DefaultFactory;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Message;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.View;
using QuestNotesCommon.Extend;
using QuestNotesCommon.ViewModel.Board;
using System.Threading.Tasks;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.ViewModel
{
    public class TacticsViewModel : StructuralObjectBase
    {
        /// <summary>
        /// When null, Character falls back to the user's current character, so setting null
        /// restores that default.
        /// </summary>
        private Character _character;

        [DataMember]
        public Character Character
        {
            get { return this._character ?? UserDataManager.Character; }
            set
            {
                this._character = value;
                this.RaisePropertyChanged(Capitalize.With("Character"));
            }
        }

        /// <summary>
        /// One-based step number for display, set by UpdateState; 0 stands for a null board step.
        /// </summary>
        private int StepField;

        [DataMember]
        public int Step
        {
            get { return this.StepField; }
            set
            {
                if (this.StepField != value)
                {
                    this.StepField = value;
                    this.RaisePropertyChanged(Capitalize.With("Step"));
                }
            }
        }

        private int RoundField;

        [DataMember]
        public int Round
        {
            get { return this.RoundField; }
            set
            {
                if (this.RoundField != value)
                {
                    this.RoundField = value;
                    this.RaisePropertyChanged(Capitalize.With("Round"));
                }
            }
        }

        /// <summary>
        /// Set true by SendAction and SendReaction and false by Cancel, without raising a change
        /// notification.
        /// </summary>
        public bool IsPlotted { get; set; }

        /// <summary>
        /// Actions of the current step that reactions may answer; SelectedActionDataForReaction and
        /// the AI reaction path read from it.
        /// </summary>
        [DataMember]
        public ObservableCollection<ActionData> ActionDatasStepList { get; set; }

        [DataMember]
        public ObservableCollection<ActionData> ActionDatas { get; set; }

        [DataMember]
        public ObservableCollection<ReactionData> ReactionDatas { get; set; }

        public TacticsViewModel()
        {
            this.ActionDatas = new ObservableCollection<ActionData>();
            this.ReactionDatas = new ObservableCollection<ReactionData>();
            this.ActionDatasStepList = new ObservableCollection<ActionData>();
        }

        /// <summary>
        /// Clears any pending target request, then passes a copy of the ActionDatas list. Passing
        /// true marks this as an action plot, where SendReaction passes false.
        /// </summary>
        public void SendAction()
        {
            this.IsPlotted = true;
            UserDataManager.ActionManager.TargetRequest.Request = null;
            UserDataManager.ActionManager.AddRoundAction(Character, ActionDatas.ToList());
            UserDataManager.ActionManager.OnAddManualPlot(true);
        }
        /// <summary>
        /// The timer is off in three cases: the party is isolated and exactly one of the
        /// party-or-own characters is not a party member, the scenario is not read-only, or the
        /// user is an administrator. For example, a non-administrator in a read-only scenario
        /// without isolation gets true.
        /// </summary>
        public bool IsEnableTimer()
        {
            if (UserDataManager.BoardData.IsIsolatedByParty)
            {
                if (UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => !p.IsPartyMember).Count() == 1)
                    return false;
            }
            if (!UserDataManager.EditorManager.IsReadOnlyScneario)
                return false;
            if (UserDataManager.User.UserType == UserType.Administrator)
                return false;

            return true;
        }

        public void SendReaction(bool isCancelAfterCurrentStep)
        {
            this.IsPlotted = true;
            UserDataManager.ActionManager.TargetRequest.Request = null;
            UserDataManager.ActionManager.AddRoundReaction(Character, ReactionDatas.ToList(), isCancelAfterCurrentStep);
            UserDataManager.ActionManager.OnAddManualPlot(false);
        }

        /// <summary>
        /// アクションを行うのに必要なSPのチェックを行う処理
        /// </summary>
        /// <param name="requireSP">必要なSP</param>
        /// <returns>Trueなら成功</returns>
        private Task<bool> ConfirmSP(int requireSP)
        {
            // This check uses >=, so spending exactly the remaining SP also prompts. With
            // CurrentSP 5, requireSP 5 prompts and 4 does not, and a requirement of 0 never
            // prompts.
            if (requireSP >= Character.CurrentSP && requireSP > 0)
            {
                // SPが足りません。
                var message = "SPが足りません。SPがなくなると「気絶」状態になりますがよろしいですか？";
                return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Caution).ContinueWithHandled(p =>
                {
                    var result = p.Result;
                    // Only an explicit true answer continues; Cancel or any other result yields
                    // false.
                    if (result == true)
                        return true;

                    return false;
                });
            }

            // SPは足りている
            return TaskUtility.True;
        }
        /// <summary>
        /// 送信可能か
        /// </summary>
        /// <returns>Trueなら送信可能</returns>
        public Task<bool> ConfirmSend(int requireAP, int requireSP)
        {
            // While a main event runs, sending is refused at once with a log message and no
            // dialog.
            if (UserDataManager.EventManager.HasMainEvent)
            {
                UserDataManager.MainView.LogView.AddMessage("イベント中はアクションの決定ができません。");
                return TaskUtility.False;
            }

            // AP is confirmed before SP. Declining the AP dialog resolves false without showing
            // the SP dialog, so the user sees at most two prompts.
            var taskSource = new TaskCompletionSource<bool>();
            ConfirmAP(requireAP).ContinueWithOnDispatcher(p =>
            {
                if (p.Result)
                {
                    ConfirmSP(requireSP).PassThrough(taskSource);
                }
                else
                {
                    taskSource.SetResult(false);
                }
            });

            return taskSource.Task;
        }

        /// <summary>
        /// アクションを行うのに必要なAPのチェックを行う処理
        /// </summary>
        /// <param name="requireAP">必要なAP</param>
        /// <returns>Trueなら成功</returns>
        private Task<bool> ConfirmAP(int requireAP)
        {
            // Unlike the SP check this uses >, so spending exactly the remaining AP passes
            // silently. With CurrentAP 3, requireAP 3 returns true at once and 4 prompts.
            if (requireAP > Character.CurrentAP && requireAP > 0)
            {
                // APが足りません。
                var message = "APが足りません。一部の行動がキャンセルされる可能性がありますがよろしいですか？";
                return DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Caution).ContinueWithHandled(p =>
                {
                    var result = p.Result;
                    if (result == true)
                        return true;

                    return false;
                });
            }
            // APは足りている
            return TaskUtility.True;
        }

        public void SetActionDataStepList(IEnumerable<ActionData> actionDatas)
        {
            // Replaces the collection instance rather than refilling it, so anything holding the
            // previous collection keeps the old items.
            this.ActionDatasStepList = actionDatas.ToObservableCollection();
        }
        public void UpdateState()
        {
            // The board's Round and Step are shown one higher: Board.Round 0 with Step 2 gives
            // Round 1, Step 3.
            this.Round = UserDataManager.Character.Board.Round + 1;
            if (UserDataManager.Character.Board.Step == null)
            {
                this.Step = 0;
            }
            else
            {
                this.Step = UserDataManager.Character.Board.Step.Value + 1;
            }
        }

        public void Cancel()
        {
            this.IsPlotted = false;

            // Withdraws the plot from the slot that matches the mode, the round for actions or the
            // current step for reactions. It then broadcasts a RoundActionMessage with null data
            // for this character.
            var message = new RoundActionMessage();
            message.TargetCharacterId = Character.Id;
            message.SerializedData = null;

            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                message.Type = RoundActionType.Action;
                // SetPlotAsync is not awaited, so the message below is sent without waiting for
                // the plot to be cleared.
                UserDataManager.ActionManager.Round.SetPlotAsync(Character.Id, null);
            }
            else if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
            {
                message.Type = RoundActionType.Reaction;
                UserDataManager.ActionManager.Round.Step.SetPlotAsync(Character.Id, null);
            }

            UserDataManager.QuestNotesClient.SendMessage(message, true);
        }

        /// <summary>
        /// Raised once per item produced by AddBeforeAction or SetActionsByAI; this class does not
        /// add those items to ActionDatas or ReactionDatas itself.
        /// </summary>
        public event EventHandler<EventArgs<ActionDataBase>> ActionAdded;
        protected virtual void OnActionAdded(EventArgs<ActionDataBase> e)
        {
            if (ActionAdded != null)
                ActionAdded(this, e);
        }

        public void AddBeforeAction(IEnumerable<ActionData> actionDatas)
        {
            // Each earlier action gets a non-null Wills list. Skills and items also get their
            // EffectableData, looked up by EffectableDataId.
            foreach (var actionData in actionDatas)
            {
                if (actionData.Wills == null)
                    actionData.Wills = new List<WillType>();

                if (actionData.ActionType == ActionType.Skill)
                {
                    actionData.EffectableData = DataContainerManager.CharacterSkillContainer.Get(actionData.EffectableDataId);
                }
                else if (actionData.ActionType == ActionType.Item)
                {
                    actionData.EffectableData = DataContainerManager.CharacterItemContainer.Get(actionData.EffectableDataId);
                }


                // Only in Action mode are other action types given a default effect and announced
                // through ActionAdded. In other modes the items are prepared but no event is
                // raised.
                if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
                {
                    if (actionData.ActionType != ActionType.Skill && actionData.ActionType != ActionType.Item)
                        actionData.EffectableData = DefaultActionFactory.GetDefaultAction(actionData.ActionType);

                    OnActionAdded(new EventArgs<ActionDataBase>(actionData));
                }
            }
        }

        public void SetActionsByAI()
        {
            // In Action mode the AI actions are announced at once. Reaction mode first loads the
            // step's actions and announces reactions only after every load finishes.
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Action)
            {
                var creator = new ActionCreator(Character);
                foreach (var actionData in creator.Create())
                {
                    OnActionAdded(new EventArgs<ActionDataBase>(actionData));
                }
            }
            else if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Reaction)
            {
                var creator = new ReactionCreator(Character);

                // The character's own planned actions go to the reaction creator as a plot.
                var plot = new ActionPlotItem(Character) { ActionDatas = ActionDatas.ToList() };
                var clones = ActionDatasStepList.CloneList();
                var taskActions = clones.Select(p => p.Load());

                UserDataManager.AsyncContext.WhenAll(taskActions).ContinueWithOnDispatcher(_ =>
                {
                    // Only loaded step actions whose Character is set are offered to the reaction
                    // creator.
                    var reactions = creator.Create(clones.Where(p2 => p2.Character != null), plot);

                    foreach (var actionData in reactions)
                    {
                        OnActionAdded(new EventArgs<ActionDataBase>(actionData));
                    }
                });
            }
        }

        public void Clear()
        {
            // ActionDatasStepList is left as is; only the character's own plans are cleared.
            ReactionDatas.Clear();
            ActionDatas.Clear();
        }

        public ActionData SelectedActionDataForReaction
        {
            get
            {
                // Returns the selected action if it belongs to the current step. For a selected
                // reaction it returns the step action with the reaction's ActionId, and otherwise
                // null.
                var action = this.SelectedActionData as ActionData;
                if (action != null && ActionDatasStepList.Any(p => p.Id == action.Id))
                {
                    return action;
                }

                var reaction = this.SelectedActionData as ReactionData;
                if (reaction != null)
                {
                    var actionForReaction = ActionDatasStepList
                        .Where(p => p.Id == reaction.ActionId)
                        .FirstOrDefault();
                    if (actionForReaction != null)
                        return actionForReaction;
                }
                return null;
            }
        }

        private IActionData _selectedActionData;
        /// <summary>
        /// Any assignment, even of the same value, first refreshes the old actor and target, then
        /// flashes the new one unless its target is unknown. No property change is raised.
        /// </summary>
        public IActionData SelectedActionData
        {
            get { return this._selectedActionData; }
            set
            {
                if (this._selectedActionData != null)
                {
                    RefreshBeforeTarget(this._selectedActionData);
                }

                this._selectedActionData = value;

                if (this._selectedActionData != null
                    && this._selectedActionData.IsTargetUnknown() == false)
                {
                    FlashActionTarget(this._selectedActionData);
                }
            }
        }

        /// <summary>
        /// 以前の情報を更新する
        /// </summary>
        /// <param name="action"></param>
        private void RefreshBeforeTarget(IActionData action)
        {
            // Refreshes the actor's and the target's board objects. An action without a target
            // instead clears the board's action-target tip colors.
            if (!string.IsNullOrEmpty(action.CharacterId))
            {
                var board = UserDataManager.Scene.GetBoardObject(action.CharacterId);
                if (board != null)
                {
                    board.View.Refresh(true);
                }
            }

            if (!string.IsNullOrEmpty(action.TargetCharacterId))
            {
                var target = UserDataManager.Scene.GetBoardObject(action.TargetCharacterId);
                if (target != null)
                {
                    target.View.Refresh(true);
                }
            }
            else
            {
                UserDataManager.MainView
                    .BoardView.ViewModel.RemoveTipColor(TipColorType.ActionTarget);
            }
        }

        /// <summary>
        /// 対象をフラッシュさせる
        /// </summary>
        /// <param name="action"></param>
        private void FlashActionTarget(IActionData action)
        {
            // The actor flashes and the target is selected, then the board tip colors are set for
            // this action.
            if (!string.IsNullOrEmpty(action.CharacterId))
            {
                var board = UserDataManager.Scene.GetBoardObject(action.CharacterId);
                if (board != null)
                {
                    board.View.Flash(true);
                }
            }

            if (!string.IsNullOrEmpty(action.TargetCharacterId))
            {
                var target = UserDataManager.Scene.GetBoardObject(action.TargetCharacterId);
                if (target != null)
                {
                    target.View.Select();
                }
            }

            UserDataManager.MainView.BoardView.ViewModel.ChangeTipColorByActionTarget(action);
        }
    }
}
