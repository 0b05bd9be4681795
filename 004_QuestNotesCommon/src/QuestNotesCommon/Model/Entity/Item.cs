/*
 * Models an item with integer Size and Type columns exposed as the SizeType and ItemType enums,
 * and with two effect lists, for use and for equip, serialized into the Effect and EquipEffect
 * strings through lazily created wrappers. The explicit IDetailData members and GetContent build
 * the display text: a use section and an equip section, weight adjusted by the equip effects'
 * revision, size, and an exclusive marker. The weapon, armour and stacking flags are derived from
 * ItemType. GetItemThumbnailUri picks an explicit thumbnail or an icon per type, and needs
 * DependencyUtility.Current to be set.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Utility;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
    [DataContract(IsReference = true)]
    public class Item : StructuralObjectBase, IEntity, ISerializedCloneable, IDetailData
    {

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// サイズ(0小、1平均、2大)
        /// </summary>
        [DataMember]
        public int Size { get; set; }

        /// <summary>
        /// 種類
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// ショップに出せるか
        /// </summary>
        [DataMember]
        public bool CanOnShop { get; set; }

        /// <summary>
        /// このアイテムを装備中は追加アイテムの装備が不可能になる
        /// </summary>
        [DataMember]
        public bool IsExclusive { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// 重さ
        /// </summary>
        [DataMember]
        public int Weight { get; set; }

        /// <summary>
        /// エフェクト効果（使用時）
        /// </summary>
        [DataMember]
        public string Effect { get; set; }


        /// <summary>
        /// 値段
        /// </summary>
        [DataMember]
        public int Price { get; set; }

        /// <summary>
        /// 画像
        /// </summary>
        [DataMember]
        [Resource(ResourceType.Picture)]
        public string Image { get; set; }

        /// <summary>
        /// イラストレーター名
        /// </summary>
        [DataMember]
        public string Illustrator { get; set; }

        /// <summary>
        /// エフェクト効果（装備時）
        /// </summary>
        [DataMember]
        public string EquipEffect { get; set; }


        /// <summary>
        /// サムネイル
        /// </summary>
        [DataMember]
        [Resource(ResourceType.Picture)]
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// エフェクトから生成した文章
        /// </summary>
        [DataMember]
        public string EffectText { get; set; }

        /// <summary>
        /// 創作者
        /// </summary>
        [DataMember]
        public string Creator { get; set; }

        /// <summary>
        /// 公開か
        /// </summary>
        [DataMember]
        public bool IsSharable { get; set; }

        /// <summary>
        /// 名誉点
        /// </summary>
        [DataMember]
        public int Honor { get; set; }

        /// <summary>
        /// キャラクターアイテム（ユーザーへの貸与用）
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public virtual List<CharacterItem> CharacterItem { get; set; }

        /// <summary>
        /// スタック可能かどうか
        /// </summary>
        public bool IsEnableStack
        {
            get
            {
                // Only Other items with no equip effects can stack, and every other type returns
                // false.
                if (ItemType == ItemType.Other && !EffectListEquip.Any())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// サイズタイプ
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public SizeType SizeType
        {
            get
            {
                // Converts the stored int through EnumUtility, and the setter casts back, so Size
                // and SizeType always change together. Type and ItemType work the same way.
                return EnumUtility.ToEnum<SizeType>(Size);
            }
            set
            {
                Size = (int)value;
            }
        }

        /// <summary>
        /// 種類タイプ
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public ItemType ItemType
        {
            get
            {
                return EnumUtility.ToEnum<ItemType>(Type);
            }
            set
            {
                Type = (int)value;
            }
        }

        private SerializedListProperty<EffectData> _serializeEffectListEquip;
        private SerializedListProperty<EffectData> SerializedEffectListEquip
        {
            get
            {
                // Bound to EquipEffect. Unlike Condition.EffectList, there is no cached copy here,
                // and every read of EffectListEquip goes straight to the wrapper's Get.
                if (_serializeEffectListEquip == null) _serializeEffectListEquip = new SerializedListProperty<EffectData>(this, () => EquipEffect);
                return _serializeEffectListEquip;
            }
        }


        /// <summary>
        /// 実施エフェクト情報群（装備時効果）
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public List<EffectData> EffectListEquip
        {
            get
            {
                return SerializedEffectListEquip.Get();
            }
            set
            {
                SerializedEffectListEquip.Set(value);
            }
        }

        private SerializedListProperty<EffectData> _serializeEffectListUse;
        private SerializedListProperty<EffectData> SerializedEffectListUse
        {
            get
            {
                // Bound to the Effect string, so Effect holds the use-time effects and EquipEffect
                // holds the equip-time ones.
                if (_serializeEffectListUse == null) _serializeEffectListUse = new SerializedListProperty<EffectData>(this, () => Effect);
                return _serializeEffectListUse;
            }
        }

        /// <summary>
        /// 実施エフェクト情報群（使用時効果）
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public List<EffectData> EffectListUse
        {
            get
            {
                return SerializedEffectListUse.Get();
            }
            set
            {
                SerializedEffectListUse.Set(value);
            }
        }


        public Item()
        {
            // New items start small, with weight 1, an empty description and an empty
            // CharacterItem list.
            SizeType = SizeType.S;
            Weight = 1;
            Description = "";
            CharacterItem = new List<CharacterItem>();
        }

        public override string ToString()
        {
            // A null or empty name shows as "[NoName]".
            if (string.IsNullOrEmpty(Name)) return "[NoName]";
            return Name;
        }

        #region IDetailData

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.Name
        {
            get { return Name; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.Content
        {
            get
            {
                // Passes the item's own use and equip lists as the totals to display.
                return GetContent(EffectListUse, EffectListEquip);
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.TypeText
        {
            // Prefixes the label text of ItemType with "アイテム - ".
            get { return "アイテム - " + LabelAttribute.GetText(ItemType, null); }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.ImageUrl
        {
            get { return Image; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.IllustratorName
        {
            get { return Illustrator; }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        string IDetailData.TextRight
        {
            // This member always returns an empty string for items.
            get { return ""; }
        }
        #endregion

        /// <summary>
        /// サムネイル画像のパス
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public Uri ThumbnailImageUri
        {
            get
            {
                // Resolved again on every read through GetItemThumbnailUri, so it can be null.
                return GetItemThumbnailUri();
            }
        }


        /// <summary>
        /// 表示用の文章を取得する
        /// </summary>
        /// <returns></returns>
        internal string GetContent(IEnumerable<EffectData> effectUserTotal, IEnumerable<EffectData> effectEquipTotal)
        {
            // Whether each section appears depends on this item's own lists being non-empty, but
            // the text comes from the sequences passed in, so a caller can show different totals.
            // Use effects are worded with Action timing and equip effects with Passive timing.
            var revision = new RevisionData();
            var builder = new StringBuilder();

            if (EffectListUse.Count != 0)
            {
                builder.Append("[使用]");
                string effectText = new EffectStringBuilder { TimingType = SkillTimingType.Action }.GetEffectText(effectUserTotal, true);
                builder.AppendLine(effectText);
            }

            if (EffectListEquip.Count != 0)
            {
                builder.Append("[装備]");
                string effectText = new EffectStringBuilder { TimingType = SkillTimingType.Passive }.GetEffectText(effectEquipTotal, true);
                builder.AppendLine(effectText);

                // Only this item's own equip effects adjust the revision, and only when it has
                // some. With Weight 3 and a resulting revision.Weight of 2, the weight line reads
                // "重量：5".
                revision.ApplyRevisionEffect(EffectListEquip, null);
            }

            builder.Append("重量：" + (Weight + revision.Weight).ToString());
            builder.Append("　サイズ：" + LabelAttribute.GetText(SizeType, null));
            builder.Append(Environment.NewLine);

            // Exclusive items get their own marker line after the weight and size line.
            if (IsExclusive)
            {
                builder.Append("[専有アイテム]");
                builder.Append(Environment.NewLine);
            }

            return builder.ToString();
        }

        public string GetHelpText()
        {
            // Gives the same text as IDetailData.Content.
            return GetContent(EffectListUse, EffectListEquip);
        }

        /// <summary>
        /// 武器かどうか
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsWeapon
        {
            get
            {
                // Lists the non-weapon types, so any ItemType not named here, including values
                // added to the enum later, counts as a weapon.
                var type = ItemType;
                if (type == ItemType.UseItem || type == ItemType.Other || type == ItemType.Shield || type == ItemType.Body || type == ItemType.Foot || type == ItemType.Accessory || type == ItemType.Head) return false;
                return true;
            }
        }

        /// <summary>
        /// 防具かどうか
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsProtective
        {
            get
            {
                // Body, foot, shield, accessory and head items count as protective. Use items,
                // other items and every type not named here do not.
                var type = ItemType;
                if (type == ItemType.Body || type == ItemType.Foot || type == ItemType.Shield || type == ItemType.Accessory || type == ItemType.Head || type == ItemType.Accessory) return true;
                return false;
            }
        }

        /// <summary>
        /// リソースパスを取得する
        /// </summary>
        public Uri GetItemThumbnailUri()
        {
            // Returns null when DependencyUtility.Current is missing, even if ThumbnailUrl is set.
            // Otherwise an explicit ThumbnailUrl takes precedence over the per-type icons, and
            // types without a listed icon get null.
            if (DependencyUtility.Current == null) return null;
            if (!string.IsNullOrEmpty(ThumbnailUrl))
            {
                return UriUtility.CreateOrDefault(ThumbnailUrl);
            }

            switch (ItemType)
            {
                case ItemType.Ax: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/ax.png"));
                case ItemType.Accessory: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/accessary.png"));
                case ItemType.Body: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/armor.png"));
                case ItemType.Bow: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/bow.png"));
                case ItemType.Dagger: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/dagger.png"));
                case ItemType.Foot: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/boot.png"));
                case ItemType.Head: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/helm.png"));
                case ItemType.Mace: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/mace.png"));
                case ItemType.Other: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/other.png"));
                case ItemType.Rod: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/staff.png"));
                case ItemType.Shield: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/shield.png"));
                case ItemType.Spear: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/spear.png"));
                case ItemType.Sword: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/sword.png"));
                case ItemType.UseItem: return UriUtility.CreateOrDefault(DependencyUtility.Current.GetResourcePath(@"Image/Icon/use.png"));
                default: return null;
            }
        }
    }
}
