/*
 * Personality tab: builds six single-line PersonalityView sliders, one per personality status, and
 * adds them as children. Data-context cascading is switched off, and on Loading the view takes the
 * parent's CreateCharacterViewModel and sets that view model's Character as its own DataContext,
 * so the sliders work against the character being created rather than the view model.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Enums;
using System;
using System.Collections.Generic;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterPersonalityView : HtmlControlBase
    {
        HtmlElement container;
        public CreateCharacterPersonalityView()
        {
            InitializeComponent();
            // The parent's view model is not passed down; this view supplies the Character itself
            // on Loading.
            CascadeDataContextEnabled = false;
            CreatePersonalityView();
            Loading += CreateCharacterPersonalityView_Loading;

        }

        /// <summary>
        /// 性格ビュー生成
        /// </summary>
        void CreatePersonalityView()
        {
            var personalityViews = new List<PersonalityView>()
            {
                new PersonalityView(){ StatusType = Statuses.Movement, IsSingleLine = true},
                new PersonalityView(){ StatusType = Statuses.Sensibility, IsSingleLine = true},
                new PersonalityView(){ StatusType = Statuses.Seriously, IsSingleLine = true},
                new PersonalityView(){ StatusType = Statuses.Personality, IsSingleLine = true},
                new PersonalityView(){ StatusType = Statuses.Courtesy, IsSingleLine = true},
                new PersonalityView(){ StatusType = Statuses.Devotedly, IsSingleLine = true},
            };

            foreach (var p in personalityViews)
            {
                // Every slider gets the same fixed width of 200 before it is added.
                p.SetSliderWidth(200);
                Add(p);
            }
        }

        void CreateCharacterPersonalityView_Loading(object sender, EventArgs e)
        {
            // The parent must already hold a CreateCharacterViewModel; otherwise vm is null and
            // the next line throws.
            var vm = Parent.DataContext as CreateCharacterViewModel;
            DataContext = vm.Character;
        }

        void InitializeComponent()
        {
            container = FindElement("container");
        }

    }
}
