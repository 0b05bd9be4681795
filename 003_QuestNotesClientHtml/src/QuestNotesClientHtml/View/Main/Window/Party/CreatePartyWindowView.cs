/*
 * Modal party-editing window over CreatePartyWindowViewModel. Script code in the markup calls its
 * methods by slot index to remove members, show details, search for members and send friend
 * invites. The view model is bound when the window loads and unbound when it unloads. Cancel
 * undoes edits through the view model, while OK only sets Result to true. Each asynchronous change
 * goes through AwaitTask, which shows the loading indicator and disables controls until the task
 * finishes.
 */
using System;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.Command;
using QuestNotesClientHtml.View.Main.Panel;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using PhoneGapSharpCore.Enum;
using QuestNotesCommon.Attribute;
using QuestNotesClientHtml.View.Main.Window.Party;
using PhoneGapSharpCore;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Window.Party
{
    public class CreatePartyWindowView : WindowViewBase
    {

        private CreatePartyWindowViewModel _viewModel;

        private HtmlElement container;
        private HtmlElement divCount;
        private HtmlElement divPartyList;
        private LoadingView loading;
        private Button buttonCancel;
        private Button buttonOk;

        public Boolean Result { get; set; }
        public int Count { get; set; }

        public CreatePartyWindowView()
        {
            // Registers the LabelAttribute names of CreatePartyFriendState values before any party
            // item is bound.
            EnumRegister.RegisterNames<LabelAttribute>(typeof(CreatePartyFriendState));

            this.InitializeComponent();
            this.loading.Visibility = Visibility.Hidden;

            this._viewModel = new CreatePartyWindowViewModel();
            // Also called on Loaded, so the party is refreshed both at construction and each time
            // the window loads.
            this._viewModel.SetCurrentParty();

            this.buttonOk.Clicked += this.ButtonOk_Clicked;
            this.buttonCancel.Clicked += this.ButtonCancel_Clicked;
            this.Loaded += this.CreatePartyWindowView_Loaded;
            this.Unloaded += this.CreatePartyWindowView_Unloaded;
            this.Loading += this.CreatePartyWindowView_Loading;
            this.CascadeDataContextEnabled = false;
        }

        private void CreatePartyWindowView_Loading(object sender, EventArgs e)
        {
            this.Window.IsModal = true;
            this.Title = "Party";
        }

        private void ButtonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            this._viewModel.Cancel();
            this.Window.Close();
        }

        private void ButtonOk_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Only OK sets Result; Cancel leaves it at its previous value, false by default.
            this.Result = true;
            this.Window.Close();
        }

        private void CreatePartyWindowView_Unloaded(object sender, EventArgs e)
        {
            this._viewModel.Unbind();
        }

        private void CreatePartyWindowView_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(TutorialType.CreateParty);
            //window内も現行資料を最新へ保つ
            this._viewModel.SetCurrentParty();
            this._viewModel.Bind();
            this.DataContext = this._viewModel;

            // For example, a Count of 4 writes the recommended count text with 4; with 0 the
            // element keeps its markup content.
            if (this.Count != 0)
            {
                divCount.Text = String.Format("推奨人数:{0}人", this.Count);
            }
        }

        public override double WindowWidth
        {
            get { return 500d; }
        }

        private void AwaitTask(Task task)
        {
            this.loading.Visibility = Visibility.Visible;
            // The script function receives false before the task and true after it, and the
            // re-enable and the hiding of the indicator run on the dispatcher once the task ends,
            // whether it succeeded or not.
            this.Invoke("changeEnalbed", false);
            task.ContinueWithOnDispatcher(
                p =>
                {
                    this.Invoke("changeEnalbed", true);
                    this.loading.Visibility = Visibility.Hidden;
                });

        }


        [ScriptCallable(typeof(ScriptCaller<CreatePartyWindowView, Int32>))]
        public void Kick(Int32 index)
        {
            // Runs the removal on TaskContext; index is the slot position in Characters.
            TaskContext.RunOnContext(() =>
            {
                AwaitTask(this._viewModel.RemoveAt(index));
            });
        }

        [ScriptCallable(typeof(ScriptCaller<CreatePartyWindowView, Int32>))]
        public void ShowDetail(Int32 index)
        {
            TaskContext.RunOnContext(() =>
            {
                var character = this._viewModel.Characters[index];
                DetailView.Show(new QuestNotesCommon.Model.Entity.Character {
                    Id=character.Id, CharacterBase=character, IsMini=true
                });
            });
        }

        
        [ScriptCallable(typeof(ScriptCaller<CreatePartyWindowView>))]
        public void RequestFriendInvite()
        {
            var findWindow = new WindowView<CharacterFindWindowView>();
            // The pick is read when the find window unloads, and a null CharacterBase means it
            // closed without a choice. The new member is added at the nearest check-point level of
            // the current character.
            findWindow.Unloaded += (s, e) =>
            {
                var characterBase = findWindow.WindowContent.CharacterBase;
                if (characterBase != null)
                {
                    AwaitTask(this._viewModel.Add(characterBase.Id, Level.GetNearestCheckPoint(UserDataManager.Character), false));
                }
            };
            findWindow.Show();
        }

        [ScriptCallable(typeof(ScriptCaller<CreatePartyWindowView, Int32>))]
        public void RequestQuickInvite(Int32 index)
        {
            // Index is the slot position; the view model turns it into a role-based search.
            AwaitTask(this._viewModel.AddSearchedCharacter(index));
        }


        [ScriptCallable(typeof(ScriptCaller<CreatePartyWindowView, Int32>))]
        public void InviteToFriend(Int32 index)
        {
            var item = this._viewModel.CreatePartyViewItems[index];
            // Marks the item as Inviting locally before sending the request, which also refreshes
            // CanInviteFriend through the item's setter.
            item.FriendState = CreatePartyFriendState.Inviting;
            var characterBase = item.CharacterBase;

            UserDataManager.Character.CharacterBase.PlayerCharacter.InviteToFriend(characterBase.PlayerCharacter.Id);
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divCount = this.FindElement("divCount");
            this.divPartyList = this.FindElement("divPartyList");
            this.loading = this.FindControl<LoadingView>("loading");
            this.buttonCancel = this.FindElement<Button>("buttonCancel");
            this.buttonOk = this.FindElement<Button>("buttonOk");
        }
    }
}
