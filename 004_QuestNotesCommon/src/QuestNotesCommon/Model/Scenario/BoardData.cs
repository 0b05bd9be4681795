/*
 * Defines a board: its grid size, entry point, media, behaviour flags, lists of object, tip and
 * control commands, events and event ignitions. Changes to its properties and watched collections
 * raise notifications that set IsEdited, and name or isolation changes also flag the owning
 * scenario. At play time it also removes tip objects and objects from the current scene while
 * sending delete messages, builds a party-scoped id, and runs events by ignition type through the
 * event manager. RewardUtility caps money by level, and RewardData decides whether a reward
 * applies from a trigger or a variable.
 */
namespace QuestNotesCommon.Model.Scenario
{
  using Character = QuestNotesCommon.Model.Entity.Character;
  using System;
  using System.Collections.ObjectModel;
  using System.Collections.Generic;
  using System.Linq;
  using System.ComponentModel;

  using Message;
  using Command;
  using Utility;
  using Variable;
  using Board;
  using Entity;
  using Event;
  using Manager;
  using Newtonsoft.Json;
  using Service;
  using Dependency;
  using Interface;
  using Extend;
  using Attribute;
  using Enums;

  using StructureObjectBase = PhoneGapSharpCore.StructuralObjectBase;

  [Bridge.Reflectable(Inherits = true)]
  public class BoardData :
    StructureObjectBase,
    ISerializedCloneable
  {
    public bool IsPartial { get; set; }

    /// <summary>
    /// Not written to XML; nothing in this class reads or sets it.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public bool IsPartialLoaded { get; set; }

    private bool _isEdited;

    [System.Xml.Serialization.XmlIgnore]
    public bool IsEdited
    {
      get { return _isEdited; }
      set
      {
        // The equality check keeps repeated assignments from raising notifications, which matters
        // because BoardData_PropertyChanged skips IsEdited itself.
        if (_isEdited != value)
        {
          _isEdited = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsEdited));
        }
      }
    }

    public bool IsFolder { get; set; }

    private Location _enterPoint;

    public Location EnterPoint
    {
      get { return _enterPoint; }
      set
      {
        if (_enterPoint != value)
        {
          _enterPoint = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.EnterPoint));
        }
      }
    }

    private string _name;
    public string Name
    {
      get { return _name; }
      set
      {
        if (_name != value)
        {
          _name = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Name));
        }
      }
    }

    /// <summary>
    /// Computed from IsIsolatedByParty, so it is ignored by both serializers and re-notified from
    /// that property's setter instead of having its own setter.
    /// </summary>
    [JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public Uri Icon
    {
      get
      {
        // Returns null when no dependency provider is registered, so callers must handle a missing
        // icon.
        if (DependencyUtility.Current != null)
          return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(
            IsIsolatedByParty ? "Image/private.png" : "Image/public.png"));
          return null;
      }
    }

    private bool _isIsolatedByParty;
    public bool IsIsolatedByParty
    {
      get { return _isIsolatedByParty; }
      set
      {
        if (_isIsolatedByParty != value)
        {
          _isIsolatedByParty = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsIsolatedByParty));
          // Icon has no backing field and depends on this flag, so its binding must be told to
          // re-read.
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Icon));
        }
      }
    }

    public string Id { get; set; }

    private VariableProperty<string> _image;

    [Resource(ResourceType.Picture)]
    public VariableProperty<string> Image
    {
      get { return _image; }
      set
      {
        if (_image != value)
        {
          _image = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Image));
        }
      }
    }

    private VariableProperty<string> _sound;

    [Resource(ResourceType.Sound)]
    public VariableProperty<string> Sound
    {
      get { return _sound; }
      set {
        if (_sound != value)
        {
          _sound = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Sound));
        }
      }
    }

    private VariableProperty<string> _activeSound;

    [Resource(ResourceType.Sound)]
    public VariableProperty<string> ActiveSound
    {
      get { return _activeSound; }
      set {
        if (_activeSound != value)
        {
          _activeSound = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.ActiveSound));
        }
      }
    }

    private bool _isAllowActivate;

    public bool IsAllowActivate
    {
      get { return _isAllowActivate; }
      set
      {
        if (_isAllowActivate != value)
        {
          _isAllowActivate = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsAllowActivate));
        }
      }
    }

    private bool _isVisibleBoard;

    public bool IsVisibleBoard
    {
      get { return _isVisibleBoard; }
      set
      {
        if (_isVisibleBoard != value)
        {
          _isVisibleBoard = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsVisibleBoard));
        }
      }
    }

    private bool _isAllowFavorite;

    public bool IsAllowFavorite
    {
      get { return _isAllowFavorite; }
      set
      {
        if (_isAllowFavorite != value)
        {
          _isAllowFavorite = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsAllowFavorite));
        }
      }
    }

    private bool _isAllowNavigate;

    public bool IsAllowNavigate
    {
      get { return _isAllowNavigate; }
      set
      {
        if (_isAllowNavigate != value)
        {
          _isAllowNavigate = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsAllowNavigate));
        }
      }
    }

    private bool _isDisableDefaultAI;

    public bool IsDisableDefaultAI
    {
      get { return _isDisableDefaultAI; }
      set
      {
        if (_isDisableDefaultAI != value)
        {
          _isDisableDefaultAI = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.IsDisableDefaultAI));
        }
      }
    }

    private bool _hasBoss;

    public bool HasBoss
    {
      get { return _hasBoss; }
      set
      {
        if (_hasBoss != value)
        {
          _hasBoss = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.HasBoss));
        }
      }
    }

    /// <summary>
    /// These setters replace the collection without re-subscribing CollectionChanged, which is
    /// wired only to the instances created in the constructor.
    /// </summary>
    public ObservableCollection<CreateObjectCommand> ObjectList { get; set; }
    public ObservableCollection<CreateTipObjectCommand> TipObjectList { get; set; }
    public ObservableCollection<ControlCommandBase> ControlList { get; set; }

    public ObservableCollection<TipData> TipDataList { get; set; }

    public List<string> BoardVariableIds { get; set; }

    public ObservableCollection<VariableDeclare> BoardVariables { get; set; }

    public ObservableCollection<EventData> EventList { get; set; }

    public string EnterEvent { get; set; }
    public string RoundEvent { get; set; }
    public string LoadEvent { get; set; }
    public ObservableCollection<BoardEventIgnition> EventIgnitions { get; set; }

    private Location _size;
    public Location Size
    {
      get { return _size; }
      set
      {
        if (_size != value)
        {
          _size = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Size));
        }
      }
    }

    /// <summary>
    /// The setters below raise PropertyChanged, but SetChangeEvent runs last, so these defaults do
    /// not mark a fresh board as edited.
    /// </summary>
    public BoardData()
    {
      Id = "";
      EnterPoint = new Location();
      Name = "";

      IsAllowActivate = true;
      IsAllowFavorite = true;
      IsAllowNavigate = true;
      IsDisableDefaultAI = false;
      // ActiveSound, Image and Sound are VariableProperty<string>, so these string assignments
      // rely on an implicit conversion from string.
      ActiveSound = "";
      RoundEvent = "";
      Image = "";
      Sound = "";
      IsIsolatedByParty = true;

      ObjectList = new ObservableCollection<CreateObjectCommand>();
      EventList = new ObservableCollection<EventData>();
      TipDataList = new ObservableCollection<TipData>();
      TipObjectList = new ObservableCollection<CreateTipObjectCommand>();
      ControlList = new ObservableCollection<ControlCommandBase>();

      BoardVariableIds = new List<string>();

      BoardVariables = new ObservableCollection<VariableDeclare>();
      EventIgnitions = new ObservableCollection<BoardEventIgnition>();
      
      IsVisibleBoard = true;
      Size = new Location(10, 10);

      SetChangeEvent();
    }

    /// <summary>
    /// Six collections are watched. BoardVariables and BoardVariableIds are not among them, so
    /// changes to them do not set IsEdited.
    /// </summary>
    private void SetChangeEvent()
    {
      EventList.CollectionChanged += CollectionChanged;
      ObjectList.CollectionChanged += CollectionChanged;
      TipDataList.CollectionChanged += CollectionChanged;
      TipObjectList.CollectionChanged += CollectionChanged;
      ControlList.CollectionChanged += CollectionChanged;
      EventIgnitions.CollectionChanged += CollectionChanged;
      PropertyChanged += BoardData_PropertyChanged;
    }

    void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      IsEdited = true;
    }

    private void BoardData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Without this early return, setting IsEdited to false would raise PropertyChanged and this
      // handler would set it straight back to true.
      if (e.IsPropertyOf(PhoneGapSharpCore.Capitalize.With(() => this.IsEdited)))
        return;
      // Only these two properties affect how the board appears in the scenario's board list, so
      // only they propagate the edit to the scenario, and only if this instance is actually in
      // that list.
      if (e.IsPropertyOf(PhoneGapSharpCore.Capitalize.With(() => this.IsIsolatedByParty)) ||
        e.IsPropertyOf(PhoneGapSharpCore.Capitalize.With(() => this.Name)))
      {
        if (UserDataManager.ScenarioData != null &&
          UserDataManager.ScenarioData.BoardDataList.Contains(this))
          UserDataManager.ScenarioData.IsEdited = true;
      }
      IsEdited = true;
    }

    public override string ToString()
    {
      return string.Format("[{0}]", Name);
    }

    /// <summary>
    /// Gives the id used for the board at play time. Party-isolated boards get one instance per
    /// party, or per character when there is no party. Example: Id "forest", character "c1" with no
    /// party gives "forest@c1". The same board with a party owned by "p9" gives "forest@p9".
    /// </summary>
    public string GetActualId()
    {
      // Ids that start with "http" are returned unchanged even when the board is isolated.
      if (Id.StartsWith("http"))
        return Id;
      if (IsIsolatedByParty)
      {
        // Needs UserDataManager.Character to be set whenever the board is isolated.
        if (UserDataManager.Character.Party == null)
          return Id + "@" + UserDataManager.Character.Id;
        else
          return Id + "@" + UserDataManager.Character.Party.OwnerId;
      }
      return Id;
    }

    /// <summary>
    /// Removes the tip both from the board's stored commands and from the live scene. The scene
    /// removal and the delete message happen even when no stored command matched.
    /// </summary>
    public void DeleteTipObject(Location location)
    {
      // Command coordinates are stored as strings, so the location is compared by its text form.
      // Only the first match is removed. Removing it also fires CollectionChanged and marks the
      // board edited.
      var createTipObjectCommand = TipObjectList.Where(p =>
          p.LocationX == location.X.ToString() && p.LocationY == location.Y.ToString()).FirstOrDefault();
      if (createTipObjectCommand != null)
        TipObjectList.Remove(createTipObjectCommand);
      var tipObject = UserDataManager.Scene.GetTipObject(location);
      if (tipObject != null)
      {
        UserDataManager.Character.Board.TipObjects.Remove(tipObject);
        var tipObjectMessage = new TipObjectMessage();
        // The message carries only the location and the deleted flag, which is enough for the
        // receiver to identify the tip.
        tipObjectMessage.TipObject = new TipObject()
        {
          Location = location,
          IsDeleted = true
        };
        UserDataManager.QuestNotesClient.SendMessage(tipObjectMessage, false);
      }
    }

    /// <summary>
    /// A non-empty privateId takes priority over location when choosing which character to delete.
    /// </summary>
    public void DeleteObject(Location location, string privateId)
    {
      IEnumerable<Character> characters = null;
      if (!string.IsNullOrEmpty(privateId))
        characters = UserDataManager.Scene.GetCharacters().Where(p=>p.PrivateId == privateId);
      else
        characters = UserDataManager.Scene.GetCharacters().Where(p=>p.Location==location);
      // Restricts deletion to plain objects (ObjectType None or Object) and takes the first match,
      // so other kinds of characters at the same spot are left alone.
      var character = characters.Where(p =>
          p.BoardObject.ObjectType == ObjectType.None || p.BoardObject.ObjectType == ObjectType.Object
          ).FirstOrDefault();
      if (character != null)
      {
        var objectMessage = new ObjectMessage();
        objectMessage.ObjectId = character.Id;
        objectMessage.Type = ObjectMessageType.Delete;
        // The delete message is sent before the character leaves the local scene, using the id
        // read from it above.
        UserDataManager.QuestNotesClient.SendMessage(objectMessage, false);
        UserDataManager.Scene.RemoveCharacter(character);
      }
    }

    /// <summary>
    /// Evaluated lazily over EventIgnitions, keeping their order and any duplicate event ids.
    /// </summary>
    public IEnumerable<string> GetEventIgnitions(BoardEventIgnitionType ignitionTypeType)
    {
      return EventIgnitions.Where(p => p.IgnitionType == ignitionTypeType).Select(p=>p.EventId);
    }

    public IEnumerable<EventInvoker> GetInvokers(BoardEventIgnitionType type)
    {
      // ContextId is the enum name of the ignition type, for example "Enter" if the type has that
      // member.
      return GetEventIgnitions(type).Select(p => new EventInvoker()
      {
        EventIdOrUrl = p,
        ContextId = type.ToString()
      });
    }

    /// <summary>
    /// The returned task is whatever EventManager.Invoke gives for the whole batch of matching
    /// invokers; an empty batch is passed on as is.
    /// </summary>
    public System.Threading.Tasks.Task<bool> InvokeEvent(BoardEventIgnitionType type)
    {
      var invokers = GetInvokers(type);
      return UserDataManager.EventManager.Invoke(invokers);
    }
  }

  /// <summary>
  /// Stateless helpers that size money rewards by how a character's level compares with a
  /// scenario's target.
  /// </summary>
  public static class RewardUtility
  {
    public const int MaxMasterEditableReward = 20;
    /// <summary>
    /// Example: when the bonus applies the cap is 100; a character over the target level gets 50.
    /// </summary>
    public static int GetMaxMoney(Character character, Entity.Scenario scenario)
    {
      if (IsEnableBonus(character, scenario))
        return 100;
      return 50;
    }

    public static bool IsEnableBonus(
      Character character,Entity.Scenario scenario)
    {
      // The bonus holds up to and including the target's maximum level. Example: actual level 10
      // with a maximum of 10 still gets it; level 11 does not.
      if (character.GetActualLevel() > scenario.TargetLevelType.GetMaxLevel())
        return false;
      return true;
    }
  }

  /// <summary>
  /// A reward value with a description, shown conditionally through either a trigger or a variable.
  /// </summary>
  [Bridge.Reflectable(Inherits = true)]
  public class RewardData : StructureObjectBase
  {
    [System.Xml.Serialization.XmlIgnore]
    public int Honor { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    [PhoneGapSharpCore.Json.Bindable]
    public int ActualValue { get; set; }

    private int _value;

    [PhoneGapSharpCore.Json.Bindable]
    public int Value
    {
      get { return _value; }
      set
      {
        if (_value != value)
        {
          _value = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Value));
        }
      }
    }

    VariableId _variableId;

    public VariableId VariableId
    {
      get { return _variableId; }
      set
      {
        if (_variableId != value)
        {
          _variableId = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.VariableId));
        }
      }
    }
    public Trigger.TriggerBase Trigger { get; set; }
    
    private string _description;

    [PhoneGapSharpCore.Json.Bindable]
    public string Description
    {
      get { return _description; }
      set
      {
        if (_description != value)
        {
          _description = value;
          RaisePropertyChanged(PhoneGapSharpCore.Capitalize.With(() => this.Description));
        }
      }
    }

    /// <summary>
    /// VariableId is set from an empty string, which relies on an implicit conversion; IsSuitable
    /// treats an empty id as "no variable".
    /// </summary>
    public RewardData ()
    {
      Description = "";
      Value = 0;
      VariableId = "";
    }

    /// <summary>
    /// Checks in priority order: a trigger, if present, decides alone; otherwise a variable
    /// decides; with neither, the reward always applies.
    /// </summary>
    public bool IsSuitable()
    {
      if (Trigger != null)
        return Trigger.IsTriggered(new Trigger.TriggerContext(UserDataManager.Character));
      if (!string.IsNullOrEmpty(VariableId))
      {
        var value = VariableId.GetVariableValue();
        // The variable's value must equal true.ToString(), i.e. "True", so any other value,
        // including "1" or an empty value, makes the reward unsuitable.
        return Enums.ComparisonOperator.Equal.IsMatch(value, true.ToString());
      }
      return true;
    }
  }
}
