/*
 * Holds a serializable item definition made of display texts, a shop flag, a price and three
 * effect strings, and exposes each effect string as a list of EffectData through a lazily created
 * SerializedListProperty wrapper. Only members marked DataMember travel with the data contract, so
 * the related CharacterItem list and every computed property stay out of serialized output. The
 * display Name is derived from Header by filling its format placeholder with an empty string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// IsReference = true makes DataContractSerializer write each instance once and refer back to
    /// it afterwards, so an ItemSeries shared by several objects in one graph keeps its identity
    /// and cyclic references can be serialized.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ItemSeries : IDetailData, ISerializedCloneable, IEntity
    {
        /// <summary>
        /// DataContractSerializer does not run constructors, so an instance it creates keeps
        /// CharacterItem null until something assigns it; only instances built with new start with
        /// the empty list.
        /// </summary>
        public ItemSeries()
        {
            this.CharacterItem = new System.Collections.Generic.List<CharacterItem>();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string DescriptionHeader { get; set; }

        [DataMember]
        public bool CanOnShop { get; set; }

        [DataMember]
        public int Price { get; set; }

        /// <summary>
        /// This string is the source of EffectListUse, not of a list sharing its name; WeaponEffect
        /// feeds EffectListWeapon and EquipEffect feeds EffectListEquip.
        /// </summary>
        [DataMember]
        public string Effect { get; set; }

        [DataMember]
        public string EquipEffect { get; set; }

        [DataMember]
        public string WeaponEffect { get; set; }

        /// <summary>
        /// Excluded from the data contract, so serializing an item series never pulls in the
        /// character items that refer to it.
        /// </summary>
        [IgnoreDataMember]
        public virtual List<CharacterItem> CharacterItem { get; set; }


        /// <summary>
        /// Backing field for the weapon-effect wrapper; it stays null until the first read of
        /// EffectListWeapon.
        /// </summary>
        private SerializedListProperty<EffectData> _serializeEffectListWeapon;
        private SerializedListProperty<EffectData> SerializedEffectListWeapon
        {
            get
            {
                if (_serializeEffectListWeapon == null)
                {
                    // The wrapper gets this instance and a delegate instead of the current string,
                    // so it can read WeaponEffect again on later calls rather than holding a copy
                    // taken at creation time.
                    _serializeEffectListWeapon = new SerializedListProperty<EffectData>(this, () => WeaponEffect);
                }
                return _serializeEffectListWeapon;
            }
        }

        /// <summary>
        /// Both ignore attributes keep the derived list out of XML and data contract output; only
        /// the WeaponEffect string is stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public List<EffectData> EffectListWeapon
        {
            get
            {
                // Each read goes through the same cached wrapper, whose Get result is returned
                // directly.
                return SerializedEffectListWeapon.Get();
            }
        }


        private SerializedListProperty<EffectData> _serializeEffectListEquip;
        private SerializedListProperty<EffectData> SerializedEffectListEquip
        {
            get
            {
                if (_serializeEffectListEquip == null)
                {
                    // Same pattern as the weapon list, bound to EquipEffect through a delegate.
                    _serializeEffectListEquip = new SerializedListProperty<EffectData>(this, () => EquipEffect);
                }
                return _serializeEffectListEquip;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public List<EffectData> EffectListEquip
        {
            get
            {
                return SerializedEffectListEquip.Get();
            }
        }


        private SerializedListProperty<EffectData> _serializeEffectListUse;
        private SerializedListProperty<EffectData> SerializedEffectListUse
        {
            get
            {
                if (_serializeEffectListUse == null)
                {
                    // Bound to the Effect property, which holds the use effects.
                    _serializeEffectListUse = new SerializedListProperty<EffectData>(this, () => Effect);
                }
                return _serializeEffectListUse;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public List<EffectData> EffectListUse
        {
            get
            {
                return SerializedEffectListUse.Get();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public string Name
        {
            get
            {
                // Header is treated as a composite format string whose {0} is replaced with
                // nothing; for example, a Header of "Potion{0}" yields "Potion". A null Header
                // makes string.Format throw ArgumentNullException, and a Header using {1} or
                // higher throws FormatException because only one argument is supplied.
                return string.Format(Header, string.Empty);
            }
        }

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public string Content
        {
            get { throw new System.NotImplementedException(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public string Description
        {
            get { throw new System.NotImplementedException(); }
        }

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public string TypeText
        {
            get { throw new System.NotImplementedException(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public string ImageUrl
        {
            get { throw new System.NotImplementedException(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public string IllustratorName
        {
            get { throw new System.NotImplementedException(); }
        }

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public string TextRight
        {
            get { throw new System.NotImplementedException(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public System.Uri ThumbnailImageUri
        {
            get { throw new System.NotImplementedException(); }
        }


        public string GetHelpText()
        {
            throw new System.NotImplementedException();
        }
    }
}
