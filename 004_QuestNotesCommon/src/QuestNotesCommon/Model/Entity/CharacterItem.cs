/*
 * Represents one owned instance of an item: stored fields point to a base Item and an optional
 * ItemSeries, and the string fields Customize, Effect and EquipEffect are read as typed data
 * through serializer wrappers that are created on first use. Display members such as name,
 * description, images and price prefer customization data, then the series combined with the item,
 * then the bare item. Effect lists are merged from the instance, the series and the item.
 * RefreshRevision feeds the merged use list into a fresh RevisionData, from which AP and SP are
 * derived. Equip and use checks read game state from UserDataManager and report refusals to the
 * log view; Invoke turns the item into an action, and Drop messages the server before removing the
 * item locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.DataContainer;
using System.Xml.Serialization;
using QuestNotesCommon.Interface;
using PhoneGapSharpCore;
using System.ComponentModel;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Attribute;
using PhoneGapSharpCore.Json;
using System.Linq.Expressions;

namespace QuestNotesCommon.Model.Entity
{
    using BindableAttribute = PhoneGapSharpCore.Json.BindableAttribute;
    [DataContract(IsReference = true)]
    public class CharacterItem : StructuralObjectBase, IEntity, ISerializedCloneable, IEffectableData, IDetailData, ILocalable, ICustomizable
    {
        public CharacterItem()
        {
            // RevisionData is not serialized, so it is built here for new instances and again in
            // OnDeserialized for deserialized ones; AP and SP read it without a null check.
            this.RevisionData = new RevisionData();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public string OwnerId { get; set; }

        [DataMember]
        public string BaseItem { get; set; }

        [DataMember]
        public string Effect { get; set; }

        [DataMember]
        public string EquipEffect { get; set; }

        /// <summary>
        /// カスタマイズデータ
        /// </summary>
        [DataMember]
        public string Customize
        {
            get
            {
                return _customize;
            }
            set
            {
                // Discarding the cached wrapper makes the next CustomizeData read build a new one
                // over the new string.
                _customize = value;
                _serializeCustomizeData = null;
            }
        }

        /// <summary>
        /// 一時アイテムの場合はtrue
        /// </summary>
        [DataMember]
        public bool IsTemp { get; set; }

        [DataMember]
        public bool IsUsed { get; set; }

        /// <summary>
        /// データ保存をしない一時変数。
        /// ストアにアイテムを並べるときに既に取得済みかどうかをこれで判定する。
        /// </summary>
        [DataMember]
        public bool IsTempDelete
        {
            get { return IsTempDeleteField; }
            set
            {
                // PropertyChanged is raised only on an actual change, so setting the same value
                // twice notifies bound views once.
                if (IsTempDeleteField != value)
                {
                    IsTempDeleteField = value;
                    RaisePropertyChanged(Capitalize.With("IsTempDelete"));
                }
            }
        }
        /// <summary>
        /// Backing store for IsTempDelete, so that the setter can compare old and new values before
        /// notifying.
        /// </summary>
        bool IsTempDeleteField;

        [DataMember]
        public string LocalSourceId { get; set; }

        /// <summary>
        /// ローカルデータかどうかのフラグ。
        /// LocalSourceIdにデータが入っている場合はローカルデータである
        /// (ダミーデータかどうかを判断するのに利用する)
        /// </summary>
        [XmlIgnore, Bindable, IgnoreDataMember]
        public bool IsLocal
        {
            get
            {
                return !string.IsNullOrEmpty(LocalSourceId);
            }
        }

        /// <summary>
        /// ショップで表示するかどうかのフラグ
        /// </summary>
        [XmlIgnore, Bindable, IgnoreDataMember]
        public bool IsOnShop { get; set; }

        [DataMember]
        public string SeriesId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [IgnoreDataMember, Bindable, XmlIgnore]
        public bool IsNew { get; set; }

        [XmlIgnore, IgnoreDataMember]
        public bool BySource { get; set; }

        [XmlIgnore, IgnoreDataMember]
        public virtual CharacterBase CharacterBase { get; set; }

        [DataMember]
        public virtual Item Item { get; set; }

        [DataMember]
        public virtual ItemSeries ItemSeries { get; set; }

        [XmlIgnore, IgnoreDataMember]
        public virtual User User { get; set; }

        [XmlIgnore]
        public int AP
        {
            get
            {
                // Revision AP is subtracted from a base of 4 and the result is clamped at zero.
                // Example: revision AP 1 gives 3, revision AP 6 gives 0, and revision AP -2 gives
                // 6.
                int base_ap = 4 - this.RevisionData.AP;
                if (base_ap > 0)
                {
                    return base_ap;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public int OriginalAP
        {
            get
            {
                // Constant base that AP is computed from, so it ignores revisions.
                return 4;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: slot type first, then a running main event, then an active
        /// scene. Each failure writes its own message to the log view and returns false, so the
        /// user sees only the first reason that applies.
        /// </summary>
        public bool CanEquipManually( EquipPositions posiiton )
        {
            if ( !CanEquip( posiiton ) )
            {
                UserDataManager.MainView.LogView.AddMessage(
                    "この部位に装備できない種類のアイテムです。" );
                return false;
            }
            else
            {
                if ( UserDataManager.EventManager.HasMainEvent )
                {
                    UserDataManager.MainView.LogView.AddMessage(
                        "イベント中は装備を変更できません。" );
                    return false;
                }
            }
            // In an active scene this always refuses, even when the slot and event checks pass.
            if ( UserDataManager.IsActiveScene )
            {
                UserDataManager.MainView.LogView.AddMessage(
                    "アクティブシーンでは直接装備を変更することはできません。装備アクションを行う必要があります。(未実装)" );
                //バトル中は行動終了時に装備が変更され、
                //その時点でステータスを確定する仕様を採用したため、
                //これは一旦廃止とした。
                //ただし、表示上はCanEquipと挙動を同じくしている。
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps item types to slots: Body to Protective, Accessory to Sub, Sub2 or Sub3, Foot to
        /// ProtectiveFoot and Head to ProtectiveHead. Left and None accept every other type.
        /// Example: a Body item asked for Left fails its own branch, then fails the Left branch's
        /// exclusion test, and falls through to false.
        /// </summary>
        public bool CanEquip( EquipPositions posiiton )
        {
            if ( Item.ItemType == ItemType.Body
                && posiiton == EquipPositions.Protective )
            {
                return true;
            }
            else if ( Item.ItemType == ItemType.Accessory
                && ( posiiton == EquipPositions.Sub
                || posiiton == EquipPositions.Sub3
                || posiiton == EquipPositions.Sub2 ) )
            {
                return true;
            }
            else if ( Item.ItemType == ItemType.Foot
                && posiiton == EquipPositions.ProtectiveFoot )
            {
                return true;
            }
            else if ( Item.ItemType == ItemType.Head
                && posiiton == EquipPositions.ProtectiveHead )
            {
                return true;
            }
            else if ( posiiton == EquipPositions.Left || posiiton == EquipPositions.None )
            {
                // Types with their own armor or accessory slots are excluded here, so they can
                // never go in the hand slot.
                if (
                    Item.ItemType != ItemType.Foot
                    && Item.ItemType != ItemType.Head
                    && Item.ItemType != ItemType.Body
                    && Item.ItemType != ItemType.Accessory
                    )
                {
                    return true;
                }
            }

            else
            {
                //サブや盾には装備できない。
                //汎用としてサブを作りその設定として各種シリーズを作る、
                //という仕組みにしたほうがいいかもしれない。
            }

            return false;
        }

        [XmlIgnore]
        public bool IsRare
        {
            get;
            set;
        }

        /// <summary>
        /// Cached wrapper over Customize; Customize's setter resets it to null.
        /// </summary>
        SerializedProperty<CustomizeData> _serializeCustomizeData;
        private SerializedProperty<CustomizeData>
            SerializedCustomizeData
        {
            get
            {
                // The wrapper is created on first access and reused; the lambda reads Customize at
                // call time, not when the wrapper is made.
                if ( _serializeCustomizeData == null )
                {
                    _serializeCustomizeData
                        = new SerializedProperty<CustomizeData>(
                            this, () => this.Customize );
                }
                return _serializeCustomizeData;
            }
        }
        /// <summary>
        /// Backing store for Customize, kept separate so that the setter can also reset the cached
        /// wrapper.
        /// </summary>
        private string _customize;

        /// <summary>
        /// ユニークなカスタマイズを反映します。
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public CustomizeData CustomizeData
        {
            get
            {
                return SerializedCustomizeData.Get();
            }
        }

        /// <summary>
        /// カスタマイズデータを持つかどうか
        /// </summary>
        [XmlIgnore, IgnoreDataMember, Bindable]
        public bool HasCustomizeData
        {
            get
            {
                return !string.IsNullOrEmpty( Customize );
            }
        }


        /// <summary>
        /// Cached wrapper over the Effect string, created on first use of SerializedEffectListUse.
        /// </summary>
        SerializedListProperty<EffectData>
            _serializeEffectListUse;


        private SerializedListProperty<EffectData> SerializedEffectListUse
        {
            get
            {
                if ( _serializeEffectListUse == null )
                {
                    _serializeEffectListUse
                        =
                        new SerializedListProperty<EffectData>(
                            this, () => this.Effect );

                }
                return _serializeEffectListUse;
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public List<EffectData> EffectListUse
        {
            get
            {
                return SerializedEffectListUse.Get();
            }
        }


        /// <summary>
        /// Cached wrapper over the EquipEffect string, created on first use of
        /// SerializedEffectListEquip.
        /// </summary>
        SerializedListProperty<EffectData>
            _serializeEffectListEquip;

        private SerializedListProperty<EffectData> SerializedEffectListEquip
        {
            get
            {
                if ( _serializeEffectListEquip == null )
                {
                    _serializeEffectListEquip
                        = new SerializedListProperty<EffectData>(
                            this, () => EquipEffect );
                }
                return _serializeEffectListEquip;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public List<EffectData> EffectListEquip
        {
            get
            {
                return SerializedEffectListEquip.Get();
            }
        }

        [XmlIgnore, Bindable, IgnoreDataMember]
        public int Price
        {
            get
            {
                // Stays 0 when Item is null, so an item with no base definition is priced at
                // nothing.
                int value = 0;
                if ( Item != null )
                {
                    value = Item.Price;
                    // The series surcharge is added only when a series is set and the item type is
                    // not None, the same condition that names and effects use for series data.
                    if ( ItemSeries != null && Item.ItemType != ItemType.None )
                    {
                        value += ItemSeries.Price;
                    }

                    // Each level above 1 multiplies by 1.2 and truncates to int at every step.
                    // Example: item 100 plus series 50 gives 150; at Level 3 that becomes 180,
                    // then 216. Level 0 or 1 leaves 150.
                    for ( int i = 1; i < Level; i++ )
                    {
                        value = (int)( value * 1.2 );
                    }
                }
                return value;
            }
        }

        [Bindable, IgnoreDataMember, XmlIgnore]
        public int Honor
        {
            get
            {
                if ( Item != null )
                {
                    return Item.Honor;
                }
                return 0;
            }
        }

        [XmlIgnore]
        public RevisionData RevisionData { get; set; }

        [OnDeserialized]
        public void OnDeserialized( StreamingContext context )
        {
            // DataContract deserialization does not run the constructor, so RevisionData would
            // otherwise be null after loading.
            this.RevisionData = new RevisionData();
        }

        [IgnoreDataMember, XmlIgnore]
        public List<EffectData> EffectListUseTotal
        {
            get
            {
                //カスタマイズには対応していない。
                //必要かどうか不明だが…。
                var value = new List<EffectData>();
                // The result is a new list on every read, in this order: the instance's own use
                // effects, then series use effects when the series applies, then the base item's
                // use effects.
                value.AddRange( EffectListUse );
                if ( ItemSeries != null && Item.ItemType != ItemType.None )
                {
                    value.AddRange( ItemSeries.EffectListUse );
                }
                value.AddRange( Item.EffectListUse );

                return value;
            }

        }

        [XmlIgnore, IgnoreDataMember]
        public List<EffectData> EffectListEquipTotal
        {
            get
            {
                // The equip list starts with the base item's effects, then the instance's own.
                // Weapons then take the series' weapon list and other items its equip list, but
                // only when a series applies.
                var value = new List<EffectData>();
                value.AddRange( Item.EffectListEquip );
                value.AddRange( EffectListEquip );
                if ( ItemSeries != null && Item.ItemType != ItemType.None )
                {
                    if ( Item.IsWeapon )
                    {
                        value.AddRange( ItemSeries.EffectListWeapon );
                    }
                    else
                    {
                        value.AddRange( ItemSeries.EffectListEquip );
                    }
                }
                return value;
            }

        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TextRight
        {
            get { return ""; }
        }

        public override string ToString()
        {
            // Uses the name exposed through IDetailData, so the list and debug text match what
            // detail views show.
            return ( (IDetailData)this ).Name;
        }

        public string ToIconExpression()
        {
            // Builds an inline icon tag keyed by this instance's Id, not the base item's Id.
            return string.Format( "[icon:item:{0}]", Id );
        }

        [IgnoreDataMember, Bindable]
        public string ActualName
        {
            get
            {
                // A customized name wins only when it is non-empty; an empty custom name falls
                // back to the generated name.
                if ( CustomizeData != null
                    && !string.IsNullOrEmpty( CustomizeData.Name ) )
                {
                    return CustomizeData.Name;
                }
                return GetOriginalName();
            }
        }

        private string GetOriginalName()
        {
            var name = "";
            if ( ItemSeries != null && Item != null && Item.ItemType != ItemType.None )
            {
                // The series Header acts as a format string, with the item name placed at {0}.
                name = string.Format( ItemSeries.Header, Item.Name );
            }
            else if ( Item != null )
            {
                name = Item.Name;
            }
            return name;
        }

        [XmlIgnore, IgnoreDataMember]
        public string Name
        {
            get { return ActualName; }
        }



        [XmlIgnore, IgnoreDataMember]
        string IDetailData.Content
        {
            get
            {
                // When the item is customized, the text is prefixed with a line naming the
                // generated original name, so the unique item can be traced to its base.
                var text = Item.GetContent( EffectListUseTotal, EffectListEquipTotal );
                if ( CustomizeData != null )
                {
                    text = string.Format(
                        "([{0}]のユニークアイテム)" + Environment.NewLine + "{1}",
                        GetOriginalName(), text );
                }
                return text;
            }
        }

        [Bindable, XmlIgnore, IgnoreDataMember]
        public string Description
        {
            get
            {
                // Fallback order: a non-empty custom description, then the item description
                // wrapped in the series DescriptionHeader, then the bare item description, and
                // otherwise an empty string.
                if ( CustomizeData != null
                    && !string.IsNullOrEmpty( CustomizeData.Description ) )
                {
                    return CustomizeData.Description;
                }

                var description = "";

                if ( Item != null
                    && !string.IsNullOrEmpty( Item.Description ) )
                {
                    // The series header is applied only when the item has its own description, so
                    // a series never yields text for an item without one.
                    if ( ItemSeries != null
                        && Item.ItemType != ItemType.None
                        && !string.IsNullOrEmpty( ItemSeries.DescriptionHeader ) )
                    {
                        description = string.Format(
                            ItemSeries.DescriptionHeader,
                            Item.Description
                            );
                    }
                    else
                    {
                        description = Item.Description;
                    }
                }

                return description;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.TypeText
        {
            get
            {
                if ( Item != null )
                {
                    // Returns null rather than an empty label when there is no base item.
                    return "アイテム - " + LabelAttribute.GetText( Item.ItemType );
                }
                return null;
            }
        }




        [XmlIgnore, IgnoreDataMember]
        string IDetailData.ImageUrl
        {
            get
            {
                // Same fallback as the other display members: a non-empty custom value first, then
                // the base item, then null when there is no item.
                if ( CustomizeData != null
                    && !string.IsNullOrEmpty( CustomizeData.Image ) )
                {
                    return CustomizeData.Image;
                }

                if ( Item != null )
                {
                    return Item.Image;
                }

                return null;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        string IDetailData.IllustratorName
        {
            get
            {
                if ( CustomizeData != null
                     && !string.IsNullOrEmpty( CustomizeData.IllustratorName ) )
                {
                    return CustomizeData.IllustratorName;
                }

                if ( Item != null )
                {
                    return Item.Illustrator;
                }

                return null;
            }
        }

        [Bindable, IgnoreDataMember, XmlIgnore]
        public Uri ThumbnailImageUri
        {
            get
            {
                // A custom icon string goes through UriUtility.CreateOrDefault; otherwise the base
                // item supplies its own thumbnail URI.
                if ( CustomizeData != null
                    && !string.IsNullOrEmpty( CustomizeData.Icon ) )
                {
                    return UriUtility.CreateOrDefault( CustomizeData.Icon );
                }

                if ( Item != null )
                {
                    return Item.GetItemThumbnailUri();
                }

                return null;
            }
        }


        public string GetHelpText()
        {
            // Produces the same text as IDetailData.Content, minus the unique-item prefix.
            return Item.GetContent( EffectListUseTotal, EffectListEquipTotal );
        }

        #region IEffectableData メンバ


        [XmlIgnore, IgnoreDataMember]
        public bool IsExclusive
        {
            get
            {
                //カスタマイズアイテムであれば、ユニーク固定とする。
                if ( !string.IsNullOrEmpty( Customize ) )
                {
                    return true;
                }

                return Item.IsExclusive;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public string EffectText
        {
            get
            {
                // The item's effect text is used unless customization supplies a non-empty one.
                if ( CustomizeData != null )
                {
                    if ( !string.IsNullOrEmpty( CustomizeData.EffectText ) )
                    {
                        return CustomizeData.EffectText;
                    }
                }
                return Item.EffectText;
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public int Speed
        {
            get { return 0; }
        }


        [XmlIgnore, IgnoreDataMember]
        public List<EffectData> EffectList
        {
            // The effects that are invoked and used for revisions are the merged use list, not the
            // equip list.
            get { return EffectListUseTotal; }
        }

        //IEffectableData.CanInvokeをここで実装
        bool CanInvoke()
        {
            //CanInvokeにすると、IEffectableData.CanInvokeの再帰呼び出しとなり落ちる。
            if ( !IEffectableDataExtend.CanInvokeEffect( this ) )
            {
                // The general effect check runs first; the drop-effect rule below applies only
                // when it passes.
                return false;
            }

            // Only the base item's use effects are searched for GetDrop. Such items are refused
            // while the current character has a scenario id set.
            if ( Item.EffectListUse.Any( p => p.ClientEffectType == EffectType.GetDrop )
                && !string.IsNullOrEmpty( UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId )
                )
            {
                UserDataManager.MainView.LogView.AddMessage(
                    "このアイテムはクエストに参加していない時のみ使用可能です。" );
                return false;
            }

            return true;
        }
        public void Invoke( string characterId, Action<ActionDataBase> selected = null, ActionData targetAction = null )
        {
            // A refusal returns silently here; CanInvoke has already written any message to the
            // log.
            if ( !this.CanInvoke() )
            {
                return;
            }

            // The action data is built for the given character id, with both flags passed as
            // false.
            ActionDataBase ad = IEffectableDataExtend.CreateActionData( this, characterId, false, false );

            if ( UserDataManager.IsActiveScene )
            {
                // In an active scene the item acts only in Action tactics mode; in any other mode
                // the call does nothing.
                if ( UserDataManager.ActionManager.TacticsMode == TacticsMode.Action )
                {
                    if ( selected != null )
                    {
                        // The handler captures ad, so the callback gets the action object itself
                        // rather than the event sender.
                        ad.TargetSelected += ( s, e ) =>
                        {
                            selected( ad );
                        };
                    }
                    // The action targets the acting character itself, which matches
                    // TargetSpecialType being Own.
                    ad.TargetCharacterId = ad.CharacterId;
                    ad.Activate();
                }
            }
            else
            {
                // Outside active scenes, a character under the Action condition cannot use items.
                // The cast below needs the created object to be an ActionData, or it throws
                // InvalidCastException.
                if ( DataContainerManager.CharacterContainer.Get( characterId ).HasCondition( ConditionType.Action ) )
                {
                    UserDataManager.MainView.LogView.AddMessage(
                        "操作中のキャラクターは行動できません。" );
                    return;
                }
                ( (ActionData)ad ).NormalAction( true );
            }
        }



        [XmlIgnore]
        public int MinRange
        {
            // Item use has no range: minimum and maximum are 0, the range is fixed, and the target
            // is the user.
            get { return 0; }
        }
        [XmlIgnore]
        public int Range
        {
            get { return 0; }
        }
        [XmlIgnore]
        public bool IsRangeFixed
        {
            get { return true; }
        }
        [XmlIgnore]
        public TargetType TargetSpecialType
        {
            get { return TargetType.Own; }
        }
        #endregion

        public void RefreshRevision( Character character )
        {
            // The previous revision is replaced rather than updated, so revisions from earlier
            // calls never add up.
            this.RevisionData = new RevisionData();

            // Revisions come from the merged use effects (EffectList) applied for the given
            // character; AP and SP change as a result.
            RevisionData.ApplyRevisionEffect( EffectList, character );
        }

        #region IDataCloneable メンバ

        public string GetBaseId()
        {
            // The clone base is the base item's Id, not this instance's Id.
            return Item.Id;
        }

        #endregion

        public void Drop()
        {
            //リモートで保存と削除を行う。それからローカルで削除を行う。

            ItemMessage message = new ItemMessage();
            // The server is told which instance to drop and which character owned it, using the
            // current character's Id.
            message.ItemMessageType = ItemMessageType.Drop;
            message.CharacterItemId = this.Id;
            message.TargetCharacterId = UserDataManager.Character.Id;
            UserDataManager.QuestNotesClient.SendMessage( message, true );
            // The local removal always targets the current character's item collection, whatever
            // OwnerId holds.
            UserDataManager.Character.CharacterBase.CharacterItem.Remove( this );
        }

        public int SP
        {
            get
            {
                // Mirrors AP with a base of 0, so SP is positive only when revision AP is
                // negative. Example: revision AP -3 gives SP 3, and any revision AP of 0 or more
                // gives 0.
                int base_sp = 0 - this.RevisionData.AP;
                if (base_sp > 0)
                {
                    return base_sp;
                }
                return 0;
            }
        }

        [IgnoreDataMember, XmlIgnore, Bindable]
        public bool CanOnShop
        {
            get
            {
                // Either part can veto shop display; a missing Item or ItemSeries is skipped, so
                // an instance with neither returns true.
                if ( Item != null && !Item.CanOnShop )
                {
                    return false;
                }

                if ( ItemSeries != null && !ItemSeries.CanOnShop )
                {
                    return false;
                }

                return true;
            }
        }
    }
}
