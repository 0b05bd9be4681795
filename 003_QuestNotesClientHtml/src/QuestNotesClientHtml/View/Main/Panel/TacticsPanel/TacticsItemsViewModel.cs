/*
 * Keeps the tactics panel's planned actions in step with a list of display items, and routes newly
 * added actions and reactions. Actions arrive through AddAction, either called directly or from
 * the inherited ActionAdded event. ActionData values go into ActionDatas, whose change handler
 * builds, clears or removes the matching TacticsActionItem wrappers in ActionViewItems.
 * ReactionData values are passed on through ReactionAdded. LoadReactionItems hands the current
 * step list to RoundActionDemanded listeners, and AddResult paces the display of results with a
 * delay.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class TacticsItemsViewModel : TacticsViewModel
    {
        bool IsToActionCancelField;
        [Bindable]
        public bool IsToActionCancel
        {
            get { return this.IsToActionCancelField; }
            set
            {
                // Raising the change only when the value differs keeps bound views from refreshing
                // when the same value is set again.
                if (this.IsToActionCancelField != value)
                {
                    this.IsToActionCancelField = value;
                    this.RaisePropertyChanged(Capitalize.With("IsToActionCancel"));
                }
            }
        }

        bool IsActionEditableField;
        [Bindable]
        public bool IsActionEditable
        {
            get { return this.IsActionEditableField; }
            set
            {
                if (this.IsActionEditableField != value)
                {
                    this.IsActionEditableField = value;
                    this.RaisePropertyChanged(Capitalize.With("IsActionEditable"));
                }
            }
        }

        [Bindable]
        public ObservableCollection<TacticsActionItem> ActionViewItems { get; set; }

        public event EventHandler<QuestNotesCommon.Extend.EventArgs<ReactionData>> ReactionAdded;

        protected virtual void OnReactionAdded(QuestNotesCommon.Extend.EventArgs<ReactionData> e)
        {
            if (ReactionAdded != null) ReactionAdded(this, e);
        }

        public TacticsItemsViewModel()
        {
            this.ActionViewItems = new ObservableCollection<TacticsActionItem>();
            // Subscribing here makes every later change to ActionDatas show up in ActionViewItems.
            ActionDatas.CollectionChanged += ActionDatas_CollectionChanged;
            ActionAdded += TacticsItemsViewModel_ActionAdded;
        }

        private void TacticsItemsViewModel_ActionAdded(object sender, QuestNotesCommon.Extend.EventArgs<ActionDataBase> e)
        {
            this.AddAction(e.Value);
        }

        public void AddAction(ActionDataBase action)
        {
            // An ActionData is accepted only while fewer than 7 are planned, so when 7 are already
            // present a new one is dropped without notice.
            if (action is ActionData && ActionDatas.Count < 7)
            {
                this.ActionDatas.Add(action as ActionData);
            }

            if(action is ReactionData)
            {
                OnReactionAdded(new QuestNotesCommon.Extend.EventArgs<ReactionData>(action as ReactionData));
            }
        }

        public void LoadReactionItems()
        {
            // The listener gets the step list held by the base class, and TacticsReactionView
            // builds its timeline from it.
            OnRoundActionDemanded(new QuestNotesCommon.Extend.EventArgs<IEnumerable<ActionData>> (
                ActionDatasStepList
            ));
        }

        public event EventHandler<QuestNotesCommon.Extend.EventArgs<IEnumerable<ActionData>>> RoundActionDemanded;

        protected virtual void OnRoundActionDemanded(QuestNotesCommon.Extend.EventArgs<IEnumerable<ActionData>> e)
        {
            if (RoundActionDemanded != null) RoundActionDemanded(this, e);
        }

        private void ActionDatas_CollectionChanged(object sender,NotifyCollectionChangedEventArgs e)
        {
            // Only Reset, Add and Remove are mirrored, so a Replace or Move in ActionDatas leaves
            // ActionViewItems unchanged.
            if(e.Action == NotifyCollectionChangedAction.Reset)
            {
                ActionViewItems.Clear();
            }
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ActionData item in e.NewItems)
                {
                    // RefreshRevision is called on each added action before it is wrapped, so the
                    // display item is built from the refreshed action.
                    item.RefreshRevision();
                    this.ActionViewItems.Add(new TacticsActionItem(item));
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ActionData oldItem in e.OldItems)
                {
                    // アイテムであれば、一時削除中のアイテムを元に戻す
                    if (oldItem.IsItem)
                    {
                        var characterItem = oldItem.EffectableData as CharacterItem;
                        characterItem.IsTempDelete = false;
                        UserDataManager.Character.CharacterBase.CharacterItem.Add(characterItem);
                    }

                    // First throws when no display item has the removed Id, so ActionViewItems
                    // must hold a wrapper for every entry in ActionDatas.
                    ActionViewItems.Remove(ActionViewItems.First(p => p.ActionData.Id == oldItem.Id));
                }
            }
        }

        public Task AddResult(ResultData resultData)
        {
            // A result whose acting character has no board object completes at once; any other
            // result returns a task that finishes after half of EffectInterval in milliseconds,
            // for example 400 when the interval is 800.
            if (resultData.ActionData.Character == null || resultData.ActionData.Character.BoardObject == null)
            {
                return TaskUtility.True;
            }
            return
                UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(UserDataManager.ConfigData.EffectInterval / 2));
        }
    }
}
