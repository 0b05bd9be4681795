/*
 * A login popup that lists the user's character slots, tracks which slot page script reports as
 * selected, and then logs in, returns home, or opens character creation. LoadCharacters resets the
 * selection and rebuilds the slot list from the server, opening a service client first if none
 * exists. Entries that are not real characters become "[Empty]" placeholders. Select is called
 * from script and records both the slot index and the matching user character. StartOrMake, the
 * gear menu and the slot-selection popup act on that stored pair. After any change that needs it,
 * LoadCharacters runs again.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesClientHtml.View.Entrance.AvailableSelect;
using QuestNotesClientHtml.View.Entrance.CreateCharacter;
using System;
using System.Linq;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.View.Entrance.CharacterSelect
{
    public partial class CharacterSelectView : PopupView
    {
        #region Fields.

        private CharacterSelectViewModel _viewModel;

        /// <summary>
        /// Null when no slot is selected or when the selected id is not among the user's
        /// characters; StartOrMake treats the latter as an empty slot to create in.
        /// </summary>
        private Character _selectedCharacter;

        /// <summary>
        /// Null means nothing is selected; StartOrMake does nothing until Select sets it.
        /// </summary>
        private int? _selectedSlotIndex;

        #endregion

        #region Constructors.

        public CharacterSelectView()
        {
            this.InitializeComponent();
            _viewModel = new CharacterSelectViewModel();

            this.Width = 800;
            this.Height = 450;

            this.buttonOK.Clicked += this.buttonOK_Clicked;
            this.buttonCancel.Clicked += this.buttonCancel_Clicked;
            this.buttonGear.Clicked += this.buttonGear_Clicked;

            this.DataContext = _viewModel;
            this.Loaded += CharacterSelectView_Loaded;
            // The outer width grows by 260 pixels per slot, so a user type with 3 character slots
            // gives 780.
            this.divOuter.Width = UserTypeExtend.GetCharacterCount(UserDataManager.User.UserType)*260;
            this.Title = "ログイン";

            // The slot-selection area is shown only when the view model reports a slot-change
            // limit.
            if (_viewModel.GetChangeAvailableSlotLimit().HasValue)
            {
                this.divSelectSlot.Visibility = Visibility.Visible;
                this.buttonSelectSlot.Clicked += this.ButtonSelectSlot_Clicked;
            }
            else
            {
                this.divSelectSlot.Visibility = Visibility.Hidden;
                this.buttonSelectSlot.Clicked += this.ButtonSelectSlot_Clicked;
            }

        }


        private void ButtonSelectSlot_Clicked(object sender, HtmlElementEventArgs e)
        {
            // Opened with cancel allowed; the slot list is reloaded afterwards so that changed
            // slots show up.
            var changeSelectAvailabilePopup = new AvailableSelectView(UserDataManager.QuestNotesClient, true);
            changeSelectAvailabilePopup.Show().ContinueWithIfOnDispatcher(p =>
            {
                this.LoadCharacters();
            });
        }

        #endregion

        #region Events Methods.

        public void characterSlot1_DoubleClicked(object sender, HtmlElementEventArgs e)
        {
            this.StartOrMake();
        }

        public void buttonGear_Clicked(object sender, HtmlElementEventArgs e)
        {
            // The menu acts on the selected character, so nothing opens without one.
            if (_selectedCharacter == null)
                return;

            var menu = new CharacterSelectViewMenu();
            menu.ReturnClicked += this.menu_ReturnClicked;
            menu.DeleteClicked += this.menu_DeleteClicked;
            // The menu is anchored to the gear button through its global id.
            menu.ShowAt(this.buttonGear.GlobalId);
        }

        private void menu_DeleteClicked(object sender, EventArgs e)
        {
            if (_selectedCharacter == null)
                return;

            _viewModel.DeleteCharacter(_selectedCharacter).ContinueWithIfOnDispatcher(p =>
            {
                this.LoadCharacters();
            });
        }

        private void menu_ReturnClicked(object sender, EventArgs e)
        {
            if (_selectedCharacter == null)
                return;

            _viewModel.ReturnCharacterAsync(_selectedCharacter).ContinueWithIfOnDispatcher(task =>
            {
                this.Close(true);
            });
        }

        /// <summary>
        /// Closes the parent popup with false, which needs Parent to be a Popup.
        /// </summary>
        public void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            (this.Parent as Popup).Close(false);
        }

        public void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            this.StartOrMake();
        }

        #endregion

        #region Double Click Methods.

        [ScriptCallable(typeof(ScriptCaller<CharacterSelectView, string>))]
        public void Select(string id)
        {
            // The id is looked up in the displayed list, placeholders included, to get the slot
            // index.
            var character = _viewModel.Characters.Find(id);
            if (character == null)
                return;

            int index = _viewModel.Characters.IndexOf(character);

            _selectedSlotIndex = index;
            // Placeholders are not in the user's own characters, so selecting an empty slot leaves
            // this null.
            _selectedCharacter = UserDataManager.User.Characters.Find(id);

            // The script "changeEnable" function receives true for an empty slot or a character
            // that is not a party member.
            var enableReturnButton = _selectedCharacter == null || _selectedCharacter.IsPartyMember == false;
            this.Invoke("changeEnable", enableReturnButton);
        }

        #endregion

        #region Method.
        private void CharacterSelectView_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(TutorialType.LoginView);

            this.LoadCharacters();
        }

        private void StartOrMake()
        {
            // Acts only after Select has recorded a slot.
            if (_selectedSlotIndex.HasValue == false)
                return;

            // An empty slot opens character creation for that slot index and reloads the list
            // afterwards.
            if (_selectedCharacter == null)
            {
                var createCharacterView = new CreateCharacterView(_selectedSlotIndex.Value);
                createCharacterView.Show().ContinueWithIfOnDispatcher(taskResult =>
                {
                    this.LoadCharacters();
                });
                return;
            }

            // A party member needs confirmation, then is returned home and logged in before the
            // popup closes.
            if (_selectedCharacter.IsPartyMember)
            {
                _viewModel.ConfirmReturnHome().ContinueWithIfOnDispatcher(p =>
                {
                    _viewModel.ReturnHomeAndLogin(_selectedCharacter).ContinueWithOnDispatcher(task =>
                    {
                        this.Close(true);
                    });
                });
                return;
            }

            // Any other character logs in directly, and the popup closes when that finishes.
            _viewModel.LoginCharacterAsync(_selectedCharacter.Id).ContinueWithOnDispatcher(result =>
            {
                this.Close(true);
            });
        }

        private Character CreateEmptyCharacter(int index)
        {
            var character                           = new Character();
            // The placeholder takes the id at the same position among the user's available
            // character ids, so index 2 gets the third id.
            character.Id                            = UserDataManager.User.GetActualAvailableCharacterIds().ElementAt(index);
            character.CharacterBase = new CharacterBase();
            character.CharacterBase.Name = "[Empty]";
            character.CharacterBase.Level = 0;
            // HP and SP are set to zero after RefreshRevision.
            character.RefreshRevision();
            character.RevisionData.HP = 0;
            character.RevisionData.SP = 0;
            return character;
        }

        private void LoadCharacters()
        {
            // Clearing the selection first stops StartOrMake from acting on a slot from the
            // previous list.
            _selectedCharacter      = null;
            _selectedSlotIndex      = null;
            _viewModel.Characters.Clear();

            var loadingId           = DependencyUtility.Current.ShowLoading("Loading Characters...");

            // Starts as a completed task, so when a client already exists the continuation runs
            // without opening anything.
            System.Threading.Tasks.Task openTask = TaskUtility.True;
            if (UserDataManager.QuestNotesClient == null)
            {
                UserDataManager.QuestNotesClient = DependencyUtility.Current.CreateService();
                openTask = UserDataManager.QuestNotesClient.Open();
            }
            
            openTask.ContinueWithOnDispatcher(openResult =>
            {
                _viewModel.GetOwnCharacters(UserDataManager.QuestNotesClient).ContinueWithOnDispatcher(task =>
                {
                    int index = 0;

                    foreach (var character in task.Result)
                    {
                        var addCharacter = character;
                        // Null entries or entries that are not Character objects are replaced by a
                        // placeholder for this slot position.
                        if (addCharacter is Character == false)
                        {
                            addCharacter = this.CreateEmptyCharacter(index) as Character;
                        }

                        //Add an empty class.
                        if (addCharacter.CharacterBase.CharacterClass.Count == 0)
                        {
                            // Characters with no class get one empty class added.
                            addCharacter.CharacterBase.CharacterClass.Add(new CharacterClass());
                        }

                        _viewModel.Characters.Add(addCharacter);

                        // The index counts every entry, real or placeholder, so placeholder ids
                        // line up with slot positions.
                        index++;
                    }

                    // The loading indicator is closed only after the character list has been
                    // rebuilt.
                    DependencyUtility.Current.CloseLoading(loadingId);
                });
            });

        }

        #endregion
    }
}
