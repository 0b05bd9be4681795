/*
 * Modal window for picking a character from a list loaded by CharacterFindViewModel, exposing the
 * choice through CharacterBase after the window closes. A list entry with no name is treated as an
 * empty slot. For such an entry, Add opens the character-creation view, builds a CharacterBase
 * with the chosen classes, swaps it into the view model and only then closes. Detail shows the
 * selected character without closing. CreatePartyWindowView reads a null CharacterBase after
 * closing as no choice.
 */
using System;
using System.Linq;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.ViewModel;
using QuestNotesCommon.Command;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Window.Party
{
    public class CharacterFindWindowView : WindowViewBase
    {
        private CharacterFindViewModel _viewModel;

        private HtmlElement container;
        private LoadingView loadingView;
        private HtmlElement listContainer;
        private ListView listView;
        private Button buttonAdd;
        private Button buttonDetail;
        private Button buttonClose;

        /// <summary>
        /// Set by Add; the Close button leaves it unchanged, which is null by default.
        /// </summary>
        public CharacterBase CharacterBase { get; set; }

        public CharacterFindWindowView()
        {
            this.InitializeComponent();
            this._viewModel = new CharacterFindViewModel();

            this.Loaded += this.CharacterFindWindowView_Loaded;
            this.buttonClose.Clicked += this.buttonClose_Clicked;
            this.buttonAdd.Clicked += this.buttonAdd_Clicked;
            this.buttonDetail.Clicked += this.buttonDetail_Clicked;
            this.listContainer.Height = 350;
            this.CascadeDataContextEnabled = false;
        }

        private void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
        {
            var characterBase = this.listView.SelectedItem as CharacterBase;
            if (characterBase != null)
            {
                DetailView.Show(new QuestNotesCommon.Model.Entity.Character
                {
                    Id = characterBase.Id,
                    CharacterBase = characterBase
                });

            }
            else
            {
                // Writes a prompt to select a character to the main log; the window stays open.
                UserDataManager.MainView.LogView.AddMessage("キャラクターを選択してください。");
            }
        }

        private void buttonAdd_Clicked(object sender, HtmlElementEventArgs e)
        {
            var characterBase = this.listView.SelectedItem as CharacterBase;
            if (characterBase != null)
            {
                //作成
                if (characterBase.Name == null)
                {
                    // Empty entries carry an Id of the form UserId + "@" + number; the prefix is
                    // stripped and the remainder parsed, so UserId "u1" and Id "u1@2" give 2. A
                    // remainder that is not an integer makes Int32.Parse throw.
                    var playerCharacterIdNoUserId
                        = Int32.Parse(characterBase.Id.Remove(0, (UserDataManager.UserId + "@").Length));
                    var createView = new View.Entrance.CreateCharacter.CreateCharacterView(playerCharacterIdNoUserId);
                    // The window closes only after the creation view completes, on the dispatcher,
                    // and the new character replaces the selected empty entry in the view model.
                    createView.Show().ContinueWithIfOnDispatcher(
                        (taskResult) =>
                        {
                            this.CharacterBase = createView.GetCreateCharacterBase();
                            // Each class chosen in the creation view becomes an enabled
                            // CharacterClass on the new character.
                            this.CharacterBase.CharacterClass =
                                createView.GetSelectedClasses().Select(
                                    p =>
                                    {
                                        return new CharacterClass
                                        {
                                            Class = p,
                                            IsEnabled = true
                                        };
                                    }).ToObservableCollection();
                            this._viewModel.ReplaceOwnCharacter(CharacterBase);
                            this.Window.Close();
                        });
                }
                else
                {
                    this.CharacterBase = characterBase;
                    this.Window.Close();
                }
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("キャラクターを選択してください。");
            }
        }

        private void CharacterFindWindowView_Loaded(object sender, EventArgs e)
        {
            this.Title = "CharacterFind";
            this.Window.IsModal = true;
            // The list is bound only after loading finishes and the loading view is hidden, so
            // buttons pressed before then find no SelectedItem and log the selection prompt.
            this._viewModel.Load().ContinueWithOnDispatcher(
                p =>
                {
                    this.loadingView.Visibility = Visibility.Hidden;
                    this.DataContext = this._viewModel;
                });
        }

        private void buttonClose_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.Window.Close();
        }

        public override double WindowWidth
        {
            get { return 440d; }
        }

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.loadingView = this.FindControl<LoadingView>("loadingView");
            this.listContainer = this.FindElement("listContainer");
            this.listView = this.FindElement<ListView>("listView");
            this.buttonAdd = this.FindElement<Button>("buttonAdd");
            this.buttonDetail = this.FindElement<Button>("buttonDetail");
            this.buttonClose = this.FindElement<Button>("buttonClose");
        }
    }
}
