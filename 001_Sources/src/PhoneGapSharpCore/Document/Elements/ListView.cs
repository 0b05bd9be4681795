/*
 * A list element that keeps the index of the row selected on the web side and maps it to an item
 * of its source list. Select pushes an index to the page once the parent is loaded.
 * OnSelectionChanged is the script-callable entry the page uses to report a new index, and it
 * raises SelectionChanged on the framework's context. GetEventHandlerScript registers that
 * callback only when a handler is attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PhoneGapSharpCore.Utility;

namespace PhoneGapSharpCore.Document.Elements
{
    /// <summary>
    /// 一覧。Web側で選択された行番号を受け取り、ItemSource の項目を選択項目とする。
    /// </summary>
    public class ListView : HtmlElement
    {
        /// <summary>
        /// -1 means no row is selected, and SelectedItem returns null for it.
        /// </summary>
        private int _selectedIndex = -1;

        private IList _itemSource;

        /// <summary>
        /// 一覧の項目(設定されていなければ、テンプレートの foreach でバインドした親のDataContextのパスから得る)
        /// </summary>
        public IList ItemSource
        {
            get
            {
                // When no list is set explicitly, the list is read through ItemSourcePath from the
                // parent's DataContext on every access.
                if (_itemSource == null && ItemSourcePath != null && Parent.DataContext != null)
                {
                    return ReflectionUtility.GetPropertyValue(Parent.DataContext, ItemSourcePath) as IList;
                }
                return _itemSource;
            }
            set { _itemSource = value; }
        }

        /// <summary>
        /// テンプレートの data-bind-source="foreach:パス" のパス
        /// </summary>
        public string ItemSourcePath { get; set; }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
        }

        public object SelectedItem
        {
            get
            {
                // Any index outside 0..Count-1 yields null instead of throwing.
                if (ItemSource == null || _selectedIndex < 0 || _selectedIndex >= ItemSource.Count)
                {
                    return null;
                }
                return ItemSource[_selectedIndex];
            }
        }

        public event EventHandler<HtmlElementEventArgs> SelectionChanged;

        public void Select(int index)
        {
            _selectedIndex = index;
            // Before the parent is loaded, only the stored index changes and nothing is sent to
            // the page.
            if (Parent.IsLoaded)
            {
                Parent.Invoke("select", Id, index);
            }
        }

        [ScriptCallable(typeof(ScriptCaller<ListView, int>))]
        public void OnSelectionChanged(int index)
        {
            // The index is stored even when the element is disabled or has no handler, so
            // SelectedItem follows the page's selection either way.
            _selectedIndex = index;
            if (IsEnabled && SelectionChanged != null)
            {
                TaskContext.RunOnContext(() => SelectionChanged(this, new HtmlElementEventArgs()));
            }
        }

        public override IEnumerable<EventStript> GetEventHandlerScript()
        {
            var result = new List<EventStript>(base.GetEventHandlerScript());
            // The selectionchanged script is bound under the parent's Id and calls back into
            // OnSelectionChanged.
            if (SelectionChanged != null)
            {
                result.Add(GetEventScript(this.Parent.Id, "selectionchanged", "OnSelectionChanged"));
            }
            return result;
        }
    }
}
