/*
 * Skill tab: lets the player spend three skill points on the basic skills and take them back.
 * LevelUpAt is exposed to script so list items can call it with an index; each call raises one
 * skill level, spends one point and turns CanLevelUp off at zero. Reset restores three points and
 * sets every level to 0.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Service;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterSkillView : HtmlControlBase
    {
        HtmlElement header;
        HtmlElement buttonReset;
        ListView listView;

        public CreateCharacterSkillView()
        {
            InitializeComponent();

            buttonReset.Clicked += ButtonReset_Clicked;
        }

        void ButtonReset_Clicked(object sender, HtmlElementEventArgs e)
        {
            var viewModel = DataContext as CreateCharacterViewModel;
            // Same starting values as the view model's constructor.
            viewModel.SkillPoint = 3;
            viewModel.CanLevelUp = true;
            foreach (var skill in viewModel.BasicSkills)
            {
                skill.Level = 0;
            }
        }

        [ScriptCallable(typeof(ScriptCaller<CreateCharacterSkillView, int>))]
        public void LevelUpAt(int index)
        {
            var viewModel = DataContext as CreateCharacterViewModel;
            // index selects a row of BasicSkills.
            viewModel.BasicSkills[index].Level++;
            viewModel.SkillPoint--;
            // E.g. starting from 3 points, three calls leave 0 points and CanLevelUp false.
            if (viewModel.SkillPoint == 0)
            {
                viewModel.CanLevelUp = false;
            }
        }

        void InitializeComponent()
        {
            header = FindElement("header");
            buttonReset = FindElement("buttonReset");
            listView = FindElement<ListView>("listView");
        }
    }
}
