/*
 * Action-mode editor that lists queued actions and shows a 90-second timer bar with Clear and OK
 * buttons. Its view model is read from DataContext on each access. Selecting a list item pushes
 * that item's action data into the view model, double-clicking opens its details, and OK is
 * re-raised as OKClicked for the owning panel. Page script calls the ScriptCallable members with a
 * list index to highlight entries on hover, delete an entry or edit its wills.
 */
using System;
using System.Linq;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
	public class TacticsActionView : HtmlControlBase
	{
		private HtmlControlBase _currentPanel;

		private HtmlElement container;
		private TimerBarView timerBarView;
		private ListView listView;
		private HtmlElement thumbnailCover;
		private Button buttonClear;
		private Button buttonOK;
		
		public event EventHandler<EventArgs<ActionDataBase>> ActionAdded;
		public event EventHandler OKClicked;

		public TimerBarView TimerBarView
		{
			get { return this.timerBarView; }
		}

		public TacticsItemsViewModel ViewModel { get { return this.DataContext as TacticsItemsViewModel; } }

		public TacticsActionView()
		{
			InitializeComponent();

			buttonClear.Clicked += buttonClear_Clicked;
			buttonOK.Clicked += buttonOK_Clicked;
			listView.DoubleClicked += listView_DoubleClicked;
			listView.SelectionChanged += ListView_SelectionChanged;
			timerBarView.TimeSpan = TimeSpan.FromSeconds(90);
		}

		private void ListView_SelectionChanged(object sender, HtmlElementEventArgs e)
		{
			// An empty selection or an item of another type leaves the view model's selection
			// unchanged.
			var actionItem = this.listView.SelectedItem as TacticsActionItem;
			if (actionItem == null)
			{
				return;
			}

			this.ViewModel.SelectedActionData = actionItem.ActionData;
		}

		void listView_DoubleClicked(object sender, HtmlElementEventArgs e)
		{
			var actionItem = this.listView.SelectedItem as TacticsActionItem;
			if (actionItem == null)
			{
				return;
			}

            DetailView.Show(actionItem.ActionData.EffectableData);
		}

		public void ChangeButtonEnable(bool isEnabled)
		{
			// The script function can only be invoked once the control is loaded; before that the
			// call does nothing.
			if (IsLoaded)
			{
				Invoke("changeEnable", new object[] { isEnabled });
			}
		}

		[ScriptCallable(typeof(ScriptCaller<TacticsActionView, int, bool>))]
		public void Hover(int index, bool hover)
		{
			// These calls come from script, so the work is posted to TaskContext before listView
			// is read; entries that are not TacticsActionItem are skipped.
			TaskContext.RunOnContext(new Action(() =>
				{
					var actionItem = this.listView.ItemSource[index] as TacticsActionItem;
					if (actionItem != null)
					{
						QuestNotesClientHtml.Utility.DetailUtility.ChangeVisiblity(actionItem.ActionData.EffectableData, hover);
					}
				}));
		}

		[ScriptCallable(typeof(ScriptCaller<TacticsActionView, int, bool>))]
		public void HoverTarget(int index, bool hover)
		{
			TaskContext.RunOnContext(new Action(() =>
			{
				// Highlights the action's target character, whereas Hover highlights the effect
				// data.
				var actionItem = this.listView.ItemSource[index] as TacticsActionItem;
				if (actionItem != null)
				{
					QuestNotesClientHtml.Utility.DetailUtility.ChangeVisiblity(actionItem.ActionData.TargetCharacter, hover);
				}
			}));
        }

		void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
		{
			OnOKClicked(e);
		}

		void buttonClear_Clicked(object sender, HtmlElementEventArgs e)
		{
			// Removes every queued action; SelectedActionData is not touched here.
			ViewModel.ActionDatas.Clear();
		}


		protected virtual void OnOKClicked(EventArgs e)
		{
			if (OKClicked != null)
			{
				OKClicked(this, e);
			}
		}

		protected virtual void OnActionAdded(ActionDataBase action)
		{
			if (ActionAdded != null)
			{
				ActionAdded(this, new EventArgs<ActionDataBase>(action));
			}
		}

		[ScriptCallable(typeof(ScriptCaller<TacticsActionView, int>))]
		public void DeleteAt(int index)
		{
			// The index is a position in ViewModel.ActionDatas, and the selection is cleared
			// afterwards so it does not keep pointing at the removed entry.
			ViewModel.ActionDatas.RemoveAt(index);
			ViewModel.SelectedActionData = null;
		}

		[ScriptCallable(typeof(ScriptCaller<TacticsActionView, int>))]
		public void EditWill(int index)
		{
			// Wills are edited through the item's Wills collection, whose change handler in
			// TacticsItemBase copies them back into the action data.
			var action = this.ViewModel.ActionViewItems[index];
			var willSetting = new WillSettingViewMenu(action.ActionData.EffectableData);
			willSetting.Selected += (s, e) =>
				{
					// Choosing None acts as an undo: wills [A, B] become [A], and an empty list
					// stays empty; any other value is appended.
					if (e.Value == WillType.None)
					{
						if (action.Wills.Any())
						{
							var lastIndex = action.Wills.Count - 1;
							action.Wills.RemoveAt(lastIndex);
						}
					}
					else
					{
						action.Wills.Add(e.Value);
					}
				};
			willSetting.ShowAtCursorLocation();
		}

		private void InitializeComponent()
		{
			container = FindElement("container");
			timerBarView = FindControl<TimerBarView>("timerBarView");
			listView = FindElement<ListView>("listView");
			thumbnailCover = FindElement("thumbnailCover");
			buttonClear = FindElement<Button>("buttonClear");
			buttonOK = FindElement<Button>("buttonOK");
		}
	}
}
