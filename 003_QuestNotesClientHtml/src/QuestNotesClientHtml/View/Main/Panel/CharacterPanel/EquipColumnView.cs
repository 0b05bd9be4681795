/*
 * Shows one equipment slot: its label, the equipped item as data context, and buttons to view
 * details or change the item. Edit opens an item selector bound to the slot's view model; picking
 * an item that CanEquipManually accepts equips it, the option button unequips, and either one
 * closes the selector. Refresh subscribes to the character's equip changes and re-reads the slot,
 * so the column follows changes made elsewhere. The open selector is tracked in a static field
 * shared by all columns, so opening one from any column closes a selector left open by another.
 */
using System;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class EquipColumnView : HtmlControlBase
{
    /// <summary>
    /// Static, so every column sees the same selector; it is set when a selector opens and cleared
    /// when that selector unloads.
    /// </summary>
    private static ItemSelectorView _selectorView;

    #region Member

    HtmlElement divLabel;
    HtmlElement buttonDetail;
    HtmlElement buttonEdit;
    #endregion

    #region Property
    public EquipPositions EquipPosition
    {
        get;
        set;
    }

    /// <summary>
    /// Supplied by CharacterEquipView before the column is added; the edit button opens a selector
    /// with it, so it must be set before the first click.
    /// </summary>
    public SelectorViewModelBase<CharacterItem> SelectorViewModel
    {
        get;
        set;
    }

    /// <summary>
    /// CharacterItem
    /// </summary>
    public CharacterItem CharacterItem
    {
        // Reads the data context as a CharacterItem; any other context gives null.
        get
        {
            return DataContext as CharacterItem;
        }
        set
        {
            DataContext = value;
        }
    }

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public EquipColumnView()
    {
        InitializeComponent();

        // With cascading off, the column's data context is set through the CharacterItem property
        // in this class.
        CascadeDataContextEnabled = false;


        buttonEdit.Clicked += buttonEdit_Clicked;
        buttonDetail.Clicked += buttonDetail_Clicked;

        Loading += EquipColumnView_Loading;
        Loaded += EquipColumnView_Loaded;
    }

    void buttonDetail_Clicked(object sender, HtmlElementEventArgs e)
    {
        // An empty slot holds a new CharacterItem from GetNonEquipItem; a null item, or one with a
        // null or empty Id, logs a message instead of opening details.
        if (CharacterItem == null || string.IsNullOrEmpty(CharacterItem.Id))
        {
            UserDataManager.MainView.LogView.AddMessage("装備がありません。");
        }
        else
        {
            // Any open selector is closed before the detail view opens.
            if (_selectorView != null)
            {
                PanelContainer.Instance.Close(_selectorView);
            }
            DetailView.Show(CharacterItem);
        }
    }

    /// <summary>
    /// NoItem
    /// </summary>
    CharacterItem GetNonEquipItem()
    {
        return new CharacterItem();
    }

    /// <summary>
    /// Registers the slot label under the "label" key during Loading, built from the position's
    /// label text plus a colon.
    /// </summary>
    void EquipColumnView_Loading(object sender, EventArgs e)
    {
        // ラベル
        InjectionDictionary.Add("label", LabelAttribute.GetText(EquipPosition) + ":");
    }

    void EquipColumnView_Loaded(object sender, EventArgs e)
    {
        Refresh();
    }

    /// <summary>
    /// リフレッシュ
    /// </summary>
    public void Refresh()
    {
        // Removing before adding keeps one handler per column however often Refresh runs.
        UserDataManager.Character.Equip.EquipChanged -= Equip_EquipChanged;
        UserDataManager.Character.Equip.EquipChanged += Equip_EquipChanged;

        SetItem();
    }

    /// <summary>
    /// The equip event is raised for any slot, so each column reacts only to its own position.
    /// </summary>
    void Equip_EquipChanged(object sender, EquipChangeEventArg e)
    {
        if (e.EquipPosition == this.EquipPosition)
        {
            SetItem();
        }
    }

    /// <summary>
    /// A null from GetEquipItem is replaced by a blank item, so after this runs the data context is
    /// a CharacterItem.
    /// </summary>
    void SetItem()
    {
        var item = UserDataManager.Character.Equip.GetEquipItem(EquipPosition);

        if (item != null)
        {
            CharacterItem = item;
        }
        else
        {
            CharacterItem = GetNonEquipItem();
        }
    }

    /// <summary>
    /// Closes the detail view and any open selector first, then opens a new selector that shares
    /// this column's view model and records it in the static field.
    /// </summary>
    void buttonEdit_Clicked(object sender, PhoneGapSharpCore.Document.HtmlElementEventArgs e)
    {
        // ダイアログ,ポップアップ表示非表示.
        DetailView.Close();
        if (_selectorView != null)
        {
            PanelContainer.Instance.Close(_selectorView);
        }

        var selectorView = new ItemSelectorView() { ViewModel = SelectorViewModel, };



        // アイテムが選択されたら実行するアクションを登録.
        selectorView.ItemSelected += selector_ItemSelected;

        // Unloaded clears the static field, so a later click does not try to close a selector that
        // is already gone.
        selectorView.Unloaded += selector_Unloaded;


        // オプションボタン
        selectorView.OptionSelected += selector_OptionSelected;
        PanelContainer.Instance.Open(selectorView);
        _selectorView = selectorView;
    }

    /// <summary>
    /// Unequips: the column shows a blank item, and UpdateEquip receives null for this position.
    /// </summary>
    void selector_OptionSelected(object sender, EventArgs e)
    {
        CharacterItem = GetNonEquipItem();
        UserDataManager.Character.Equip.UpdateEquip(this.EquipPosition, null);
        PanelContainer.Instance.Close(_selectorView);
    }

    void selector_Unloaded(object sender, EventArgs e)
    {
        _selectorView = null;
    }

    /// <summary>
    /// Items that CanEquipManually rejects for this position are ignored and the selector stays
    /// open; otherwise the item is shown, equipped and the selector closed.
    /// </summary>
    void selector_ItemSelected(object sender, QuestNotesCommon.Extend.EventArgs<CharacterItem> e)
    {
        var item = e.Value;

        if (!item.CanEquipManually(this.EquipPosition))
        {
            return;
        }

        CharacterItem = item;
        UserDataManager.Character.Equip.UpdateEquip(this.EquipPosition, item);
        PanelContainer.Instance.Close(_selectorView);
    }

    private void InitializeComponent()
    {
        divLabel = FindElement("divLabel");
        buttonDetail = FindElement("buttonDetail");
        buttonEdit = FindElement("buttonEdit");
    }
}
}
