/*
 * Holds the client's user settings, starting from built-in defaults in the constructor and taking
 * stored values through SetData. SetData must run before any change is persisted, because it is
 * what attaches the save handlers. After that, each property change raises PropertyChanged and
 * rewrites the whole object under the "Config" storage key. The tutorial pages and log filters are
 * also stored as separate lists, under "Config.<property>" keys, whenever items in their
 * collections change. The class also records which detail views and character details have already
 * been shown, and uses DetailShowingType to decide whether a view should appear.
 */
namespace QuestNotesCommon.Model.Client
{
  using Character = QuestNotesCommon.Model.Entity.Character;
  using Dependency;
  using Extend;
  using Log.LogFilter;
  using Manager;
  using Newtonsoft.Json;
  using PhoneGapSharpCore;
  using PhoneGapSharpCore.Extend;
  using QuestNotesCommon.Interface;
  using QuestNotesCommon.Model.Entity;
  using QuestNotesCommon.Model.Log;
  using QuestNotesCommon.Utility;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.Xml.Serialization;
  public class ConfigDataBase : StructuralObjectBase
  {
    /// <summary>
    /// Key for the whole serialized object; the list-valued settings use it as a prefix, joined to
    /// a property name with a dot.
    /// </summary>
    public const string ConfigDataStorageKey = "Config";

    /// <summary>
    /// ダイアログを自動で閉じるかどうか
    /// </summary>
    private bool IsDetailAutoCloseField;
    public bool IsDetailAutoClose
    {
      get
      {
        return IsDetailAutoCloseField;
      }
      set
      {
        // Assigning the value already held raises no event, so nothing is saved; a real change
        // raises PropertyChanged, which triggers Save once SetData has attached its handler.
        if (IsDetailAutoCloseField != value)
        {
          IsDetailAutoCloseField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsDetailAutoClose)));
        }
      }
    }

    /// <summary>
    /// These defaults are assigned before SetData attaches the save handler, so setting them writes
    /// nothing to storage.
    /// </summary>
    public ConfigDataBase()
    {
      IsAutoAttemptEndScene = true;
      IsFocused = true;
      IsMuteSound = false;
      IsAIEnabled = false;
      VolumeSound = 0.7;
      IsMute = false;
      Volume = 0.5;
      FontSize = 11;
      IsAllowEffectSound = true;
      IsDetailAutoClose = true;
      IsAutoLevelSync = true;
      EffectInterval = 800;
      DetailShowingType = DetailShowingType.Once;
      TutorialSet = new ObservableCollection<string>(); 
      ShowedDetailIds = new HashSet<string>();
      ShowedCharacterDetailIds = new HashSet<string>();
      InitializeDefaultLogFilter();
    }

    /// <summary>
    /// Builds two default views: "System" holds a System type filter, and "Message" holds the same
    /// type filter with IsCounterFilter set. They stay in effect unless SetData finds a stored
    /// LogFilters list.
    /// </summary>
    void InitializeDefaultLogFilter()
    {
      LogFilters = new ObservableCollection<LogFilterConfig>();
      var logFilterSystem = new LogFilterConfig { Name = "System" };
      logFilterSystem.Filters.Add(new TypeLogFilter { LogFilterType = LogFilterType.System });
      LogFilters.Add(logFilterSystem);
      var logFilterMessage = new LogFilterConfig { Name = "Message" };
      logFilterMessage.Filters.Add(new TypeLogFilter { LogFilterType = LogFilterType.System, IsCounterFilter = true });
      LogFilters.Add(logFilterMessage);
    }

    /// <summary>
    /// 設定を読込
    /// </summary>
    public void SetData(ConfigDataBase data)
    {
      // A null argument skips both the value copy and the sound volume update, but the stored
      // lists below are still loaded and the handlers are still attached.
      if (data != null)
      {
        // This value is replaced a few lines below by the separately stored tutorial list, so the
        // copied collection does not survive SetData.
        TutorialSet = data.TutorialSet;
        IsFocused = data.IsFocused;
        IsMuteSound = data.IsMuteSound;
        VolumeSound = data.VolumeSound;
        IsAIEnabled = data.IsAIEnabled;
        IsMute = data.IsMute;
        Volume = data.Volume;
        IsAutoAttemptEndScene = data.IsAutoAttemptEndScene;
        IsAllowEffectSound = data.IsAllowEffectSound;
        EffectInterval = data.EffectInterval;
        IsDetailAutoClose = data.IsDetailAutoClose;
        IsEventSkip = data.IsEventSkip;
        IsEnableTutorial = data.IsEnableTutorial;
        IsEventAuto = data.IsEventAuto;
        IsAutoLevelSync = data.IsAutoLevelSync;
        DetailShowingType = data.DetailShowingType;
        FontSize = data.FontSize;
        IsEnabledDirectChatFromAnyone = data.IsEnabledDirectChatFromAnyone;
        // This setter calls Save directly instead of going through PropertyChanged, so this
        // assignment writes the whole object even though the handler is not attached yet.
        PreviousPartyCharacterIds = data.PreviousPartyCharacterIds;
        // The sound manager gets 0 when muted and the stored level otherwise; for example, IsMute
        // false with Volume 0.5 sets BaseVolume to 0.5. IsMuteSound and VolumeSound drive
        // BaseSoundVolume the same way.
        if (data.IsMute)
        {
          UserDataManager.SoundManager.BaseVolume = 0;
        }
        else
        {
          UserDataManager.SoundManager.BaseVolume = data.Volume;
        }
        if (data.IsMuteSound)
        {
          UserDataManager.SoundManager.BaseSoundVolume = 0;
        }
        else
        {
          UserDataManager.SoundManager.BaseSoundVolume = data.VolumeSound;
        }
      }
      // A missing or unreadable entry gives an empty collection rather than null, so the handler
      // subscription on the next line cannot fail on a null reference.
      TutorialSet = LoadConfigList<string>(Capitalize.With(nameof(TutorialSet))).ToObservableCollection();
      TutorialSet.CollectionChanged += TutorialSet_CollectionChanged;
      // LogFilters is replaced only when its key exists, so a first run keeps the constructor's
      // two default filters.
      if (UserDataManager.StorageManager.Contains(string.Format("{0}.{1}", ConfigDataStorageKey, Capitalize.With(nameof(LogFilters)))))
      {
        LogFilters = LoadConfigList<LogFilterConfig>(Capitalize.With(nameof(LogFilters))).ToObservableCollection();
      }
      // The handlers are attached after loading so that loading does not trigger saves. They watch
      // the collection instances held at this point, not collections assigned to these properties
      // later.
      LogFilters.CollectionChanged += LogFilters_CollectionChanged;
      this.PropertyChanged += ConfigDataBase_PropertyChanged;
    }

    /// <summary>
    /// Every property change rewrites the whole object, including changes to the XmlIgnore
    /// collection properties.
    /// </summary>
    protected void ConfigDataBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      Save();
    }

    void TutorialSet_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      SaveConfigList<string>(Capitalize.With(nameof(TutorialSet)));
    }

    void LogFilters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      SaveConfigList<LogFilterConfig>(Capitalize.With(nameof(LogFilters)));
    }

    /// <summary>
    /// Writes the serialized object under ConfigDataStorageKey, replacing the previous value; the
    /// list settings are written separately by SaveConfigList.
    /// </summary>
    protected virtual void Save()
    {
      UserDataManager.StorageManager.Save(ConfigDataStorageKey, this.Serialize());
    }
    /// <summary>
    /// コンフィグごとの配列に属するキーの設定を保存する
    /// </summary>
    protected void SaveConfigList<T>(string propertyName)
    {
      // The property is found by reflection, so propertyName must exactly match a public property
      // of the runtime type whose value is an IEnumerable<T>. The serialized list then overwrites
      // the "Config.<propertyName>" entry.
      var key = string.Format("{0}.{1}", ConfigDataStorageKey, propertyName);
      var list = GetType().GetProperty(propertyName).GetValue(this) as IEnumerable<T>;
      UserDataManager.StorageManager.Save(key, list.SerializeList());
    }
    /// <summary>
    /// コンフィグごとの配列に属するキーの設定を読み込む
    /// </summary>
    protected IEnumerable<T> LoadConfigList<T>(string propertyName) where T : class
    {
      // Callers never receive null: an empty List<T> comes back when the key is absent, when
      // deserialization yields null, or when any step throws.
      try
      {
        var key = string.Format("{0}.{1}", ConfigDataStorageKey, propertyName);
        if (UserDataManager.StorageManager.Contains(key))
        {
          var str = UserDataManager.StorageManager.Load(key);
          var list = str.DeserializeList<T>();
          if (list != null)
          {
            return list;
          }
        }
      }
      catch
      {
        return new List<T>();
      }
      return new List<T>();
    }

    /// <summary>
    /// Unlike the other settings, this one has no equality check and raises no PropertyChanged;
    /// every assignment, even of the same instance, saves immediately.
    /// </summary>
    private ObservableCollection<string> PreviousPartyCharacterIdsField;
    public ObservableCollection<string> PreviousPartyCharacterIds
    {
      get { return PreviousPartyCharacterIdsField; }
      set
      {
        PreviousPartyCharacterIdsField = value;
        Save();
      }
    }

    private bool IsMuteSoundField;
    public bool IsMuteSound
    {
      get
      {
        return IsMuteSoundField;
      }
      set
      {
        if (IsMuteSoundField != value)
        {
          IsMuteSoundField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsMuteSound)));
        }
      }
    }

    /// <summary>
    /// 効果音の音量
    /// </summary>
    private double VolumeSoundField;
    [DataMember]
    public double VolumeSound
    {
      get
      {
        return VolumeSoundField;
      }
      set
      {
        if (VolumeSoundField != value)
        {
          VolumeSoundField = value;
          RaisePropertyChanged(Capitalize.With(nameof(VolumeSound)));
        }
      }
    }
    /// <summary>
    /// 音をミュートにするかどうか
    /// </summary>
    private bool IsMuteField;
    public bool IsMute
    {
      get
      {
        return IsMuteField;
      }
      set
      {
        if (IsMuteField != value)
        {
          IsMuteField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsMute)));
        }
      }
    }

    /// <summary>
    /// 自動でレベルシンクするかどうか
    /// </summary>
    private bool IsAutoLevelSyncField;
    [DataMember]
    public bool IsAutoLevelSync
    {
      get { return IsAutoLevelSyncField; }
      set
      {
        if (IsAutoLevelSyncField != value)
        {
          IsAutoLevelSyncField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsAutoLevelSync)));
        }
      }
    }

    /// <summary>
    /// 音量
    /// </summary>
    private double VolumeField;
    [DataMember]
    public double Volume
    {
      get
      {
        return VolumeField;
      }
      set
      {
        if (VolumeField != value)
        {
          VolumeField = value;
          RaisePropertyChanged(Capitalize.With(nameof(Volume)));
        }
      }
    }

    /// <summary>
    /// フォントサイズ
    /// </summary>
    private int FontSizeField;
    [DataMember]
    public int FontSize
    {
      get
      {
        return FontSizeField;
      }
      set
      {
        if (FontSizeField != value)
        {
          FontSizeField = value;
          RaisePropertyChanged(Capitalize.With(nameof(FontSize)));
        }
      }
    }
    /// <summary>
    /// ダイアログの表示条件
    /// </summary>
    DetailShowingType DetailShowingTypeField;
    [DataMember]
    public DetailShowingType DetailShowingType
    {
      get
      {
        return DetailShowingTypeField; 
      }
      set
      {
        if (DetailShowingTypeField != value)
        {
          DetailShowingTypeField = value;
          RaisePropertyChanged(Capitalize.With(nameof(DetailShowingType)));
        }
      }
    }
    private bool IsEnabledDirectChatFromAnyoneField;
    /// <summary>
    /// 誰からのダイレクトチャットも受けるかどうか
    /// </summary>
    [DataMember]
    public bool IsEnabledDirectChatFromAnyone
    {
      get { return IsEnabledDirectChatFromAnyoneField; }
      set
      {
        if (IsEnabledDirectChatFromAnyoneField != value)
        {
          IsEnabledDirectChatFromAnyoneField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsEnabledDirectChatFromAnyone)));
        }
      }
    }
    /// <summary>
    /// 効果音を有効にするかどうか
    /// </summary>
    private bool IsAllowEffectSoundField;
    public bool IsAllowEffectSound
    {
      get
      {
        return IsAllowEffectSoundField;
      }
      set
      {
        if (IsAllowEffectSoundField != value)
        {
          IsAllowEffectSoundField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsAllowEffectSound)));
        }
      }
    }
    /// <summary>
    /// 効果音を流す頻度
    /// </summary>
    private int EffectIntervalField;
    [DataMember]
    public int EffectInterval
    {
      get { return EffectIntervalField; }
      set
      {
        if (EffectIntervalField != value)
        {
          EffectIntervalField = value;
          RaisePropertyChanged(Capitalize.With(nameof(EffectInterval)));
        }
      }
    }
    /// <summary>
    /// Always returns true on every call. Once returns true the first time an Id is seen and
    /// records that Id. Never, or Once with an Id already recorded, returns false. Adding to the
    /// set raises no PropertyChanged, so the record is not saved by this call.
    /// </summary>
    public bool IsShowDetailView(IDetailData detailData)
    {
      if (DetailShowingType == DetailShowingType.Always)
      {
        return true;
      }
      else if (DetailShowingType == DetailShowingType.Once && !ShowedDetailIds.Contains(detailData.Id))
      {
        // Example with Once: the first call for Id "a" adds it and returns true, and a second call
        // for "a" returns false.
        ShowedDetailIds.Add(detailData.Id);
        return true;
      } 
      return false;
    }
    /// <summary>
    /// Character Ids whose detail view has been shown; ShowCharacterDetail only adds to this set
    /// and never clears it.
    /// </summary>
    HashSet<string> ShowedCharacterDetailIdsField;
    [XmlIgnore]
    public HashSet<string> ShowedCharacterDetailIds
    {
      get { return ShowedCharacterDetailIdsField; }
      set
      {
        if(ShowedCharacterDetailIdsField !=  value)
        {
          ShowedCharacterDetailIdsField = value;
          RaisePropertyChanged(Capitalize.With(nameof(ShowedCharacterDetailIds)));
        }
      }
    }
    /// <summary>
    /// Here Always behaves like Once: each character Id is shown at most once while it stays in the
    /// set, and only Never turns the view off entirely.
    /// </summary>
    public void ShowCharacterDetail(Character character)
    {
      //自分のパーティーメンバーや、敵の場合、オリジナルのキャラクターはスキップ
      //表示しない場合もスキップ
      if (character.IsPartyMember || character.BoardObject.ObjectType == ObjectType.Object || character.IsOriginal || DetailShowingType == DetailShowingType.Never)
      {
        return;
      }
      if (!ShowedCharacterDetailIds.Contains(character.CharacterBase.Id))
      {
        // The Id is recorded before the view task starts, and the returned task is not awaited, so
        // this method returns immediately.
        ShowedCharacterDetailIds.Add(character.CharacterBase.Id);
        DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync(character);
      }
    }
    HashSet<string> _showedDetailIdsField;
    [XmlIgnore]
    public HashSet<string> ShowedDetailIds
    {
      get { return _showedDetailIdsField; }
      set
      {
        if(_showedDetailIdsField != value)
        {
          _showedDetailIdsField = value;
          RaisePropertyChanged(Capitalize.With(nameof(ShowedDetailIds)));
        }
      }
    }
    /// <summary>
    /// 表示済みのチュートリアルページ
    /// </summary>
    ObservableCollection<string> TutorialSetField;
    /// <summary>
    /// Assigning a new collection raises PropertyChanged and saves the whole object, but does not
    /// write the list under its own key; only item changes in the instance wired up by SetData do
    /// that.
    /// </summary>
    [XmlIgnore]
    public ObservableCollection<string> TutorialSet
    {
      get { return TutorialSetField; }
      set
      {
        if(TutorialSetField != value)
        {
          TutorialSetField = value;
          RaisePropertyChanged(Capitalize.With(nameof(TutorialSet)));
        }
      }
    }
    /// <summary>
    /// ログのフィルタ設定
    /// </summary>
    ObservableCollection<LogFilterConfig> LogFiltersField;
    [XmlIgnore]
    public ObservableCollection<LogFilterConfig> LogFilters
    {
      get { return LogFiltersField; }
      set
      {
        if (LogFiltersField != value)
        {
          LogFiltersField = value;
          RaisePropertyChanged(Capitalize.With(nameof(LogFilters)));
        }
      }
    }
    /// <summary>
    /// 時刻が過ぎた際に自動でイベントを開始するかどうか
    /// </summary>
    private bool _isAutoAttemptEndSceneField;
    [DataMember]
    public bool IsAutoAttemptEndScene
    {
      get { return _isAutoAttemptEndSceneField; }
      set
      {
        if (_isAutoAttemptEndSceneField != value)
        {
          _isAutoAttemptEndSceneField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsAutoAttemptEndScene)));
        }
      }
    }
    /// <summary>
    /// 0番キャラクターをプレイヤーを見失った時にAIを有効にするかどうか
    /// </summary>
    bool _isAIEnabled;
    [DataMember]
    public bool IsAIEnabled
    {
      get { return _isAIEnabled; }
      set
      {
        if (_isAIEnabled != value)
        {
          _isAIEnabled = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsAIEnabled)));
        }
      }
    }
    private bool IsFocusedField;
    public bool IsFocused
    {
      get
      {
        return IsFocusedField;
      }
      set
      {
        if (IsFocusedField != value)
        {
          IsFocusedField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsFocused)));
        }
      }
    }
    /// <summary>
    /// The nullable type separates "not yet chosen" (null) from an explicit false; SetData copies a
    /// null through unchanged.
    /// </summary>
    private bool? IsEnableTutorialField;
    /// <summary>
    /// チュートリアルを有効にするかどうか。nullはまだ設定されていないことを意味する
    /// </summary>
    [DataMember]
    public bool? IsEnableTutorial
    {
      get
      {
        return IsEnableTutorialField;
      }
      set
      {
        if (IsEnableTutorialField != value)
        {
          IsEnableTutorialField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsEnableTutorial)));
        }
      }
    }
    private bool IsEventSkipField;
    public bool IsEventSkip
    {
      get
      {
        return IsEventSkipField;
      }
      set
      {
        if (IsEventSkipField != value)
        {
          IsEventSkipField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsEventSkip)));
        }
      }
    }
    private bool IsEventAutoField;
    public bool IsEventAuto
    {
      get
      {
        return IsEventAutoField;
      }
      set
      {
        if (IsEventAutoField != value)
        {
          IsEventAutoField = value;
          RaisePropertyChanged(Capitalize.With(nameof(IsEventAuto)));
        }
      }
    } 
  }
}
