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
        /// 選択中のメニューのインデックス(選択なしはnull)
        /// </summary>
        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex == value)
                {
                    return;
                }

                _selectedIndex = value;
                if (IsLoaded)
                {
                    Invoke("select", value ?? -1);
                }

                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new HtmlElementEventArgs());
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
            if (index < 0 || SelectedIndex == index)
            {
                SelectedIndex = null;
                return;
            }

            SelectedIndex = index;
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
