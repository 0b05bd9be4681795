/*
 * Shows the usable actions as a fanned row of draggable cards and reports which card the player
 * picks. Cards are rebuilt from an ActionHand when the tactics mode changes or when the operated
 * character's hand changes. Card overlays are refreshed when the target action changes. These
 * updates arrive through handlers on UserDataManager objects that are attached in the constructor
 * and detached on Unloaded. Touching a card raises the fan through Activate and focuses the view.
 * Losing focus to something outside the cards, or picking a card by double click or pan, lowers it
 * again through Inactivate.
 */
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using System;
using QuestNotesCommon.Manager;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.Utility;

namespace QuestNotesClientHtml.View.Main
{
    public class CardHandView : HtmlControlBase
    {
        /// <summary>
        /// Cards are kept in the same order as the actions they were built from, and IsHandChanged
        /// relies on that order.
        /// </summary>
        List<DetailCardView> _cards;
        /// <summary>
        /// Starts from UserDataManager.Character and is replaced with the operated character's hand
        /// on each ActionHandChanged.
        /// </summary>
        ActionHand _hand;

        public event System.EventHandler<EventArgs<IEffectableData>> CardSelected;
        protected virtual void OnCardSelected(IEffectableData data)
        {
            if (CardSelected != null)
            {
                CardSelected(this, new EventArgs<IEffectableData>(data));
            }

            // Collapses the fan after every selection, whether or not any handler is attached.
            Inactivate();
        }

        public CardHandView()
            : base()
        {
            InitializeComponent();
            _hand = new ActionHand(UserDataManager.Character);
            _cards = new List<DetailCardView>();

            UserDataManager.ActionManager.ModeChanged += ActionManager_ModeChanged;
            UserDataManager.ActionManager.TargetRequest.RequestActionChanged += TargetRequest_RequestActionChanged;
            UserDataManager.ActionManager.TargetRequest.TargetActionChanged += TargetRequest_TargetActionChanged;
            UserDataManager.OperateContext.ActionHandChanged += OperateContext_ActionHandChanged;

            Unloaded += CardHandView_Unloaded;
            LostFocus += CardHandView_LostFocus;
        }

        /// <summary>
        /// Compares comma-joined id sequences, so the same ids in another order count as a change.
        /// For example, hand 3,5 against cards 5,3 returns true, and an empty hand against no cards
        /// returns false.
        /// </summary>
        bool IsHandChanged(IEnumerable<ActionDataBase> hands)
        {
            var handIds = string.Join(",", hands.Select(p => p.EffectableDataId));
            var cardIds = string.Join(",", _cards.Select(p => p.Action.EffectableDataId));
            return handIds != cardIds;
        }

        void CardHandView_LostFocus(object sender, System.EventArgs e)
        {
            // Collapses only when focus has moved to something that is neither a card nor this
            // view, so moving between cards keeps the fan raised.
            if (_cards.Contains(FocusManager.GetFocusedControl()) == false && this != FocusManager.GetFocusedControl())
            {
                Inactivate();
            }
        }

        void CardHandView_Unloaded(object sender, System.EventArgs e)
        {
            // Detaches from the shared UserDataManager objects so they stop calling into an
            // unloaded view. These lines must mirror the subscriptions made in the constructor.
            UserDataManager.ActionManager.ModeChanged -= ActionManager_ModeChanged;
            UserDataManager.ActionManager.TargetRequest.RequestActionChanged -= TargetRequest_RequestActionChanged;
            UserDataManager.ActionManager.TargetRequest.TargetActionChanged -= TargetRequest_TargetActionChanged;
            UserDataManager.OperateContext.ActionHandChanged -= OperateContext_ActionHandChanged;
        }

        void TargetRequest_RequestActionChanged(object sender, EventArgs<ActionDataBase> e)
        {
            // Visibility follows whether RequestAction is null, so the hand toggles as a request
            // action is set or cleared.
            Visibility = (UserDataManager.ActionManager.TargetRequest.RequestAction == null).ToVisible();
        }

        void TargetRequest_TargetActionChanged(object sender, EventArgs<IActionData> e)
        {
            // The work is queued on the dispatcher. Overlays are only updated in Game mode; in
            // other modes they keep their last state.
            UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
            {
                if (UserDataManager.ActionManager.TacticsMode == TacticsMode.Game)
                {
                    // Iterates a copy so that a rebuild of _cards while the loop runs does not
                    // break enumeration.
                    foreach (var card in _cards.ToList())
                    {
                        var action = card.Action;
                        var isEffectable = _hand.IsEffectalbe(action, UserDataManager.ActionManager.TargetRequest.TargetAction);
                        // Shows the overlay on any card the hand cannot apply to the current
                        // target action.
                        card.OverlayVisibility = (!isEffectable).ToVisible();
                    }
                }
            });
        }

        void OperateContext_ActionHandChanged(object sender, System.EventArgs e)
        {
            // Uses the operated character rather than UserDataManager.Character, so the hand
            // follows whichever character is being operated.
            _hand = new ActionHand(UserDataManager.OperateContext.GetCharacter());
            var actions = _hand.GetActions(UserDataManager.ActionManager.TacticsMode).ToList();

            // Skips the rebuild when the same actions arrive in the same order, so existing cards
            // keep their layout and handlers.
            if (IsHandChanged(actions))
            {
                AddCard(actions);
            }
        }

        void ActionManager_ModeChanged(object sender, EventArgs<TacticsMode> e)
        {
            // Always rebuilds without a change check, because the same hand yields different
            // actions per mode.
            AddCard(_hand.GetActions(e.Value));
        }

        /// <summary>
        /// Replaces every card by clearing both the list and the child controls, then lays the new
        /// cards out around the middle index. Empty input just leaves the view empty.
        /// </summary>
        void AddCard(IEnumerable<ActionDataBase> actions)
        {
            _cards.Clear();
            Clear();
            int i = 0;
            // Integer division picks the centre index. For example, 5 actions give 2, so xdiff
            // runs -4,-2,0,2,4. 4 actions also give 2, so xdiff runs -4,-2,0,2 and the row is not
            // symmetric.
            var average = actions.Count() / 2;

            foreach (var action in actions)
            {
                // Copied so that each lambda below captures its own action.
                var cardAction = action;
                var card = new DetailCardView();
                card.IsDraggable = true;
                card.DetailData = action.EffectableData;
                card.Action = action;

                var xdiff = (i - average) * 2;
                // Trace for xdiff -4: the first value is Screen.Width/2 - 100 - 80 and the second
                // is Screen.Height - 116, so the second value grows by |xdiff| away from the
                // centre. Activate and Inactivate recompute the same layout.
                card.AsAbosolute(Screen.Width / 2 - 100 + xdiff * 20, Screen.Height - 120 + Math.Abs(xdiff), i, 1, xdiff);

                card.Container.TouchEnded += (s, e) =>
                {
                    // Focusing after activating lets LostFocus collapse the fan later.
                    Activate();
                    Focus();
                };

                // Double click and pan both select the action and raise CardSelected.
                card.Container.DoubleClicked += (s, e) =>
                {
                    SelectAction(cardAction);
                    OnCardSelected(cardAction.EffectableData);
                };

                QuestNotesClientHtml.Utility.DetailUtility.BindEvent(card.Container, action.EffectableData);
                
                card.Panned += (s, e) =>
                {
                    SelectAction(cardAction);
                    OnCardSelected(cardAction.EffectableData);
                };

                Add(card);
                _cards.Add(card);

                i += 1;
            }
        }

        void SelectAction(ActionDataBase actionData)
        {
            // Passes the front tactics view model's AddAction and its current reaction target to
            // the action's own Invoke.
            Action<ActionDataBase> addAction = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().GetFrontTacticsViewModel().AddAction;
            var reactionTarget = QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().GetFrontTacticsViewModel().SelectedActionDataForReaction;
            actionData.Invoke(addAction, reactionTarget);
        }

        /// <summary>
        /// Marks the container active and redraws the cards with twice the spacing (40 per xdiff)
        /// and Screen.Height - 250 as the second value. Inactivate reverses both changes.
        /// </summary>
        private void Activate()
        {
            container.AddCssClass("active");

            var i = 0;
            var average = _cards.Count() / 2;
            foreach (var card in _cards)
            {
                var xdiff = (i - average) * 2;
                card.AsAbosolute(Screen.Width / 2 - 100 + xdiff * 40, Screen.Height - 250 + Math.Abs(xdiff), 1, 1, xdiff);
                i += 1;
            }
        }

        /// <summary>
        /// Restores spacing 20 and Screen.Height - 120, which is the AddCard layout except that the
        /// third argument is fixed at 1.
        /// </summary>
        private void Inactivate()
        {
            container.RemoveCssClass("active");

            var i = 0;
            var average = _cards.Count() / 2;
            foreach (var card in _cards)
            {
                var xdiff = (i - average) * 2;
                card.AsAbosolute(Screen.Width / 2 - 100 + xdiff * 20, Screen.Height - 120 + Math.Abs(xdiff), 1, 1, xdiff);
                i += 1;
            }
        }

        HtmlElement container;
        private void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
