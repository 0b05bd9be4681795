/*
 * One character's row in the tactics timeline. A TimeLineViewModel holds the character and a
 * collection of TacticsReactionItem entries, which AddTimeLineAction appends using the speed count
 * given at construction. Page script calls the ScriptCallable methods with an index into that
 * collection. Tap and TapReaction raise SelectedActionChanged with that item's action data. The
 * hover methods show or hide the item's character, effect or target. DeleteAt clears an item's
 * reaction and EditWill opens a menu that edits its wills. The tap and hover work goes through
 * TaskContext.RunOnContext, while DeleteAt and EditWill run directly.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using QuestNotesClientHtml.View.Main.Panel.TacticsPanel;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.Extend;
using Newtonsoft.Json.Linq;
using QuestNotesCommon.Model.Action;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    using Model = QuestNotesCommon.Model;

    /// <summary>
    /// Data the page binds to: the row's character and its ordered action items.
    /// </summary>
    public class TimeLineViewModel : StructuralObjectBase
    {
        [Bindable]
        public ObservableCollection<TacticsReactionItem> ActionViewItems { get; set; }

        [Bindable]
        public Model.Entity.Character Character { get; set; }

        public TimeLineViewModel()
        {
            ActionViewItems = new ObservableCollection<TacticsReactionItem>();
        }
    }

    public class TimeLineItemView : HtmlControlBase
    {
        /// <summary>
        /// Number of distinct speeds, fixed per row and passed to every item it adds.
        /// </summary>
        private int _speedDistinct;

        private HtmlElement container;

        public const int SpeedMarginLeft = 8;

        /// <summary>
        /// Returns null when DataContext holds anything other than a TimeLineViewModel.
        /// </summary>
        public TimeLineViewModel ViewModel
        {
            get
            {
                return DataContext as TimeLineViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        public TimeLineItemView(Model.Entity.Character character, int speedDistinct)
        {
            InitializeComponent();
            // The constructor creates the view model, so ViewModel is set unless it is replaced
            // later.
            DataContext = new TimeLineViewModel() { Character = character };
            _speedDistinct = speedDistinct;
        }

        public event EventHandler<EventArgs<IActionData>> SelectedActionChanged;
       
        protected virtual void OnSelectedActionChanged(IActionData actionData)
        {
            // Raised only when there are subscribers.
            if (SelectedActionChanged != null)
            {
                SelectedActionChanged(this, new EventArgs<IActionData>(actionData));
            }
        }

        public void AddTimeLineAction(ActionData actionData, int speedIndex)
        {
            // The item's position in ActionViewItems is the index the page script later passes
            // back. For example, the third action added is reached with index 2.
            var item = new TacticsReactionItem(actionData, _speedDistinct, speedIndex);
            ViewModel.ActionViewItems.Add(item);
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int>))]
        public void Tap(int index)
        {
            TaskContext.RunOnContext(() =>
            {
                // An index outside the collection throws ArgumentOutOfRangeException from the
                // indexer.
                var item = ViewModel.ActionViewItems[index];
                OnSelectedActionChanged(item.ActionData);
            });
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int>))]
        public void TapReaction(int index)
        {
            TaskContext.RunOnContext(() =>
            {
                // Behaves like Tap and reports the item's action data, not its reaction data.
                var item = ViewModel.ActionViewItems[index];
                OnSelectedActionChanged(item.ActionData);
            });
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int, bool>))]
        public void Hover(int index, bool hover)
        {
            TaskContext.RunOnContext(() =>
            {
                var item = ViewModel.ActionViewItems[index];

                if (item != null)
                {
                    // Shows the acting character while hovered and hides it when hover is false.
                    item.ActionData.Character.ChangeVisiblity(hover);
                }
            });
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int, bool>))]
        public void HoverAction(int index, bool hover)
        {
            TaskContext.RunOnContext(() =>
            {
                var item = ViewModel.ActionViewItems[index];

                if (item != null)
                {
                    // Toggles the item's effect the same way.
                    item.ActionData.EffectableData.ChangeVisiblity(hover);
                }
            });
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int, bool>))]
        public void HoverTarget(int index, bool hover)
        {
            TaskContext.RunOnContext(() =>
            {
                var item = ViewModel.ActionViewItems[index];
                if (item != null)
                {
                    // Toggles the action's target character the same way.
                    item.ActionData.TargetCharacter.ChangeVisiblity(hover);
                }
            });
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int>))]
        public void DeleteAt(int index)
        {
            // Runs directly rather than through RunOnContext, and only clears the item's reaction
            // data.
            var item = ViewModel.ActionViewItems[index];
            if (item != null)
            {
                item.ReactionData = null;
            }
        }

        [ScriptCallable(typeof(ScriptCaller<TimeLineItemView, int>))]
        public void EditWill(int index)
        {
            var data = ViewModel.ActionViewItems[index];
            if (data != null)
            {
                // The item must still have reaction data, because the menu below reads it straight
                // away.
                var reaction = data.ReactionData;

                var menu = new WillSettingViewMenu(reaction.ActionData.EffectableData);
                menu.Selected += (s, e) =>
                {
                    // None removes the last will and any other choice appends one. With wills [A,
                    // B], None removes index 1 and leaves [A]; with no wills, None does nothing.
                    // The index comes from reaction.Wills.Count and is removed from
                    // data.ReactionWills.
                    if (e.Value == WillType.None)
                    {
                        if (reaction.Wills.Any())
                        {
                            var willIndex = reaction.Wills.Count - 1;
                            data.ReactionWills.RemoveAt(willIndex);
                        }
                        return;
                    }

                    data.ReactionWills.Add(e.Value);
                };
                menu.ShowAtCursorLocation();
            }
        }

        private void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
