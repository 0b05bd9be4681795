/*
 * A context menu bound to a log view model, which script code dismisses by picking an index.
 * Select raises Selected with that index and then closes the menu, so subscribers run before
 * Close.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;

namespace QuestNotesClientHtml.View.Main.Log
{
	public class LogViewMenu : ContextMenuBase
	{
        public event EventHandler<EventArgs<int>> Selected;
        protected virtual void OnSelected(int index)
        {
            // With no subscribers the event is null, so the raise is skipped.
            if (Selected != null)
            {
                Selected(this, new EventArgs<int>(index));
            }
        }

		private HtmlElement container;

        public LogViewMenu(QuestNotesCommon.ViewModel.LogViewModel viewModel)
        {
            InitializeComponent();
            base.DataContext = viewModel;
        }

		/// <summary>
		/// Looks up the menu's container element by its id. The constructor does this before it
		/// sets the DataContext.
		/// </summary>
		private void InitializeComponent()
		{
			container = FindElement("container");
		}

        [ScriptCallable(typeof(ScriptCaller<LogViewMenu, int>))]
        public void Select(int index)
        {
            OnSelected(index);
            Close(true);
        }
	}
}
