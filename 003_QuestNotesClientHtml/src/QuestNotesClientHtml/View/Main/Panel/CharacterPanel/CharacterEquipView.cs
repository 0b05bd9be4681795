/*
 * Builds the equipment tab as one EquipColumnView per equip slot, each given a selector view model
 * that filters owned items for that slot and shows an option button labelled "はずす". The columns
 * are added to this control in construction order. Whenever the data context changes, every column
 * re-reads its equipped item through Refresh. The WeightView is only looked up from the markup
 * here; it subscribes to equipment changes on its own.
 */
using System;
using System.Collections.Generic;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Item;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Character;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class CharacterEquipView : HtmlControlBase
{
    #region Member
    /// <summary>
    /// Eight columns, one per slot, in display order; the list is kept so the DataContextChanged
    /// handler can refresh each of them.
    /// </summary>
    private List<EquipColumnView> _equipColumnView;
    HtmlElement container;
    WeightView weightView;
    #endregion


    public CharacterEquipView()
    {
        InitializeComponent();

        // 装備各箇所
        _equipColumnView = new List<EquipColumnView>();
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.RightHand, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.LeftHand, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.Body, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.Head, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.Leg, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.LeftFinger, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.Arm, });
        _equipColumnView.Add(new EquipColumnView { EquipPosition = EquipPositions.Waist, });


        // Each column gets its own fresh view model from GetViewModel, so columns never share
        // selector state; in EquipColumnView the option button unequips the slot.
        _equipColumnView.ForEach(p =>
        {
            p.SelectorViewModel = GetViewModel(p.EquipPosition);
            p.SelectorViewModel.IsOptionButtonVisible = true;
            p.SelectorViewModel.OptionButtonText = "はずす";
            this.Add(p);
        });

        DataContextChanged += CharacterEquipView_DataContextChanged;
    }


    /// <summary>
    /// Maps a slot to its item filter: LeftFinger, Arm and Waist share the Accessory type, Head,
    /// Leg and Body each get their own type, and any other position (here RightHand and LeftHand)
    /// falls through to the handable-item selector. Example: Waist returns an
    /// ItemTypeOwnItemSelectorViewModel with ItemType.Accessory.
    /// </summary>
    OwnItemSelectorViewModel GetViewModel(EquipPositions position)
    {
        if (position == EquipPositions.LeftFinger || position == EquipPositions.Arm ||
            position == EquipPositions.Waist)
        {
            return new ItemTypeOwnItemSelectorViewModel() { ItemType = ItemType.Accessory, };
        }

        if (position == EquipPositions.Head)
        {
            return new ItemTypeOwnItemSelectorViewModel() { ItemType = ItemType.Head, };
        }

        if (position == EquipPositions.Leg)
        {
            return new ItemTypeOwnItemSelectorViewModel() { ItemType = ItemType.Leg, };
        }

        if (position == EquipPositions.Body)
        {
            return new ItemTypeOwnItemSelectorViewModel() { ItemType = ItemType.Body, };
        }
        else
        {
            return new HandableOwnItemSelectorViewModel();
        }
    }

    /// <summary>
    /// Columns keep their own CharacterItem as data context with cascading turned off, so this
    /// handler re-reads each column's equipped item explicitly.
    /// </summary>
    private void CharacterEquipView_DataContextChanged(object sender, EventArgs e)
    {
        _equipColumnView.ForEach(p =>
                                 {
                                     p.Refresh();
                                 });
    }
    private void InitializeComponent()
    {
        container = FindElement("container");
        weightView = FindControl<WeightView>("weightView");
    }
}
}
