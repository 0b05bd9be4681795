/*
 * Keeps one plan item per character that needs to act, and raises Completed once no item's
 * ActionDatas is null any more. InitializePlots fills PlotItems from the scene's attending
 * characters through the subclass's CreatePlot. SetPlotAsync loads the given actions and then
 * stores them through SetPlot. RemovePlotItem and AddActionPlotItem adjust items as characters
 * leave or join during a phase. A null ActionDatas means the character's plan is still awaited and
 * an empty list means the character will do nothing. _plotLocker guards PlotItems and the lists of
 * its items, and plan changes take effect only while the action manager's TacticsMode equals
 * HandledTacticsMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Action.Plot
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// アクション計画ライダーのベースクラスです。
    /// アクション開始フェーズ、アクション作成フェーズでフェーズ開始時リセットする計画ライダーです。
    /// </summary>
    /// <typeparam name="T">計画ライダーモデル</typeparam>
    /// <typeparam name="TAction">アクションモデル</typeparam>
    public abstract class ActionPlotBundllerBase<T, TAction>
        where T : ActionPlotItemBase<TAction> 
        where TAction : ActionDataBase
    {

        protected ActionPlotBundllerBase()
        {
            // PlotItems starts empty, and IsCompleted returns true for an empty list, until
            // InitializePlots or SetPlot adds items.
            PlotItems=new List<T>();
        }

        public List<T> PlotItems { get; set; }
        public event EventHandler Completed;
        /// <summary>
        /// IsCompleted takes this lock again from inside the other locked methods; this works
        /// because C# monitor locks are reentrant.
        /// </summary>
        private readonly object _plotLocker = new object();

        /// <summary>
        /// アクション計画を立てれたときをCompletedします。
        /// </summary>
        private void OnPlotSet()
        {
            // Called after a plan changes; if every item has a plan at that moment, the event
            // fires.
            if (IsCompleted())
            {
                OnCompleted();
            }
        }

        protected virtual void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, new EventArgs());
            }
        }

        protected abstract bool HasValidAI(Character character);

        protected void InitializePlots()
        {
            PlotItems.Clear();
            // Only characters for which IsRequireActionItem is true get an item, and each item
            // starts with whatever list the item constructor leaves, which is null for characters
            // still waiting for a plan.
            foreach (var character in UserDataManager.Scene.GetAttendCharacters(false, true).Where(p => p.IsRequireActionItem()))
            {
                var item = CreatePlot(character);
                PlotItems.Add(item);
            }
        }

        protected abstract T CreatePlot(Character character);

        public bool IsCompleted()
        {
            lock (_plotLocker)
            {
                // An empty list counts as planned, so only a null list holds back completion.
                return PlotItems.Where(p => p.ActionDatas == null).Any() == false;
            }
        }

        private Task LoadActionData(string characterId, IEnumerable<ActionDataBase> actionDatas)
        {
            // Null input resolves at once, so the continuation still runs SetPlot, which stores
            // null and marks the character as unplanned again.
            if (actionDatas == null)
            {
                return TaskUtility.True;
            }

            //キャラクター情報が無い場合の設定
            foreach (var actionData in actionDatas)
            {
                // The owning character's id is written onto every action before any load starts.
                actionData.CharacterId = characterId;
            }

            // All loads run together, and the returned task finishes when every one of them has
            // finished.
            return UserDataManager.AsyncContext.WhenAll(actionDatas.Select(p => p.Load()));
        }

        public Task SetPlotAsync(string characterId, IEnumerable<TAction> actionDatas)
        {
            // SetPlot runs as a continuation after the loads, so the plan is stored only once its
            // actions are loaded.
            return LoadActionData(characterId, actionDatas).ContinueWithHandled(p => SetPlot(characterId, actionDatas));
        }

        public void RemovePlotItem(string characterId, bool isDelete)
        {
            lock (_plotLocker)
            {
                // The state before the change is captured so that OnPlotSet runs only on a change
                // from incomplete to complete.
                var beforeStatus = IsCompleted();

                var item = PlotItems.Where(p => p.CharacterId == characterId).FirstOrDefault();
                if (item != null)
                {
                    // Example: with three items, one of them still null, removing that character
                    // with isDelete false gives it an empty list; IsCompleted goes from false to
                    // true and Completed fires.
                    if (isDelete)
                    {
                        PlotItems.Remove(item);
                    }
                    else if (UserDataManager.ActionManager.TacticsMode == HandledTacticsMode && item.ActionDatas == null)
                    {
                        //準備中の場合で、Logoutの条件であれば、IsInvoluntaryはtrueです。
                        //ただし、ActionsLogoutのキャラクターは省きます。
                        //準備中以降の場合で、Logoutの条件であれば、ActionDatasはnullではありえないです。
                        item.IsInvoluntary = true;
                        item.ActionDatas = new List<TAction>();
                    }

                    //使用後にセットするときに動く。
                    if (UserDataManager.ActionManager.TacticsMode == HandledTacticsMode && beforeStatus == false)
                    {
                        OnPlotSet();
                    }
                }
            }
        }

        /// <summary>
        /// アクション計画を立てます。
        /// </summary>
        /// <param name="characterId">キャラクターのID</param>
        /// <param name="actionDatas">実行アクション</param>
        private void SetPlot(string characterId, IEnumerable<TAction> actionDatas)
        {
            lock (_plotLocker)
            {
                // Plans that arrive outside the handled phase are dropped, including a plan whose
                // load finished after the phase changed.
                if (UserDataManager.ActionManager.TacticsMode != HandledTacticsMode)
                {
                    return;
                }

                var item = PlotItems.Where(p => p.CharacterId == characterId).FirstOrDefault();
                if (item == null)
                {
                    // A character that has no item yet gets one created from the character
                    // container before its plan is stored.
                    var character = DataContainerManager.CharacterContainer.Get(characterId);
                    item = CreatePlot(character);
                    PlotItems.Add(item);
                }

                if (actionDatas != null)
                {
                    // ToList stores a new list, so later changes to the caller's sequence do not
                    // reach the stored plan.
                    item.ActionDatas = actionDatas.ToList();
                }
                else
                {
                    item.ActionDatas = null;
                }
                // Completion is checked here only when IsBoardEventNotifier is set; otherwise
                // storing a plan raises nothing.
                if (UserDataManager.IsBoardEventNotifier)
                {
                    //ProcessFinishedで行動計画を立てるようになっているから移動時に呼ぶイベントは作らない。
                    OnPlotSet();
                }
            }
        }

        /// <summary>
        /// The phase this bundler owns; SetPlot, and the involuntary handling in RemovePlotItem and
        /// AddActionPlotItem, act only while the action manager reports this mode.
        /// </summary>
        protected abstract TacticsMode HandledTacticsMode { get; }

        /// <summary>
        /// アクションリストを新しくキャラクターのアクションを作成します。
        /// </summary>
        /// <param name="character">新規追加するキャラクター</param>
        public virtual void AddActionPlotItem(Character character)
        {
            if (UserDataManager.IsBoardEventNotifier == false)
            {
                return;
            }

            if (character.IsRequireActionItem() == false)
            {
                return;
            }

            // TacticsMode.None means no planning phase is running, so no item is added or reset.
            if (UserDataManager.ActionManager.TacticsMode == TacticsMode.None)
            {
                ////行動の実行中はしない。
                return;
            }

            lock (_plotLocker)
            {
                //行動計画書の作成を行っていない可能性もある点に注意する。
                //該当IDが存在しない場合、ただちに新規登録
                var item = PlotItems.Where(p => p.CharacterId == character.Id).FirstOrDefault();
                if (item == null)
                {
                    //新規に使用する場合はActionsLogoutではない。
                    var plot = CreatePlot(character);
                    // A character that joins mid-phase gets an empty plan, so it counts as planned
                    // and does not hold back Completed.
                    plot.ActionDatas = new List<TAction>();
                    PlotItems.Add(plot);
                    return;
                }
                // An item flagged involuntary by RemovePlotItem or by the item constructor is
                // cleared when the character is added back. In the handled mode its plan returns
                // to null, so a new plan must be set before completion, and no completion check
                // runs here.
                if (item.IsInvoluntary)
                {
                    item.IsInvoluntary = false;
                    if (UserDataManager.ActionManager.TacticsMode == HandledTacticsMode)
                    {
                        //ポリモーフィックや召喚など元々のキャラクターがActionList設定してなかった場合に強制的にnullにします。
                        item.ActionDatas = null;
                    }
                }
            }
        }

    }
}
