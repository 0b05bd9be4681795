/*
 * Shows hand and body weight, the maximum protective and weapon weights, and any penalty text.
 * These are recomputed on load, on each equip change, and when the current character is replaced.
 * The CharacterChanged subscription is added on Loaded and removed on Unloaded, and a character
 * change attaches the equip handler to the new character's equipment before refreshing.
 */
using System;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.ViewModel;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{
public class WeightView : HtmlControlBase
{
    #region Member
    /// <summary>
    /// Created once in the constructor; the maxima and penalty text are read from it on each
    /// Refresh.
    /// </summary>
    private WeightViewModel _viewModel;

    HtmlElement container;
    HtmlElement spanHandWeight;
    HtmlElement spanMaxWeightWeapon;
    HtmlElement spanOtherWeight;
    HtmlElement spanMaxWeightProtective;
    HtmlElement divPenalty;
    HtmlElement spanPenalty;
    #endregion

    /// <summary>
    /// WeightView
    /// </summary>
    public WeightView()
    {
        InitializeComponent();

        _viewModel = new WeightViewModel();

        Loaded += WeightView_Loaded;
        Unloaded += WeightView_Unloaded;
    }

    void WeightView_Unloaded(object sender, EventArgs e)
    {
        UserDataManager.CharacterChanged -= UserDataManager_CharacterChanged;
    }

    void WeightView_Loaded(object sender, EventArgs e)
    {
        UserDataManager.CharacterChanged += UserDataManager_CharacterChanged;

        UserDataManager.Character.Equip.EquipChanged += Equip_EquipChanged;

        Refresh();
    }

    void UserDataManager_CharacterChanged(object sender, EventArgs e)
    {
        // A null character is skipped, leaving the displayed values unchanged.
        if (UserDataManager.Character == null)
        {
            return;
        }

        // Removing first keeps a single handler if the same equipment object is seen again.
        UserDataManager.Character.Equip.EquipChanged -= Equip_EquipChanged;
        UserDataManager.Character.Equip.EquipChanged += Equip_EquipChanged;

        Refresh();
    }

    void Equip_EquipChanged(object sender, EquipChangeEventArg e)
    {
        Refresh();
    }

    void Refresh()
    {
        spanHandWeight.Text = UserDataManager.Character.Weight.GetHandWeight().ToString();
        spanOtherWeight.Text = UserDataManager.Character.Weight.GetBodyWeight().ToString();

        var text = _viewModel.EffectText;

        // A null or empty penalty text hides the penalty block; otherwise the block is shown with
        // the text.
        if (string.IsNullOrEmpty(text))
        {
            divPenalty.Visibility = Visibility.Collapsed;
        }
        else
        {
            divPenalty.Visibility = Visibility.Visible;
            spanPenalty.Text = text;
        }

        spanMaxWeightProtective.Text = _viewModel.MaxWeightProtective.ToString();
        spanMaxWeightWeapon.Text = _viewModel.MaxWeightWeapon.ToString();
    }

    private void InitializeComponent()
    {
        container = FindElement("container");
        spanHandWeight = FindElement("spanHandWeight");
        spanMaxWeightWeapon = FindElement("spanMaxWeightWeapon");
        spanOtherWeight = FindElement("spanOtherWeight");
        spanMaxWeightProtective = FindElement("spanMaxWeightProtective");
        divPenalty = FindElement("divPenalty");
        spanPenalty = FindElement("spanPenalty");
    }
}
}
