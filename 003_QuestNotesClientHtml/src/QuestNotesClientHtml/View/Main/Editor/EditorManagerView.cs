/*
 * Hosts one editor at a time for a candidate picked from a drop-down. SetCandidate binds a
 * SelectSource over the candidates and selects index 0. Each SelectedItem change builds the editor
 * ConsumerContainer supplies for that item, replaces the previous editor and raises EditorChanged.
 * Commit forwards to the current editor, so an editor must already have been created through a
 * selection.
 */
using System;
using System.Collections.Generic;

using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Extend;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Main.Editor
{
    public class EditorManagerView : HtmlControlBase
    {
        #region イベント
        public event EventHandler<EventArgs> EditorChanged;
        /// <summary>
        /// Raises EditorChanged with a new empty EventArgs, and only when a handler is attached.
        /// </summary>
        public virtual void OnEditorChanged()
        {
            if (this.EditorChanged != null)
            {
                this.EditorChanged(this, new EventArgs());
            }
        }
        #endregion

        public object EditableData { get; set; }
        private EditorViewBase _currentEditor;
        private HtmlElement container;
        private HtmlElement divSelect;
        private Select selectType;
        private HtmlElement divEditorContainer;

        public EditorManagerView()
        {
            this.InitializeComponent();
            this.CascadeDataContextEnabled = false;
        }

        public void SetCandidate<T>(IEnumerable<T> sources)
            where T : class
        {
            var select = new SelectSource<T>(sources);
            select.PropertyChanged += (s, e) =>
            {
                // Only SelectedItem changes rebuild the editor; other property notifications from
                // the source are ignored.
                if (e.IsPropertyOf(Capitalize.With("SelectedItem")))
                {
                    var type = select.SelectedItem;
                    this.SetEditorView<T>(type);
                }
            };
            this.DataContext = select;
            // Index 0 is chosen only after the handler is hooked up, so a SelectedItem change
            // caused by this assignment reaches SetEditorView.
            select.SelectedIndex = 0;
        }

        private void SetEditorView<T>(T editable)
            where T : class
        {
            EditableData = editable;
            // The control is cleared before the new view is added, so views from earlier
            // selections are not kept alongside the current one.
            this.Clear();
            var view = ConsumerContainer.Get<EditorViewBase,T>(editable); 
            this.Add(view, this.container);
            this._currentEditor = view;
            this.OnEditorChanged();
        }

        public void Commit()
        {
            this._currentEditor.Commit();
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divSelect = this.FindElement("divSelect");
            this.selectType = this.FindElement<PhoneGapSharpCore.Document.Elements.Select>("selectType");
            this.divEditorContainer = this.FindElement("divEditorContainer");
        }
    }
}
