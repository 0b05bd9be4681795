/*
 * Status tab: adds six StatusView rows, one per base attribute from Strength to Agility, as
 * children. Like the personality tab, it switches off data-context cascading and on Loading copies
 * the parent CreateCharacterViewModel's Character into its own DataContext, so the rows see the
 * character rather than the view model.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterStatusView : HtmlControlBase
    {
        HtmlElement container;


        public CreateCharacterStatusView()
        {
            InitializeComponent();
            // The parent's view model is not cascaded; the Character is set by hand on Loading.
            CascadeDataContextEnabled = false;

            var statusViews = new List<StatusView>
            {
                new StatusView(){ StatusType = Statuses.Strength },
                new StatusView(){ StatusType = Statuses.Constitution },
                new StatusView(){ StatusType = Statuses.Intelligence },
                new StatusView(){ StatusType = Statuses.Sense },
                new StatusView(){ StatusType = Statuses.Dexterity },
                new StatusView(){ StatusType = Statuses.Agility },
            };

            foreach (var s in statusViews)
            {
                Add(s);
            }

            Loading += CreateCharacterStatusView_Loading;
        }

        void CreateCharacterStatusView_Loading(object sender, EventArgs e)
        {
            // The parent must already carry a CreateCharacterViewModel when Loading fires; a null
            // vm would throw on the next line.
            var vm = Parent.DataContext as CreateCharacterViewModel;
            DataContext = vm.Character;
        }

        void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
