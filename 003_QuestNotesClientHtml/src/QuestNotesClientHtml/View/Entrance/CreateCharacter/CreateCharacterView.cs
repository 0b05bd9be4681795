/*
 * Popup wizard for creating a character: a five-tab control (basic, status, class, skill,
 * personality) shares one CreateCharacterViewModel held as DataContext. The constructor picks the
 * character Id from the user's available Ids by the given index, seeds the view model with it, and
 * hooks Loading to load class and skill data and Loaded to show the first tutorial. OK moves
 * forward one tab, and on the last tab it asks for confirmation and sends a
 * RegisterCharacterMessage, closing with the result. Cancel steps back one tab, or closes with
 * false on the first. Tab changes relabel both buttons and show that tab's tutorial.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterView : PopupView
    {
        TabControl _tabControl;
        HtmlElement container;
        HtmlElement buttonCancel;
        HtmlElement buttonOK;

        public CreateCharacterViewModel ViewModel { get { return DataContext as CreateCharacterViewModel; } }

        public CreateCharacterView(int index)
        {
            InitializeComponent();

            Width = 700;
            Height = 480;

            buttonOK.Clicked += buttonOK_Clicked;
            buttonCancel.Clicked += buttonCancel_Clicked;

            _tabControl = CreateTabControl();

            // index is a position in the list of available Ids; an index outside the list throws
            // ArgumentOutOfRangeException from the list indexer.
            var characterId = UserDataManager.User.GetActualAvailableCharacterIds().ToList()[index];
            Add(_tabControl);

            Title = "キャラクター作成";

            // ViewData設定
            var vm = new CreateCharacterViewModel();
            // Base and character carry the same Id, which the basic tab also uses as the upload
            // target.
            vm.Character.CharacterBase.Id = characterId;
            vm.Character.Id = characterId;
            // Set in the constructor so it is in place before Loading runs the data loads.
            DataContext = vm;

            Loading += CreateCharacterView_Loading;
            Loaded += CreateCharacterView_Loaded;
        }

        void CreateCharacterView_Loaded(object sender, EventArgs e)
        {
            TutorialUtility.ShowTutorial(TutorialType.CreateCharacterBasic);
        }

        void CreateCharacterView_Loading(object sender, EventArgs e)
        {
            // The returned tasks are not awaited; classes and skills fill in later.
            ViewModel.LoadClassData();
            ViewModel.LoadSkillData();
        }

        void buttonCancel_Clicked(object sender, HtmlElementEventArgs e)
        {
            // On tab 0 Cancel closes with false; on any other tab it goes back one, e.g. 3 to 2.
            if (_tabControl.SelectedIndex == 0)
            {
                Close(false);
            }
            else
            {
                _tabControl.SelectedIndex--;
            }
        }

        TabControl CreateTabControl()
        {
            var tabControl = new TabControl();
            // The tab order fixes the indexes used in the SelectionChanged and OK handlers: 0
            // basic, 1 status, 2 class, 3 skill, 4 personality.
            tabControl.AddTab(new CreateCharacterBasicView(), "基本");
            tabControl.AddTab(new CreateCharacterStatusView(), "ステータス");
            tabControl.AddTab(new CreateCharacterClassView(), "クラス");
            tabControl.AddTab(new CreateCharacterSkillView(), "スキル");
            tabControl.AddTab(new CreateCharacterPersonalityView(), "性格");
            tabControl.SelectionChanged += tabControl_SelectionChanged;
            return tabControl;
        }

        void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
        {
            if (_tabControl.SelectedIndex == 0)
            {
                buttonCancel.Text = "キャンセル";
            }
            else
            {
                buttonCancel.Text = "戻る";
            }

            if (_tabControl.SelectedIndex == 1)
            {
                TutorialUtility.ShowTutorial(TutorialType.CreateCharacterStatus);
            }

            if (_tabControl.SelectedIndex == 2)
            {
                TutorialUtility.ShowTutorial(TutorialType.CreateCharacterClass);
            }

            if (_tabControl.SelectedIndex == 3)
            {
                TutorialUtility.ShowTutorial(TutorialType.CreateCharacterSkill);
            }

            // Only tab 4 labels OK as create; every other index shows next.
            if (_tabControl.SelectedIndex == 4)
            {
                TutorialUtility.ShowTutorial(TutorialType.CreateCharacterPersonality);
                buttonOK.Text = "作成";
            }
            else
            {
                buttonOK.Text = "次へ";
            }
        }

        /// <summary>
        /// 作成キャラクター情報取得
        /// </summary>
        /// <returns></returns>
        public CharacterBase GetCreateCharacterBase() { return ViewModel.Character.CharacterBase; }

        /// <summary>
        /// クラスで選択されているもの取得
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Class> GetSelectedClasses()
        {
            // Yields the Value of each checked entry; registration uses only the first.
            return ViewModel.Classes.Where(p => p.IsChecked).Select(p => p.Value);
        }

        public void buttonOK_Clicked(object sender, HtmlElementEventArgs e)
        {
            // With five tabs, Count - 1 is 4, the personality tab.
            if (_tabControl.SelectedIndex == _tabControl.Items.Count - 1)
            {
                var message = "キャラクターを作成してもよろしいですか？";
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message).ContinueWithIfOnDispatcher(confirmResult =>
                {
                    // Anything but an explicit true cancels.
                    if (confirmResult.Result != true) { return; }

                    var message2 = new RegisterCharacterMessage();
                    message2.CharacterBase = GetCreateCharacterBase();
                    // If no class is checked, FirstOrDefault gives the default Id.
                    message2.ClassId = GetSelectedClasses().Select(p => p.Id).FirstOrDefault();
                    // Each skill Id repeats once per level: skill a at level 2 and skill b at
                    // level 1 give [a, a, b].
                    message2.SkillIds = ViewModel.BasicSkills.Where(p => p.Level != 0).SelectMany(p => Enumerable.Repeat(p.Skill.Id, p.Level)).ToList();

                    ViewModel.Register(UserDataManager.QuestNotesClient, message2).ContinueWithIfOnDispatcher(p =>
                    {
                        // The popup closes with the result of the Register task.
                        Close(p.Result);
                    });
                });
            }
            else
            {
                _tabControl.SelectedIndex++;
            }
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            buttonCancel = FindElement("buttonCancel");
            buttonOK = FindElement("buttonOK");
        }
    }
}
