/*
 * Binds the markup's container element and nothing else; the control has no data or event handling
 * of its own.
 */
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class ElementalStatusView : HtmlControlBase
{
    #region Member
    HtmlElement container;
    #endregion


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ElementalStatusView()
    {
        InitializeComponent();
    }
    
    private void InitializeComponent()
    {
        container = FindElement("container");
    }
}
}
