/*
 * Models one effect of an action. It holds the configured amount and dice as text, the effect
 * type, a serialized Tag payload, and the runtime outcome: target, location, dice, hit result and
 * actual value. The behaviour object comes from EffectUtility.GetEffect for this data. RunEffect
 * resolves the target, runs the effect or reuses a pinned result, and applies deny effects that
 * zero ActualValue. It then runs the ChainedEffect entries with the same hit result and appends
 * reaction effects. ShowAsync later plays this effect's visual and then its chained effects'
 * visuals, with IsVisble and IsEffected deciding what appears.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

#endregion

namespace QuestNotesCommon.Model.Effect
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    [DataContract]
    public class EffectData : StructuralObjectBase, IDicesData, ISerializedCloneable, ITargetHolder, ICopyable<EffectData>
    {
        #region Field

        private string ValueField;

        private string ValueDiceField;

        private Statuses DependencyStatusField;

        private string EffectTypeClientField;

        /// <summary>
        /// Cached deserialized form of Tag: GetTagObject fills it, SetTagObject replaces it, and
        /// assigning ClientEffectType clears it.
        /// </summary>
        private object _tagObject;

        /// <summary>
        /// Cache for TargetCharacter, reused only while its Id still matches TargetCharacterId.
        /// </summary>
        private Character _targetCharacter;

        #endregion

        #region Property

        /// <summary>
        /// Resolves the behaviour object anew on every call; Name, Header and Image return null
        /// when it yields null.
        /// </summary>
        public EffectBase GetEffect()
        {
            return EffectUtility.GetEffect(this);
        }

        /// <summary>
        /// エフェクト名を取得します。
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                var effect = GetEffect();
                return effect != null ? HeaderAttribute.GetText(effect, null) : null;
            }
        }

        [IgnoreDataMember, XmlIgnore]
        public string Header {
            get
            {
                var effect = GetEffect();
                return effect != null ? effect.ToString() : null;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public string Image
        {
            get
            {
                var effect = GetEffect();
                return effect != null ? effect.Image : null;
            }
        }

        /// <summary>
        /// エフェクトの種類を取得または設定します。
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public EffectType ClientEffectType
        {
            // The type is stored as its enum name in EffectTypeClient; this property converts that
            // text in both directions.
            get { return EffectTypeClient.ToEnum<EffectType>(); }
            // Clearing the cache makes the next GetTagObject call deserialize Tag again for the
            // new type. Image and Header are notified because both come from the effect resolved
            // by type.
            set
            {
                _tagObject = null;
                RaisePropertyChanged("ClientEffectType");
                EffectTypeClient = value.ToString();
                RaisePropertyChanged("Image");
                RaisePropertyChanged("Header");
            }
        }

        public bool IsSupportReversed { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Trigger, Target, Move, Action, Event, Round and ActionDetect do not need a resolved
        /// TargetCharacter, so IsVisble does not hide them when none is found.
        /// </summary>
        [XmlIgnore]
        public bool IsRequireTargetCharacter
        {
            get
            {
                if (ClientEffectType == EffectType.Trigger ||
                    ClientEffectType == EffectType.Target ||
                    ClientEffectType == EffectType.Move ||
                    ClientEffectType == EffectType.Action ||
                    ClientEffectType == EffectType.Event ||
                    ClientEffectType == EffectType.Round||
                    ClientEffectType == EffectType.ActionDetect)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// For these types RunEffect works on a new empty Character instead of the character looked
        /// up by TargetCharacterId.
        /// </summary>
        [XmlIgnore]
        public bool IsDirectionTarget
        {
            get
            {
                if (ClientEffectType == EffectType.Trigger ||
                    ClientEffectType == EffectType.Move ||
                    ClientEffectType == EffectType.Target ||
                    ClientEffectType == EffectType.Support ||
                    ClientEffectType == EffectType.Status)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsDodgeable { get; set; }

        public bool IsResistable { get; set; }

        /// <summary>
        /// 対象がオブジェクトの場合に反映しないか
        /// </summary>
        public bool IsDisableToObject { get; set; }

        /// <summary>
        /// 効果値を取得または設定します。
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Number)]
        public string Value
        {
            get { return ValueField; }
            // Notifies only on a real change; Header is notified too because the display text
            // comes from the effect and can include the amount.
            set
            {
                if (ValueField != value)
                {
                    ValueField = value;
                    RaisePropertyChanged("Value");
                    RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// ダイス数を取得または設定します。
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Number)]
        public string ValueDice
        {
            get { return ValueDiceField; }
            // Same change check as Value; Header is refreshed because the dice count can appear in
            // it.
            set
            {
                if (ValueDiceField != value)
                {
                    ValueDiceField = value;
                    RaisePropertyChanged("ValueDice");
                    RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// 効果値を適用しているイベントを取得または設定します。
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public EventInvoker Invoker { get; set; }

        public int SupportValue { get; set; }

        public int SupportValueDice { get; set; }

        [IgnoreDataMember, XmlIgnore]
        public string AttachedBy { get; set; }

        /// <summary>
        /// 値を取得または設定します。
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public int ValueInt
        {
            // Resolves Value through TextUtility with 0 and the current Invoker on every read, so
            // the result can change with the invoker. Setting stores the decimal text, so 5
            // becomes "5".
            get { return TextUtility.ReplaceAllSpecialTextAsInt(Value,0, Invoker); }
            set { Value = value.ToString(); }
        }

        /// <summary>
        /// 一時的なIDを取得または設定します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public string TempId { get; set; }

        /// <summary>
        /// 親の効果を取得または設定します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public EffectData Parent { get; set; }


        /// <summary>
        /// ダイス数を取得または設定します。
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public int ValueDiceInt
        {
            // Same resolution as ValueInt, applied to ValueDice.
            get { return TextUtility.ReplaceAllSpecialTextAsInt(ValueDice, 0, Invoker); }
            set { ValueDice = value.ToString(); }
        }

        public Statuses DependencyStatus
        {
            get { return DependencyStatusField; }
            set
            {
                // Equals is used, so assigning the current status again raises no notification.
                if (!DependencyStatusField.Equals(value))
                {
                    DependencyStatusField = value;
                    RaisePropertyChanged("DependencyStatus");
                    RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// エフェクトに適用される判定の種類を取得または設定します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public ConditionType ConditionType
        {
            // Stores the enum name in Tag, the same field that SetTagObject writes serialized
            // objects into, so the two views of Tag overwrite each other.
            get { return Tag.ToEnum<ConditionType>(); }
            set
            {
                RaisePropertyChanged("ConditionType");
                RaisePropertyChanged("Header");
                Tag = value.ToString();
            }
        }

        /// <summary>
        /// エフェクトの種類
        /// </summary>
        [DataMember]
        public string EffectTypeClient
        {
            get { return EffectTypeClientField; }
            set
            {
                if (EffectTypeClientField != value)
                {
                    EffectTypeClientField = value;
                    RaisePropertyChanged("Header");
                    RaisePropertyChanged("EffectTypeClient");
                }
            }
        }

        /// <summary>
        /// 対象キャラクターのIDを取得または設定します。
        /// </summary>
        [DataMember, XmlIgnore]
        public string TargetCharacterId { get; set; }

        /// <summary>
        /// エフェクトの方向を取得または設定します。
        /// </summary>
        [DataMember, XmlIgnore]
        public Directions Direction { get; set; }

        /// <summary>
        /// エフェクトの位置のX位置を取得または設定します。
        /// </summary>
        [XmlIgnore, DataMember]
        public int LocationX { get; set; }

        /// <summary>
        /// エフェクトの位置のY位置を取得または設定します。
        /// </summary>
        [XmlIgnore, DataMember]
        public int LocationY { get; set; }

        /// <summary>
        /// エフェクトの位置を取得または設定します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public Location Location
        {
            // Built fresh from LocationX and LocationY on each read, so changing the returned
            // value does not move the effect unless it is assigned back.
            get { return new Location(LocationX, LocationY); }
            set
            {
                LocationX = value.X;
                LocationY = value.Y;
            }
        }

        /// <summary>
        /// ダイス目リストを取得または設定します。
        /// </summary>
        [XmlIgnore,DataMember]
        public List<int> HitDices { get; set; }

        /// <summary>
        /// 効果の結果を取得または設定します。
        /// </summary>
        [XmlIgnore, DataMember]
        public HitResult HitResult { get; set; }

        /// <summary>
        /// 実際の値を取得定します。
        /// </summary>
        [XmlIgnore, DataMember]
        public int ActualValue { get; set; }

        /// <summary>
        /// 実際のタイプを取得定します。
        /// </summary>
        [XmlIgnore, DataMember]
        public EffectType ActualType { get; set; }

        /// <summary>
        /// タグを取得または設定します。
        /// </summary>
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// タグをオブジェクトとして取得します
        /// </summary>
        /// <typeparam name="T">タグのシリアル化された種類</typeparam>
        public T GetTagObject<T>() where T : class
        {

            // The cached object is cast with as, so asking for a different T than the one cached
            // gives null instead of parsing Tag again.
            if (_tagObject != null)
            {
                return _tagObject as T;
            }
            // デシリアライズなし不能であれば終了
            if (!string.IsNullOrEmpty(Tag))
            {
                // Only a non-null result is cached; a null or empty Tag, or one that fails to
                // deserialize, returns null without caching.
                var value = SerializeUtility.Deserialize<T>(Tag);
                if (value != null)
                {
                    _tagObject = value;
                    return _tagObject as T;
                }
            }
            return default(T);
        }

        /// <summary>
        /// タグをオブジェクトを設定します
        /// </summary>
        /// <typeparam name="T">タグのシリアル化された種類</typeparam>
        /// <param name="value">オブジェクト</param>
        public void SetTagObject<T>(T value) where T : class
        {
            // Keeps the cache and Tag in step: null clears both, otherwise Tag becomes the
            // serialized text of value.
            _tagObject = value;
            // NULLだったらタグを消して終了
            if (value == null)
            {
                Tag = null;
                return;
            }
            Tag = SerializeUtility.Serialize(value);
        }

        /// <summary>
        /// 連鎖的に発生する効果の一覧
        /// </summary>
        [DataMember]
        public ObservableCollection<EffectData> ChainedEffect { get; set; }

        [XmlIgnore, DataMember]
        public bool IsVisibleEffectText { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The defaults keep HitDices and ChainedEffect non-null for Copy, RunEffect and ShowAsync.
        /// A new effect starts as a hit with amount "0", no dependency status and visible text.
        /// </summary>
        public EffectData()
        {
            Value = "0";
            ValueDice = "0";
            IsVisibleEffectText = true;
            ChainedEffect = new ObservableCollection<EffectData>();
            HitResult = HitResult.Hit;
            DependencyStatus = Statuses.None;
            HitDices = new List<int>();
        }
        #endregion

        #region Method

        /// <summary>
        /// Builds an already-resolved effect with hidden text. ActualType and ClientEffectType are
        /// both the given type, and ActualValue is the given value, so IsEffected is true when
        /// value is at least 1.
        /// </summary>
        public static EffectData CreateInvisibleEffect(EffectType type, string characterId, int value)
        {
            return new EffectData
            {
                ClientEffectType = type,
                ActualType = type,
                TargetCharacterId = characterId,
                IsVisibleEffectText = false,
                ActualValue = value
            };
        }

        /// <summary>
        /// 表示されている場合trueを返します。
        /// </summary>
        public bool IsVisble()
        {
            // レジスト失敗で、
            if (ClientEffectType == EffectType.Check && HitResult == HitResult.Resist)
            {
                return false;
            }

            if (IsVisibleWheNotHit())
            {
                if (!HitResult.IsFailed())
                {
                    return true;
                }
            }
            if (IsRequireTargetCharacter)
            {
                if (TargetCharacter == null)
                {
                    return false;
                }
            }
            return (IsEffected() || IsVisibleWhenNotEffected()) && HitResult.IsHit();
        }


        /// <summary>
        /// These damage, recover and Round types still show with ActualValue below 1, so a hit
        /// Damage of 0 is displayed.
        /// </summary>
        bool IsVisibleWhenNotEffected()
        {
            return ClientEffectType == EffectType.Damage ||
                   ClientEffectType == EffectType.DamageAP ||
                   ClientEffectType == EffectType.DamageSP ||
                   ClientEffectType == EffectType.DamageWill ||
                   ClientEffectType == EffectType.ReduceDamage ||
                   ClientEffectType == EffectType.Recover ||
                   ClientEffectType == EffectType.RecoverAP ||
                   ClientEffectType == EffectType.RecoverSP ||
                   ClientEffectType == EffectType.RecoverWill ||
                   ClientEffectType == EffectType.Round;
        }

        /// <summary>
        /// ログリストに表示しないイベント種別かどうか
        /// </summary>
        public bool IsLogListInvisibleEffectType()
        {
            // A GetCondition effect is hidden when its Tag deserializes to a Condition with
            // IsVisible false; this parses Tag directly rather than using the tag cache.
            if (ClientEffectType == EffectType.GetCondition)
            {
                var condition = SerializeUtility.Deserialize<Condition>(Tag);
                if (condition != null && !condition.IsVisible)
                {
                    return true;
                }
            }
            // Apart from that case, exactly these eight types are kept out of the log list.
            return ClientEffectType == EffectType.Move ||
                   ClientEffectType == EffectType.Hitch ||
                   ClientEffectType == EffectType.Knockback ||
                   ClientEffectType == EffectType.Support ||
                   ClientEffectType == EffectType.Trigger ||
                   ClientEffectType == EffectType.Target ||
                   ClientEffectType == EffectType.Event ||
                   ClientEffectType == EffectType.Round;
        }

        /// <summary>
        /// 失敗の場合でも表示する場合のみtrueを返します
        /// </summary>
        bool IsVisibleWheNotHit()
        {
            return ClientEffectType == EffectType.Dodge ||
                ClientEffectType == EffectType.Resist ||
                   ClientEffectType == EffectType.Check;
        }

        /// <summary>
        /// The returned task completes once this effect's Show finishes, or at once if the effect
        /// is hidden. When the effect took effect as a hit, it instead waits for every chained
        /// effect's ShowAsync, all started together and joined through WhenAll.
        /// </summary>
        public Task ShowAsync(ActionDataBase actionData)
        {
            var taskSource = new TaskCompletionSource<bool>();
            if (IsVisble())
            {
                Task<bool> result = GetEffect().Show(actionData, actionData.Character, TargetCharacter);
                // A null task from Show is treated as already finished with true.
                if (result == null)
                {
                    result = TaskUtility.True;
                }
                // Effects and chained effects are checked inside the continuation, after Show has
                // finished, through ContinueWithOnDispatcher.
                result.ContinueWithOnDispatcher(p =>
                {
                    if (IsEffected() && HitResult.IsHit())
                    {
                        var taskList = new List<Task>();
                        foreach (var data in ChainedEffect)
                        {
                            taskList.Add(data.ShowAsync(actionData));
                        }
                        UserDataManager.AsyncContext.WhenAll(taskList).PassThrough(taskSource);
                    }
                    else
                    {
                        taskSource.SetResult(true);
                    }
                });
            }
            else
            {
                taskSource.SetResult(true);
            }
            return taskSource.Task;
        }

        /// <summary>
        /// An effect counts as applied when ActualValue is 1 or more, except a Check with HitResult
        /// Resist. For example, ActualValue 3 gives true, and after a deny effect sets it to 0 the
        /// result is false.
        /// </summary>
        public bool IsEffected()
        {
            //　リゾナンスチェックは既に命中している場合があるのでチェック項目に通っても効果に出ない
            if (ClientEffectType == EffectType.Check && HitResult == HitResult.Resist)
            {
                return false;
            }
            return ActualValue >= 1;
        }

        /// <summary>
        /// 命中値を取得または設定します。
        /// </summary>
        [XmlIgnore,DataMember]
        public int HitValue { get; set; }

        public bool IsCheck()
        {
            return false;
        }

        /// <summary>
        /// キャラクター情報を取得します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public Character TargetCharacter
        {
            // A null or empty id gives null. Otherwise the attending characters from the scene are
            // searched with Find and the match is cached for later reads with the same id.
            get
            {
                if (string.IsNullOrEmpty(TargetCharacterId))
                {
                    return null;
                }
                if (_targetCharacter != null && _targetCharacter.Id == TargetCharacterId)
                {
                    return _targetCharacter;
                }
                IEnumerable<Character> characters = UserDataManager.Scene.GetAttendCharacters(true, true);
                _targetCharacter = characters.Find(TargetCharacterId);
                return _targetCharacter;
            }
        }

        /// <summary>
        /// 効果を実行します。
        /// </summary>
        public bool RunEffect(ActionDataBase actionData, IActionData targetAction = null)
        {
            // Returns false early when there is no target or board object. It also returns false
            // early for a reaction effect without targetAction, and for an object target when
            // IsDisableToObject is set, which marks HitResult FailedByTarget. Otherwise the order
            // is: compute or reuse the result, apply deny effects, then let IsEffected gate the
            // chained run. The method returns true only if a reaction applied or a chained effect
            // succeeded.
            Character targetCharacter = TargetCharacter;
            if (IsDirectionTarget)
            {
                // The new Character gets its own CharacterBase and BoardObject, so the checks
                // below pass even without a TargetCharacterId.
                targetCharacter = new Character { CharacterBase = new CharacterBase(), BoardObject = new BoardObject() };
            }
            if (targetCharacter == null || targetCharacter.BoardObject == null)
            {
                return false;
            }
            if (IsDisableToObject && targetCharacter.BoardObject.ObjectType == ObjectType.Object)
            {
                HitResult = HitResult.FailedByTarget;
                return false;
            }

            bool result = false;
            var effect = GetEffect();
            if (effect != null)
            {
                if (effect is IReactionEffect && targetAction == null)
                {
                    return false;
                }
                // A result pinned under TempId is reused instead of running the effect again. Tag,
                // ActualValue, HitDices and HitResult are copied from it, so the pinned numbers
                // are taken as they are.
                if (!string.IsNullOrEmpty(TempId) && actionData.PinnedEffectDatas.ContainsKey(TempId))
                {
                    var effectData = actionData.PinnedEffectDatas[TempId];
                    Tag = effectData.Tag;
                    ActualValue = effectData.ActualValue;
                    HitDices = effectData.HitDices;
                    HitResult = effectData.HitResult;
                }
                else
                {
                    effect.Run(actionData, targetAction);

                    // 拒絶効果が指定されている場合は効果値を0にする
                    ApplyDenyEffect(targetAction, targetCharacter);
                }
                if (IsEffected())
                {
                    result = OnEffected(actionData, targetAction, effect);
                }
                // Reaction effects are collected only for actions that are not generated. They are
                // appended after the chained run above, so they are left for ShowAsync rather than
                // run in this call.
                if (!actionData.IsGenerated)
                {
                    foreach (var retriever in actionData.ReactionEffectRetriever.GetEffects(this, targetCharacter))
                    {
                        ChainedEffect.Add(retriever);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every chained effect inherits this effect's HitResult before it runs, and all of them
        /// run even after one succeeds. The result is true if the reaction applied or any chained
        /// effect returned true.
        /// </summary>
        bool OnEffected(ActionDataBase actionData, IActionData targetAction, EffectBase effect)
        {
            bool result  = false;
            if (effect is IReactionEffect && ((IReactionEffect)effect).Apply(actionData, targetAction))
            {
                result = true;
            }
            foreach (var effectData in ChainedEffect)
            {
                effectData.HitResult = HitResult;
                if (effectData.RunEffect(actionData, targetAction))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定したアクションが持っている拒絶効果を実行
        /// </summary>
        void ApplyDenyEffect(IActionData targetAction,Character targetCharacter)
        {
            // 対象キャラクターの拒絶効果
            ApplyDenyEffect(targetCharacter.RevisionData.DenyEffects);
            // ターゲットがアクションの場合はアクションの拒絶効果
            if (targetAction is ActionData)
            {
                // Only an ActionData target carries its own DenyEffects list; other IActionData
                // kinds add nothing beyond the character's deny effects.
                var action = targetAction as ActionData;

                if (action.DenyEffects != null)
                {
                    ApplyDenyEffect(action.DenyEffects);
                }
            }
        }

        /// <summary>
        /// Any matching deny entry sets ActualValue to 0, which makes IsEffected false and skips
        /// the chained run. Several matches have the same result as one.
        /// </summary>
        void ApplyDenyEffect(IEnumerable<DenyEffect> effects)
        {
            foreach (var effect in effects)
            {
                if (effect.IsDeny(this))
                {
                    ActualValue = 0;
                }
            }
        }

        #endregion

        #region ICopyable<EffectData> メンバ

        /// <summary>
        /// Copies ChainedEffect recursively and HitDices into a new list, but keeps the same cached
        /// tag object. Target, location, HitResult, Invoker, Parent and TempId are not carried
        /// over, so the copy starts from the constructor defaults, for example HitResult Hit.
        /// </summary>
        public EffectData Copy()
        {
            return new EffectData
                   {
                       IsSupportReversed = IsSupportReversed,
                       Index = Index,
                       IsDodgeable = IsDodgeable,
                       IsResistable = IsResistable,
                       Value = Value,
                       ValueDice = ValueDice,
                       DependencyStatus = DependencyStatus,
                       SupportValue = SupportValue,
                       SupportValueDice = SupportValueDice,
                       EffectTypeClient = EffectTypeClient,
                       AttachedBy = AttachedBy,
                       IsDisableToObject = IsDisableToObject,
                       Tag = Tag,
                       ChainedEffect = ChainedEffect.Select(p => p.Copy()).ToObservableCollection(),
                       HitDices = HitDices.ToList(),
                       HitValue = HitValue,
                       ActualValue = ActualValue,
                       _tagObject = _tagObject
                   };
        }

        #endregion
    }
}
