/*
 * Keeps the colored tip ranges shown on the board, at most one per TipColorType, and reports each
 * add or removal through ChangedTipColorByRange. The public entry points turn action or effect
 * data into a location and Range and pass them to ChangeTipColor, which replaces the tip of that
 * type. Removing a tip also re-announces the remaining tips that overlap it, so listeners can
 * repaint the squares they share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Target;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.ViewModel.Board
{
    using Range = QuestNotesCommon.Model.Target.Range;
    public class BoardViewModel
    {
        /// <summary>
        /// Only ChangeTipColor adds entries, so there is at most one entry per TipColorType.
        /// </summary>
        ObservableCollection<TipColorRange> _tipColors;

        public BoardViewModel()
        {
            _tipColors = new ObservableCollection<TipColorRange>();
            _tipColors.CollectionChanged += _tipColors_CollectionChanged;
        }

        /// <summary>
        /// Only Add and Remove are handled; Clear raises Reset, which falls through without firing
        /// any event.
        /// </summary>
        void _tipColors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var tipColor in e.NewItems.OfType<TipColorRange>())
                    OnChangedTipColorByRange(tipColor, false);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems.OfType<TipColorRange>())
                {
                    OnChangedTipColorByRange(oldItem, true);

                    // The removed item is already gone from _tipColors here, so only remaining
                    // tips that TipColorRange.IsCollided reports as overlapping it are
                    // re-announced, with isDelete false.
                    foreach (var tipTarget in _tipColors.Where(p2 => p2.IsCollided(oldItem)))
                    {
                        OnChangedTipColorByRange(tipTarget, false);
                    }
                }
            }

        }

        public event EventHandler<ChangeTipEventArgs> ChangedTipColorByRange;
        protected virtual void OnChangedTipColorByRange(TipColorRange tipColor, bool isDelete)
        {
            if (ChangedTipColorByRange != null)
                ChangedTipColorByRange(this, new ChangeTipEventArgs(tipColor, isDelete));
        }

        #region モード関係

        public void ChangeTipColorByEffect(Model.Board.Location location, ActionDataBase actionData)
        {
            var range = actionData.GetTargetRange();
            if (range == null)
                ChangeTipColor(location, new Range(0), TipColorType.Effect);
            else
                ChangeTipColor(location, range, TipColorType.Effect);
        }

        private void ChangeTipColor(Model.Board.Location location, Range range, TipColorType type)
        {
            var tipTarget = new TipColorRange(location, range, type);
            // Removing first means listeners see the old tip's delete and its overlap redraws
            // before the new tip's add.
            RemoveTipColor(type);
            _tipColors.Add(tipTarget);
        }

        public void RemoveTipColor(TipColorType type)
        {
            var tipTarget = _tipColors.Where(p => p.Type == type).FirstOrDefault();
            if (tipTarget != null)
                _tipColors.Remove(tipTarget);
        }
        #endregion
        public void ChangeTipColorByActionTarget(IActionData actionData)
        {
            var range = actionData.GetTargetRange();
            if (range != null)
                ChangeTipColor(actionData.Location, range, TipColorType.ActionTarget);
            else
            {
                // With no range and no target character id, the tip sits at the action's location
                // with Range(0); if a target character id is set, nothing changes and any earlier
                // ActionTarget tip stays.
                if (string.IsNullOrEmpty(actionData.TargetCharacterId))
                    ChangeTipColor(actionData.Location, new Range(0), TipColorType.ActionTarget);
            }
            
        }

        public void ChangeTipColorByActionRange(ActionDataBase actionData , Model.Board.Location? location = null)
        {

            var character = DataContainer.DataContainerManager.CharacterContainer.Get(actionData.CharacterId);
            var skill = actionData.EffectableData as Model.Entity.CharacterSkill;
            // Nothing changes unless the acting character is found and the effectable data is a
            // CharacterSkill.
            if (character != null && skill != null)
            {
                
                var range = actionData.GetActionRange();
                var moverange = GetTotalMoveRange(actionData);
                // The maximum grows by the total move distance and the minimum stays, e.g. action
                // range Max 2, Min 1 with moves summing to 3 gives Range(5, 1).
                var totalRange = new Range(range.Max + moverange, range.Min);

                if (location == null)
                    ChangeTipColor(character.Location, totalRange, TipColorType.Action);
                else
                    ChangeTipColor(location.Value, totalRange, TipColorType.Action);
                }
            }
        public int GetTotalMoveRange(IActionData actionData)
        {
            // Walks the effects together with their chained effects, runs each Move effect with a
            // null second argument so its EffectData.ActualValue is filled, and sums those values;
            // with no Move effects the result is 0.
            return actionData.EffectList.Flaten(p => p.ChainedEffect).Where(p => p.ClientEffectType == Model.Effect.EffectType.Move).Select(p => p.GetEffect()).Sum(p =>
            {
                p.Run(actionData , null);
                return p.EffectData.ActualValue;
            });
        }
        public void Clear()
        {
            _tipColors.Clear();
        }
    }
}
