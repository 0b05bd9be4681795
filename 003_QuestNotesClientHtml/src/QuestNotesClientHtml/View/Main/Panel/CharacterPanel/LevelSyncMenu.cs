/*
 * A context menu whose entries call Select(index) from script. Select raises Selected with that
 * index and then closes the menu. Its entries come from the LevelSyncMenuViewModel set as
 * DataContext.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
    public class LevelSyncMenu : ContextMenuBase
    {
        HtmlElement container;

        public event EventHandler<EventArgs<int>> Selected;
        protected virtual void OnSelected(int index)
        {

            if (Selected != null)
            {
                Selected(this, new EventArgs<int>(index));
            }
        }
        public LevelSyncMenu(LevelSyncMenuViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// メニューをクリック
        /// </summary>
        /// <param name="index"></param>
        [ScriptCallable(typeof(ScriptCaller<LevelSyncMenu, int>))]
        public void Select(int index)
        {
            // Selected is raised before Close, so handlers run while the menu is still open.
            OnSelected(index);
            Close(true);
        }

        void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
