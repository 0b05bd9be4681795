/*
 * Hosts the character panel as four tabs in fixed order: status, equipment, characteristics and
 * phrases. Switching to tab 1, 2 or 3 shows the matching tutorial; tab 0 shows none. Adding,
 * removing or reordering tabs shifts these indexes, so the checks in the selection handler must
 * change with them.
 */
using QuestNotesCommon.Enums;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class CharacterView : HtmlControlBase
{
    #region Member

    TabControl tabControl;

    public TabControl TabControl
    {
        get
        {
            return tabControl;
        }
    }
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterView()
    {
        InitializeComponent();

        tabControl.AddTab(new CharacterStatusView(), "基本");
        tabControl.AddTab(new CharacterEquipView(), "装備");
        tabControl.AddTab(new CharacterCharacteristicView(), "特性");
        tabControl.AddTab(new CharacterPhraseView(), "セリフ");

        tabControl.SelectionChanged += tabControl_SelectionChanged;
    }

    /// <summary>
    /// Index 1 is the equipment tab, 2 characteristics and 3 phrases, matching the AddTab order in
    /// the constructor.
    /// </summary>
    void tabControl_SelectionChanged(object sender, HtmlElementEventArgs e)
    {
        if (tabControl.SelectedIndex == 1)
        {
            TutorialUtility.ShowTutorial(TutorialType.AddItemsAndEquip);
        }
        if (tabControl.SelectedIndex == 2)
        {
            TutorialUtility.ShowTutorial(TutorialType.EditCharacteristic);
        }
        if (tabControl.SelectedIndex == 3)
        {
            TutorialUtility.ShowTutorial(TutorialType.EditPhrase);
        }
    }
    
    private void InitializeComponent()
    {
        tabControl = FindControl<TabControl>("tabControl");
    }
}
}
