/*
 * Lets the user add and remove entries in the user's block list. The add button builds a block
 * from the name box and the type selector, and the delete button removes the block selected in the
 * list. Data context cascading is turned off in the constructor, and the user object becomes the
 * data context only when Loaded fires.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using System;

namespace QuestNotesClientHtml.View.Main.Panel.ConfigPanel
{
    public class ConfigBlockView : HtmlControlBase
    {
        TextBox textBoxName;
        Select selectBlockType;
        HtmlElement butonAdd;
        HtmlElement container;
        ListView listView;
        Button buttonDelete;

        public ConfigBlockView()
        {
            this.InitializeComponent();
            this.butonAdd.Clicked += this.butonAdd_Clicked;
            this.buttonDelete.Clicked += this.buttonDelete_Clicked;
            this.CascadeDataContextEnabled = false;
            this.Loaded += this.ConfigBlockView_Loaded;
        }

        private void buttonDelete_Clicked(object sender, HtmlElementEventArgs e)
        {
            var block = this.listView.SelectedItem as Block;
            // With nothing selected, or a selection that is not a Block, the click does nothing
            // and shows no message.
            if (block != null)
            {
                UserDataManager.User.RemoveBlock(block);
            }
        }

        private void ConfigBlockView_Loaded(object sender, EventArgs e)
        {
            this.DataContext = UserDataManager.User;
        }

        /// <summary>
        /// ブロックの追加をクリックされた時に呼ばれます。
        /// </summary>
        private void butonAdd_Clicked(object sender, HtmlElementEventArgs e)
        {
            var blockName = this.textBoxName.Value;
            var blockType = BlockType.User;
            // Any other select value, including an empty one, keeps the default BlockType.User.
            if (this.selectBlockType.Value == "character")
            {
                blockType = BlockType.Character;
            }
            UserDataManager.User.AddBlock(blockType, blockName);
            // The name is passed to AddBlock exactly as typed, even when empty, and the box is
            // cleared afterwards.
            this.textBoxName.Value = "";
        }

        private void InitializeComponent()
        {
            this.textBoxName = this.FindElement<TextBox>("textBoxName");
            this.selectBlockType = this.FindElement<Select>("selectBlockType");
            this.butonAdd = this.FindElement("butonAdd");
            this.container = this.FindElement("container");
            this.listView = this.FindElement<ListView>("listView");
            this.buttonDelete = this.FindElement<Button>("buttonDelete");
        }
    }
}
