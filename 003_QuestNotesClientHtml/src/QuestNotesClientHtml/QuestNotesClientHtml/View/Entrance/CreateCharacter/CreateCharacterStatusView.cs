using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Resource;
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
            CascadeDataContextEnabled = false;

            var statusViews = new List<StatusView>
            {
                new StatusView(){ StatusType = Statuses.STR },
                new StatusView(){ StatusType = Statuses.CON },
                new StatusView(){ StatusType = Statuses.INT },
                new StatusView(){ StatusType = Statuses.FAT },
                new StatusView(){ StatusType = Statuses.DEX },
                new StatusView(){ StatusType = Statuses.AGI },
            };

            foreach (var s in statusViews)
            {
                Add(s);
            }

            Loading += CreateCharacterStatusView_Loading;
        }

        void CreateCharacterStatusView_Loading(object sender, EventArgs e)
        {
            var vm = Parent.DataContext as CreateCharacterViewModel;
            DataContext = vm.Character;
        }

        void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
