/*
 * Shows up to seven tabs whose header list is built as HTML and injected into the template. Tabs
 * can be added or removed only while the control is not yet under the root. After loading, the
 * selection moves through SelectedIndex or through script calls to OnSelectionChanged. Each tab's
 * content control is added to the page only the first time that tab is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Manager;

namespace QuestNotesClientHtml.View
{
	public class TabControl : HtmlControlBase
	{
	    public override bool IsStretch
	    {
	        get { return true; }
	    }

        public int SelectedIndex
        {
            get
            {
                // -1 means nothing has been chosen yet, and it reads as the first tab.
                if (_selectedIndex == -1)
                {
                    return 0;
                }
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex == value)
                {
                    return;
                }
                else
                {
                    // The current tab is hidden before the new one is shown, even before loading.
                    Items[SelectedIndex].Visibility = Visibility.Hidden;

                    if (IsLoaded == false)
                    {
                        // Before loading, only the index is recorded, and TabControl_Loaded
                        // applies it later.
                        _selectedIndex = value;
                    }
                    else
                    {
                        // SelectionChanged is raised only for changes made after loading.
                        SelectTab(value);

                        if (SelectionChanged != null)
                        {
                            SelectionChanged(this, new HtmlElementEventArgs());
                        }
                    }
                }
            }
        }

        private int _selectedIndex;

        private void SelectTab(int index)
        {
            // Repeated calls for the same index do nothing, so callers that need to force a
            // selection reset _selectedIndex to -1 first.
            if (_selectedIndex == index) return;
            _selectedIndex = index;
            Invoke("selectTab", index, true);

            var control = Items[index];
            control.Visibility = Visibility.Visible;
            // Content is added on its first selection and kept afterwards, only hidden when
            // another tab is selected.
            if(control.IsLoaded == false){
                base.Add(control);
            }
        }

        StringBuilder _tabItemListHtml = new StringBuilder();

        private readonly List<string> _titles = new List<string>();

        public HtmlControlBase SelectedItem
        {
            get
            {
                return Items[SelectedIndex];
            }
            set
            {
                // IndexOf gives -1 for a control that is not in Items.
                var index = Items.IndexOf(value);
                SelectedIndex = index;
            }
        }

        public List<HtmlControlBase> Items { get; set; }

        public event System.EventHandler<HtmlElementEventArgs> SelectionChanged;

        [ScriptCallable(typeof(ScriptCaller<TabControl, int>))]
        public void OnSelectionChanged(int index)
        {
            // Ignores script notifications for the tab that is already selected.
            if (SelectedIndex == index) return;
            SelectedIndex = index;
        }

        public TabControl()
        {
            _selectedIndex = -1;

            Items = new List<HtmlControlBase>();
            InjectionDictionary.Add("items", "");

            Loaded += TabControl_Loaded;
        }

        void TabControl_Loaded(object sender, System.EventArgs e)
        {
            // Keeps the requested index, then clears the field so SelectTab's equality guard does
            // not skip it. For example, SelectedIndex set to 2 before loading ends in
            // SelectTab(2).
            var index = SelectedIndex;
            _selectedIndex = -1;
            SelectTab(index);
        }

        public void AddTab(HtmlControlBase control, string title)
        {
            // At most seven tabs are allowed; adding an eighth throws.
            if (Items.Count >= 7)
            {
                throw new System.InvalidOperationException("TabControl can contain up to 7 items.");
            }

            // Adding and removing throw once the control is under the root.
            if (IsContainedByRoot())
            {
                throw new System.InvalidOperationException("TabControl can be manipulated only before loaded");
            }

            //add <li><a pgs-index="index">title</a></li>
            _tabItemListHtml.Append(string.Format("<li><a pgs-index=\"{1}\">{0}</a></li>", title, Items.Count.ToString()));
            // Items and _titles stay index-aligned, and RemoveTab relies on that to rebuild the
            // headers.
            Items.Add(control);
            _titles.Add(title);

            // Removing and re-adding replaces the previous header HTML under the same key.
            InjectionDictionary.Remove("items");
            InjectionDictionary.Add("items", _tabItemListHtml.ToString());
        }

        public void RemoveTab(int index)
        {
            // Also catches the -1 that the control overload passes when the control is not found.
            if (index == -1 || index >= Items.Count)
            {
                throw new System.InvalidOperationException("TabControl doesn't contains that item");    
            }

            if (IsContainedByRoot())
            {
                throw new System.InvalidOperationException("TabControl can be manipulated only before loaded");
            }

            Items.RemoveAt(index);
            _titles.RemoveAt(index);

            // Headers are rebuilt from the titles so pgs-index stays 0..n-1. For example, removing
            // index 1 from A, B, C renumbers C to 1.
            _tabItemListHtml = new StringBuilder();
            for (int i = 0; i < _titles.Count; i++)
            {
                _tabItemListHtml.Append(string.Format("<li><a pgs-index=\"{1}\">{0}</a></li>", _titles[i], i.ToString()));
            }

            InjectionDictionary.Remove("items");
            InjectionDictionary.Add("items", _tabItemListHtml.ToString());
        }

        public void RemoveTab(HtmlControlBase control)
        {
            var index = Items.IndexOf(control);
            RemoveTab(index);
        }

        HtmlElement navbar;
        ListView items;
        HtmlElement container;
        private void InitializeComponent()
        {
            navbar = FindElement("navbar");
            items = FindElement<ListView>("items");
            container = FindElement("container");
        }
	}
}
