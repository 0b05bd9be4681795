/*
 * Shows one character as a tag whose message bubble follows the character's ChatContent, and
 * routes taps on the tag to target selection, party command selection, reaction selection, or a
 * context menu. The Character setter stores the character as DataContext and binds the thumbnail.
 * Loaded subscribes to the character's PropertyChanged and Unloaded unsubscribes, so Character
 * must be set before the view loads and stay the same object until it unloads. Every content
 * change goes through ShowMessage, which clears the conversation view and refills it. After any
 * click handling, the Clicked event is raised for outside listeners.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using PhoneGapSharpCore.Utility;
using QuestNotesClientHtml.Utility;
using QuestNotesClientHtml.View.Main.Log;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using System;
using System.ComponentModel;
using System.Linq;

namespace QuestNotesClientHtml.View.Main.CharacterTag
{
  /// <summary>
  /// キャラクタータグ
  /// </summary>
  public class CharacterTagView : HtmlControlBase
  {
    #region Event

    /// <summary>
    /// Raised at the end of every container click, whichever branch handled it, with new empty
    /// event args rather than the original ones.
    /// </summary>
    public event EventHandler<HtmlElementEventArgs> Clicked;

    #endregion
    #region Field

    HtmlElement container;

    HtmlElement containerStatus;

    HtmlElement thumbnailContainer;

    HtmlElement thumbnail;

    HtmlElement divMessage;

    HtmlElement divMessageContainer;

    ConversationView conversationView;

    HtmlElement divStatus;

    #endregion

    #region Property

    /// <summary>
    /// The setter calls RefreshNotify before the value becomes DataContext. The thumbnail is then
    /// bound to what the getter returns, which is the new DataContext read back as a Character.
    /// </summary>
    public Character Character
    {
      get
      {
        return this.DataContext as Character;
      }
      set
      {
        if (value != null)
        {
          value.RefreshNotify();
        }
        this.DataContext = value;

        thumbnailContainer.BindEvent(Character);

      }
    }

    public bool IsHitTestVisibleTag
    {
      get
      {
        return container.IsHitTestVisible;
      }
      set
      {
        this.container.IsHitTestVisible = value;
      }
    }

    #endregion

    /// <summary>
    /// InitializeComponent has to run first because the handlers attach to the container it looks
    /// up. Hold and double-click share one handler, so both gestures open the same menu.
    /// </summary>
    public CharacterTagView()
    {
      InitializeComponent();

      this.Loaded += CharacterTagView_Loaded;
      this.Unloaded += CharacterTagView_Unloaded;

      this.container.Clicked += container_Clicked;
      this.container.DoubleClicked += container_DoubleClicked;
      this.container.Holded += container_DoubleClicked;
    }

    private void CharacterTagView_Unloaded(object sender, EventArgs e)
    {
      this.Character.PropertyChanged -= Character_PropertyChanged;
    }

    /// <summary>
    /// A message that already exists at load time is shown here, because PropertyChanged only
    /// reports later changes.
    /// </summary>
    private void CharacterTagView_Loaded(object sender, EventArgs e)
    {
      this.Character.PropertyChanged += Character_PropertyChanged;
      if (Character.ChatContent != null)
      {
        ShowMessage();
      }
    }

    /// <summary>
    /// Only ChatContent changes are handled. A null value hides both the bubble container and the
    /// conversation view.
    /// </summary>
    private void Character_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.IsPropertyOf(Capitalize.With("ChatContent")))
      {
        //発言なし
        if (this.Character.ChatContent == null)
        {
          divMessageContainer.Visibility = Visibility.Collapsed;
          conversationView.Visibility = Visibility.Collapsed;
        }
        else
        {
          ShowMessage();
        }
      }
    }

    /// <summary>
    /// ChatContent must be non-null here. The bubble container is made visible for Shout or Battle
    /// messages, or for any message with a stamp fragment. Otherwise its visibility is left as it
    /// was.
    /// </summary>
    private void ShowMessage()
    {
      if (Character.ChatContent.Type == ChatMessageType.Shout || Character.ChatContent.Type == ChatMessageType.Battle)
      {
        divMessageContainer.Visibility = Visibility.Visible;
      }
      conversationView.Visibility = Visibility.Visible;
      // Cleared first so the view holds only the current message, not a history.
      this.conversationView.ClearMessages();

      if (Character.ChatContent.Fragments.OfType<StampFragment>().Any())
      {
        //スタンプの場合は拡大表示を行う。
        this.divMessageContainer.Visibility = Visibility.Visible;
        this.divMessage.AddCssClass("large");
      }
      else
      {
        this.divMessage.RemoveCssClass("large");
      }
      conversationView.AddMessage(Character, Character.ChatContent.Fragments, Character.ChatContent.Type, false);
    }


    private void container_DoubleClicked(object sender, HtmlElementEventArgs e)
    {
      CharacterTagViewMenu menu = new CharacterTagViewMenu(Character);
      // Once the menu's task completes, the layout's preview is hidden on the dispatcher.
      menu.ShowAtCursorLocation().ContinueWithOnDispatcher(p =>
          {
            QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().HidePreview();
          }
          );
    }

    /// <summary>
    /// A pending target request takes priority over everything else. Outside a popup, a click only
    /// selects a command target when the user leads a party that contains this character. Inside a
    /// popup, a click may declare a reaction and then focus the board object.
    /// </summary>
    private void container_Clicked(object sender, HtmlElementEventArgs e)
    {
      if (UserDataManager.ActionManager.TargetRequest.Request != null)
      {
        //対象選択の場合は対象選択確定処理を行う
        UserDataManager.ActionManager.TargetRequest.SelectTarget(Character.Id, Location.NoLocation);
      }
      else if (FindParent<PopupCharacterTagView>() == null)
      {
        //　パーティー所属中の場合は、指揮対象としてキャラクターを選択する。
        if (UserDataManager.Character.Party != null
            && UserDataManager.Character.Party.OwnerId == UserDataManager.Character.Id
            && UserDataManager.Character.Party.Character.Find(Character.Id) != null
            && Character.IsPartyMember)
        {
          //指揮対象選択
          UserDataManager.OperateContext.Manipulate(Character);
        }
      }
      else
      {
        //ポップアップ内の場合
        //行動場であり、リアクション宣言モードの場合は、リアクション宣言を発行
        if (UserDataManager.ActionManager.TacticsMode == TacticsMode.ReactionDeclaration)
        {
          UserDataManager.ActionManager.SelectReaction(Character.Id);
        }

        //非アクティブでなければキャラクターにフォーカスする。
        if (QuestNotesClientHtml.Manager.UserDataManager.GetLayoutRootView().IsActualEnabled)
        {
          Character.BoardObject.Select();
        }
      }

      if (Clicked != null)
      {
        Clicked(this, new HtmlElementEventArgs());
      }
    }

    /// <summary>
    /// Binds each field to its element by id; every other member assumes these are set.
    /// </summary>
    void InitializeComponent()
    {
      container = FindElement("container");
      containerStatus = FindElement("containerStatus");
      thumbnailContainer = FindElement("thumbnailContainer");
      thumbnail = FindElement("thumbnail");
      divMessage = FindElement("divMessage");
      divMessageContainer = FindElement("divMessageContainer");
      conversationView = FindControl<ConversationView>("conversationView");
      divStatus = FindElement("divStatus");
    }
  }
}
