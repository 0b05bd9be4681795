/*
 * Builds one editable label per phrase type once the control has loaded, each pre-filled from the
 * player character's phrase dictionary when that type has an entry. Finishing an edit writes the
 * new text back under the same type and calls SavePhrase at once, so every edit is saved
 * individually. The boxes appear in the order the phrase types are listed in the Loaded handler.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class CharacterPhraseView : HtmlControlBase
{
    #region Member
    HtmlElement container;
    #endregion


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterPhraseView()
    {
        InitializeComponent();

        // Boxes are created on Loaded rather than in the constructor, so they read the phrase
        // dictionary as it stands when the view is shown.
        Loaded += CharacterPhraseView_Loaded;
    }

    /// <summary>
    /// ロードイベントハンドラ
    /// </summary>
    /// <param name="sender">イベントの発生オブジェクト</param>
    /// <param name="e">イベント引数</param>
    void CharacterPhraseView_Loaded(object sender, EventArgs e)
    {
        Add(CreateEditBox(PhraseType.FirstPerson));
        Add(CreateEditBox(PhraseType.SecondPerson));
        Add(CreateEditBox(PhraseType.InviteParty));
        Add(CreateEditBox(PhraseType.QuestClear));
        Add(CreateEditBox(PhraseType.QuestFailure));
        Add(CreateEditBox(PhraseType.CheckSuccess));
        Add(CreateEditBox(PhraseType.CheckFailure));
        Add(CreateEditBox(PhraseType.Assisted));
        Add(CreateEditBox(PhraseType.Injured));
        Add(CreateEditBox(PhraseType.Knockedout));
        Add(CreateEditBox(PhraseType.Invited));
    }

    /// <summary>
    /// CreateEditBox
    /// </summary>
    private HtmlControlBase CreateEditBox(PhraseType type)
    {
        var editBox = new EditableLabelView();
        editBox.CascadeDataContextEnabled = false;
        editBox.Label = LabelAttribute.GetText(type) + ":";

        // A type with no entry leaves the box with its default text; the indexer assignment in the
        // edit handler adds the key on the first edit, so no ContainsKey check is needed there.
        if (UserDataManager.Character.CharacterBase.PlayerCharacter.PhraseDictionary.ContainsKey(type))
        {
            editBox.Text = UserDataManager.Character.CharacterBase.PlayerCharacter.PhraseDictionary[type];
        }


        // The lambda captures type, so each box writes only to its own key; e.Value carries the
        // edited text.
        editBox.EditComepleted += (s, e) =>
                                  {
                                      UserDataManager.Character.CharacterBase.PlayerCharacter.PhraseDictionary[type] = e.Value;
                                      UserDataManager.Character.CharacterBase.PlayerCharacter.SavePhrase();
                                  };

        return editBox;
    }

    private void InitializeComponent()
    {
        container = FindElement("container");
    }
}

}
