/*
 * Class tab of character creation; it has no handlers and only looks up its container and class
 * radio-group elements.
 */
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    public class CreateCharacterClassView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement radiosClass;

        public CreateCharacterClassView()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            container = FindElement("container");
            radiosClass = FindElement("radiosClass");
        }
    }
}
