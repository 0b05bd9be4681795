/*
 * Lets the user create a party by name or leave the current one, switching between a create
 * section and a leave section. Refresh sets the sections from whether the user's character has a
 * party, and fills in the party name and the leader's name, looked up by owner id. Create and
 * Leave switch the sections themselves without calling Refresh.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.CommunityPanel
{
    public class PartyManagerView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement divCreate;
        TextBox textBox;
        HtmlElement butonCreate;
        HtmlElement divLeave;
        HtmlElement spanPartyName;
        HtmlElement spanPartyLeaderName;
        HtmlElement butonLeave;

        public PartyManagerView()
        {
            this.InitializeComponent();

            this.butonCreate.Clicked += butonCreate_Clicked;
            this.butonLeave.Clicked += butonLeave_Clicked;
        }

        public void Refresh()
        {
            // No party shows only the create section; the name labels are left as they were.
            if (UserDataManager.Character.Party == null)
            {
                divCreate.Visibility = Visibility.Visible;
                divLeave.Visibility = Visibility.Collapsed;
            }
            else
            {
                spanPartyName.Text = UserDataManager.Character.Party.Name;
                // The owner id is resolved through the shared character container to get the
                // leader's display name.
                var ownerName = DataContainerManager.CharacterContainer.Get(UserDataManager.Character.Party.OwnerId);
                spanPartyLeaderName.Text = ownerName.Name;
                divCreate.Visibility = Visibility.Collapsed;
                divLeave.Visibility = Visibility.Visible;
            }
        }

        void butonLeave_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The sections swap only inside the continuation, after Leave completes; the party
            // name labels keep their old text.
            UserDataManager.Character.Party.Leave().ContinueWithIfOnDispatcher(result =>
            {
                divLeave.Visibility = Visibility.Collapsed;
                divCreate.Visibility = Visibility.Visible;
            });
        }

        private void butonCreate_Clicked(object sender, HtmlElementEventArgs e)
        {
            var name = textBox.Value;
            // Party.Create returns a bool; on false the sections and labels stay unchanged. Only
            // the party name is set here, and the leader label is filled by Refresh.
            if (Party.Create(name))
            {
                divCreate.Visibility = Visibility.Collapsed;
                divLeave.Visibility = Visibility.Visible;

                spanPartyName.Text = name;
            }
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
            divCreate = this.FindElement("divCreate");
            textBox = this.FindElement<TextBox>("textBox");
            butonCreate = this.FindElement("butonCreate");
            divLeave = this.FindElement("divLeave");
            spanPartyName = this.FindElement("spanPartyName");
            spanPartyLeaderName = this.FindElement("spanPartyLeaderName");
            butonLeave = this.FindElement("butonLeave");
        }
    }
}
