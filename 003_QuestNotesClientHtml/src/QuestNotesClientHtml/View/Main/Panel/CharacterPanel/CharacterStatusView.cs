/*
 * Shows the character's basic status tab: sex and age labels, one StatusView per ability score,
 * one ClassView per character class, and buttons for level sync and for committing or rolling back
 * temporary status changes. Refresh runs on each data-context change. It rebuilds the class views
 * and re-subscribes to the character, player-character and class-collection events, removing each
 * handler before adding it. Those events then drive smaller updates: CP or level changes recheck
 * the ability-score controls, a scenario change re-decides whether editing is shown, and added
 * classes append new class views. Editing controls are hidden while the user is in a quest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel;
using QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Panel.CharacterPanel
{

public class CharacterStatusView : HtmlControlBase
{
    #region Member

    /// <summary>
    /// Six ability-score views fixed at construction; their order here is their display order
    /// inside the status element.
    /// </summary>
    List<StatusView> _statusViews;
    /// <summary>
    /// Rebuilt on every Refresh; kept so the old views can be removed from divClass before new ones
    /// are added.
    /// </summary>
    List<ClassView> _classViews;
    /// <summary>
    /// The most recently opened level-up skill selector, replaced each time a class's level-up is
    /// clicked.
    /// </summary>
    SkillSelectorView _classLevelupView;

    HtmlElement container;
    HtmlElement spanSex;
    HtmlElement spanAge;

    HtmlElement buttonLevelSync;

    HtmlElement divClass;

    HtmlElement spanSyncPlus;
    HtmlElement status;
    HtmlElement divTemporaryStatus;
    HtmlElement divButtonOK;
    HtmlElement buttonCommit;
    HtmlElement buttonRollback;

    HtmlElement revision;

    ElementalStatusView elementalStatusView;
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterStatusView()
    {
        InitializeComponent();

        _classViews = new List<ClassView>();

        _statusViews = new List<StatusView>();
        _statusViews.Add(new StatusView() { StatusType = Statuses.Strength, });
        _statusViews.Add(new StatusView() { StatusType = Statuses.Intelligence, });
        _statusViews.Add(new StatusView() { StatusType = Statuses.Sense, });
        _statusViews.Add(new StatusView() { StatusType = Statuses.Dexterity, });
        _statusViews.Add(new StatusView() { StatusType = Statuses.Agility, });
        _statusViews.Add(new StatusView() { StatusType = Statuses.Constitution, });
        _statusViews.ForEach(p =>
                             {
                                 p.SetDefaultMode();
                                 this.Add(p, status);
                             });

        DataContextChanged += CharacterStatusView_DataContextChanged;
        Loaded += CharacterStatusView_Loaded;


        buttonLevelSync.Clicked += ButtonLevelSync_Clicked;

        buttonCommit.Clicked += ButtonCommit_Clicked;
        buttonRollback.Clicked += ButtonRollback_Clicked;

    }

    void ButtonRollback_Clicked(object sender, HtmlElementEventArgs e)
    {
        UserDataManager.Character.TemporaryStatusChangeData.Rollback();
    }

    void ButtonCommit_Clicked(object sender, HtmlElementEventArgs e)
    {
        UserDataManager.Character.TemporaryStatusChangeData.Commit();
    }

    /// <summary>
    /// When ActualLevel is 0 the click opens the checkpoint menu; otherwise it calls LevelSync(0,
    /// true), the same call the menu makes with a chosen checkpoint.
    /// </summary>
    void ButtonLevelSync_Clicked(object sender, HtmlElementEventArgs e)
    {
        if (UserDataManager.Character.ActualLevel == 0)
        {
            LevelSync();
        }
        else
        {
            UserDataManager.Character.CharacterBase.PlayerCharacter.LevelSync(0, true);
        }
    }

    /// <summary>
    /// Lists the available checkpoints, shows them as "LV" labels in a popup at the cursor, and
    /// syncs to the chosen one. With no checkpoints it only logs a message and opens nothing.
    /// </summary>
    void LevelSync()
    {
        TutorialUtility.ShowTutorial(TutorialType.LevelSync);

        // 表示用
        var checkPoints = Level.GetAvailableCheckPoints(UserDataManager.Character.CharacterBase).ToList();

        if (!checkPoints.Any())
        {
            UserDataManager.MainView.LogView.AddMessage("レベルシンクできるチェックポイントがありません。");
            return;
        }

        // Labels are built in the same order as checkPoints, so the selected index e.Value maps
        // straight back: checkpoints [5, 10] give "LV5" and "LV10", and choosing index 1 syncs
        // with the value 10.
        var dataSource = checkPoints.Select(p => string.Format("LV{0}", p)).ToObservableCollection();
        var syncMenu = new LevelSyncMenu(new LevelSyncMenuViewModel() { SyncList = dataSource, });

        // 選んだら実行.
        syncMenu.Selected += (s, e) =>
                             {
                                 // 実行
                                 int index = checkPoints[e.Value];
                                 UserDataManager.Character.CharacterBase.PlayerCharacter.LevelSync(index, true);
                             };

        syncMenu.ShowAtCursorLocation();
    }

    void CharacterStatusView_Loaded(object sender, EventArgs e)
    {
        CheckChangeStatus();
    }

    void CharacterStatusView_DataContextChanged(object sender, EventArgs e)
    {
        Refresh();
    }

    /// <summary>
    /// Removes and clears the previous class views first, so repeated data-context changes do not
    /// stack duplicates in divClass. A Sex of false shows the "女性" label and true shows "男性"; the
    /// age is converted to AgeType and shown as that type's label text.
    /// </summary>
    void Refresh()
    {
        _classViews.ForEach(p =>
                            {
                                this.Remove(p);
                            });
        _classViews.Clear();

        var sex = "男性";

        if (UserDataManager.Character.CharacterBase.Sex == false)
        {
            sex = "女性";
        }

        spanSex.Text = sex;

        var age = UserDataManager.Character.CharacterBase.Age.ToEnum<AgeType>();
        spanAge.Text = LabelAttribute.GetText(age);

        foreach (var item in UserDataManager.Character.CharacterBase.CharacterClass)
        {
            AddClassView(item);
        }

        // Each subscription is removed before it is added, so calling Refresh repeatedly leaves
        // one handler from this view per event.
        UserDataManager.Character.PropertyChanged -= Character_PropertyChanged1;
        UserDataManager.Character.PropertyChanged += Character_PropertyChanged1;
        UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged -= Character_PropertyChanged;
        UserDataManager.Character.CharacterBase.PlayerCharacter.PropertyChanged += Character_PropertyChanged;
        UserDataManager.Character.CharacterBase.CharacterClass.CollectionChanged -= CharacterClass_CollectionChanged;
        UserDataManager.Character.CharacterBase.CharacterClass.CollectionChanged += CharacterClass_CollectionChanged;


        // 変更前データ諸々反映
        CheckChangeStatus();
        // Resets the sync indicator and temporary-status panel after the status controls have been
        // rechecked.
        UpdateTemporaryData();
    }

    /// <summary>
    /// Resets the sync label to "Sync" and hides it, and hides the temporary-status panel until
    /// TemporaryStatusChangeData raises Added.
    /// </summary>
    void UpdateTemporaryData()
    {
        spanSyncPlus.Text = "Sync";
        divTemporaryStatus.Visibility = Visibility.Collapsed;
        spanSyncPlus.Visibility = Visibility.Collapsed;

        // Any Added event makes the temporary-status panel visible.
        UserDataManager.Character.TemporaryStatusChangeData.Added += (s, e2) =>
                                                                     {
                                                                         divTemporaryStatus.Visibility =
                                                                             Visibility.Visible;
                                                                     };

        UserDataManager.Character.TemporaryStatusChangeData.SyncAdded -= TemporaryStatusChangeData_SyncAdded;
        UserDataManager.Character.TemporaryStatusChangeData.SyncAdded += TemporaryStatusChangeData_SyncAdded;
    }

    /// <summary>
    /// Each sync addition appends one "+", so after two additions since the last reset the label
    /// reads "Sync++".
    /// </summary>
    void TemporaryStatusChangeData_SyncAdded(object sender, EventArgs e)
    {
        spanSyncPlus.Visibility = Visibility.Visible;
        spanSyncPlus.Text += "+";
    }

    /// <summary>
    /// Watches the character object itself: a changed TemporaryStatusChangeData property re-runs
    /// UpdateTemporaryData against the current object, and an ActualLevel change rechecks CP
    /// usability.
    /// </summary>
    void Character_PropertyChanged1(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "TemporaryStatusChangeData".With())
        {
            UpdateTemporaryData();
        }

        if (e.IsPropertyOf("ActualLevel".With()))
        {
            CheckCanUsingCp();
        }
    }

    /// <summary>
    /// Places the class view inside divClass, tracks it for removal on the next Refresh, and routes
    /// its level-up button to control_LevelUpClicked.
    /// </summary>
    void AddClassView(CharacterClass characterClass)
    {
        var classView = new ClassView(characterClass);

        this.Add(classView, divClass);
        _classViews.Add(classView);

        classView.LevelUpClicked += control_LevelUpClicked;
    }

    /// <summary>
    /// LevelUp
    /// </summary>
    void control_LevelUpClicked(object sender, EventArgs e)
    {
        // ポップアップ時、閉じる.
        if (_classLevelupView != null)
        {
            // Only one level-up selector is kept open: any earlier one is closed before the new
            // one is built.
            PanelContainer.Instance.Close(_classLevelupView);
        }

        var characterClass = ((ClassView)sender).CharacterClass;

        _classLevelupView = new SkillSelectorView();
        // The view model is bound to the class of the view that raised the click.
        _classLevelupView.ViewModel = new ClassLevelupSkillSelectorViewModel() { CharacterClass = characterClass, };

        // Choosing a skill levels up the captured class with that skill's Id and then closes the
        // selector.
        _classLevelupView.ItemSelected += (s, e2) =>
                                          {
                                              characterClass.Levelup(e2.Value.Skill.Id);

                                              // ポップアップ時、閉じる.
                                              PanelContainer.Instance.Close(_classLevelupView);
                                          };
        PanelContainer.Instance.Open(_classLevelupView);
    }

    /// <summary>
    /// Only Add actions are handled; a removed or replaced class keeps its view until the next
    /// Refresh.
    /// </summary>
    void CharacterClass_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (CharacterClass item in e.NewItems)
            {
                AddClassView(item);
            }
        }
    }

    /// <summary>
    /// Asks each ability-score view to re-evaluate against the current CP; runs on CP or
    /// ActualLevel changes and whenever editing becomes visible.
    /// </summary>
    void CheckCanUsingCp()
    {
        _statusViews.ForEach(p =>
                             {
                                 p.CheckCp();
                             });
    }

    /// <summary>
    /// Watches the player character: a CP change rechecks the ability-score controls, and a
    /// CurrentScenarioId change re-decides whether editing is shown.
    /// </summary>
    void Character_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.IsPropertyOf("CP".With()))
        {
            CheckCanUsingCp();
        }

        if (e.IsPropertyOf("CurrentScenarioId".With()))
        {
            CheckChangeStatus();
        }
    }

    /// <summary>
    /// 能力値の入力欄を表示するか否かの処理.
    /// </summary>
    void CheckChangeStatus()
    {
        // クエスト中か否かでボタンの形態を変える
        if (UserDataManager.IsInQuest())
        {
            SetVisiblityChangeStatus(Visibility.Collapsed);
        }
        else
        {
            SetVisiblityChangeStatus(Visibility.Visible);
        }
    }

    /// <summary>
    /// Applies the visibility to each ability-score view; class views recompute their own edit
    /// visibility without the argument. CP is rechecked only when showing, so hidden controls are
    /// not re-evaluated.
    /// </summary>
    void SetVisiblityChangeStatus(Visibility visiblity)
    {
        // 能力値
        _statusViews.ForEach(p =>
                             {
                                 p.SetUpVisibility(visiblity);
                             });

        // LV
        _classViews.ForEach(p =>
                            {
                                p.SetEditVisibility();
                            });

        if (visiblity == Visibility.Visible)
        {
            CheckCanUsingCp();
        }
    }

    private void InitializeComponent()
    {
        container = FindElement("container");
        spanSex = FindElement("spanSex");
        spanAge = FindElement("spanAge");
        buttonLevelSync = FindElement("buttonLevelSync");
        divClass = FindElement("divClass");
        spanSyncPlus = FindElement("spanSyncPlus");
        status = FindElement("status");
        divTemporaryStatus = FindElement("divTemporaryStatus");
        divButtonOK = FindElement("divButtonOK");
        buttonCommit = FindElement("buttonCommit");
        buttonRollback = FindElement("buttonRollback");
        revision = FindElement("revision");
        elementalStatusView = FindControl<ElementalStatusView>("elementalStatusView");
    }
}
}
