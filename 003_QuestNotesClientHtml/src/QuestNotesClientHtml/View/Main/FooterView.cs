/*
 * Footer menu whose selected index lives in a nullable field and is mirrored to the page's select
 * script, where -1 means nothing is selected. Clicks from the script arrive through
 * OnSelectionChanged, which updates the index and raises SelectionChanged. Setting SelectedIndex
 * directly only syncs the page.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Main
{
    /// <summary>
    /// フッターのメニュー(0:ログ 1:キャラクター 2:アイテム 3:スキル 4:コミュニティ 5:メール 6:設定)
    /// </summary>
    public class FooterView : HtmlControlBase
    {
        private int? _selectedIndex;

        /// <summary>
        /// 選択中のメニューのインデックス(選択なしはnull)。設定しても SelectionChanged は発生しない(パネルに合わせる時)
        /// </summary>
        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                if (IsLoaded)
                {
                    Invoke("select", value ?? -1);
                }
            }
        }

        public event EventHandler<HtmlElementEventArgs> SelectionChanged;

        /// <summary>
        /// メニューが押された時(選択中のメニューをもう一度押すと選択を解除する)
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<FooterView, int>))]
        public void OnSelectionChanged(int index)
        {
            // Clicking the selected item, or passing a negative index, clears the selection. For
            // example, with 2 selected, index 2 gives null and index 3 gives 3.
            SelectedIndex = index < 0 || SelectedIndex == index ? (int?)null : index;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new HtmlElementEventArgs());
            }
        }

        public FooterView()
        {
            Loaded += FooterView_Loaded;
        }

        void FooterView_Loaded(object sender, EventArgs e)
        {
            Invoke("select", _selectedIndex ?? -1);
        }
    }
}
