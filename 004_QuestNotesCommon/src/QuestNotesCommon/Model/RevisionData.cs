/*
 * Holds one set of stat modifiers for a character, and its field-backed properties raise a change
 * notification only when the value actually differs. Seven combat values (Atk, Def, Matk, Mdef,
 * Hit, Flee, Resist) are a stored part plus a bonus read from a nested BasicStatusRevision.
 * ApplyBasicStatusBonus creates that bonus object on first use and refills it from the character's
 * status bonuses and weapon type. When a Character is attached, changing any of the six basic
 * stats recomputes the bonus, and the nested object's notifications are forwarded under the same
 * names. ApplyRevisionEffect hands this object to revision effects, and TolerantText is rebuilt
 * whenever TolerantDatas changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Trigger;
using Bridge;
using PhoneGapSharpCore;

namespace QuestNotesCommon.Model
{
    /// <summary>
    /// Bridge's Reflectable attribute keeps reflection metadata for this class in the translated
    /// script, and Inherits extends it to derived classes.
    /// </summary>
    [Reflectable(Inherits = true)]
    public class RevisionData : StructuralObjectBase, ISerializedCloneable
    {
        /// <summary>
        /// Backing fields for the notifying properties below. For Atk, Def, Matk, Mdef, Hit, Flee
        /// and Resist the field stores only the part above the basic-status bonus, and the public
        /// getter adds the bonus back.
        /// </summary>
        private int DexterityField;
        private int IntelligenceField;
        private int ConstitutionField;
        private int SenseField;
        private int AgilityField;
        private int StrengthField;
        private int MoveField;
        private int hp;
        private int sp;
        private int ap;
        private int will;
        private int fire;
        private int fireDef;
        private int wind;
        private int windDef;
        private int water;
        private int waterDef;
        private int earth;
        private int earthDef;
        private int light;
        private int lightDef;
        private int dark;
        private int darkDef;
        private int AtkField;
        private int AtkDiceField;
        private int DefField;
        private int MatkField;
        private int MatkDiceField;
        private int MdefField;
        private int HitField;
        private int HitDiceField;
        private int FleeField;
        private int FleeDiceField;
        private int ResistField;
        private int ResistDiceField;
        private int CutField;
        private int CutDefField;
        private int StingField;
        private int StingDefField;
        private int BlowField;
        private int BlowDefField;
        private int SpeedField;
        private int RangeField;
        private int MinRangeField;
        private int WeightField;
        private ElementType ElementTypeField;
        private DamageType DamageTypeField;
        private string TolerantTextField;

        /// <summary>
        /// Basic stat. A changed value raises its notification and, if a Character is attached,
        /// rebuilds the nested bonus values from that Character, which may in turn notify Atk, Hit
        /// and the other combined stats through the forwarding handler. Intelligence, Constitution,
        /// Sense, Agility and Strength below follow the same pattern.
        /// </summary>
        [JsonProperty]
        public int Dexterity
        {
            get { return DexterityField; }
            set
            {
                // Equal values return early, so assigning the current value neither notifies nor
                // recomputes the bonus.
                if (DexterityField != value)
                {
                    DexterityField = value;
                    RaisePropertyChanged(Capitalize.With("Dexterity"));

                    // Without a Character the new value is only stored, and the bonus stays as
                    // last computed until ApplyBasicStatusBonus is called.
                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        [JsonProperty]
        public int Intelligence
        {
            get { return IntelligenceField; }
            set
            {
                if (IntelligenceField != value)
                {
                    IntelligenceField = value;
                    RaisePropertyChanged(Capitalize.With("Intelligence"));

                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        [JsonProperty]
        public int Constitution
        {
            get { return ConstitutionField; }
            set
            {
                if (ConstitutionField != value)
                {
                    ConstitutionField = value;
                    RaisePropertyChanged(Capitalize.With("Constitution"));

                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        [JsonProperty]
        public int Sense
        {
            get { return SenseField; }
            set
            {
                if (SenseField != value)
                {
                    SenseField = value;
                    RaisePropertyChanged(Capitalize.With("Sense"));

                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        [JsonProperty]
        public int Agility
        {
            get { return AgilityField; }
            set
            {
                if (AgilityField != value)
                {
                    AgilityField = value;
                    RaisePropertyChanged(Capitalize.With("Agility"));

                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        [JsonProperty]
        public int Strength
        {
            get { return StrengthField; }
            set
            {
                if (StrengthField != value)
                {
                    StrengthField = value;

                    RaisePropertyChanged(Capitalize.With("Strength"));

                    if (Character != null)
                    {
                        this.ApplyBasicStatusBonus(Character);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the six basic stats above, Move and every property after it only store and
        /// notify; none of them recompute the bonus.
        /// </summary>
        [JsonProperty]
        public int Move
        {
            get { return MoveField; }
            set
            {
                if (MoveField != value)
                {
                    MoveField = value;
                    RaisePropertyChanged(Capitalize.With("Move"));
                }
            }
        }

        [JsonProperty]
        public int HP
        {
            get { return hp; }
            set
            {
                if (!hp.Equals(value))
                {
                    hp = value;
                    RaisePropertyChanged(Capitalize.With("HP"));
                }
            }
        }

        [JsonProperty]
        public int SP
        {
            get { return sp; }
            set
            {
                if (sp != value)
                {
                    sp = value;
                    RaisePropertyChanged(Capitalize.With("SP"));
                }
            }
        }

        [JsonProperty]
        public int AP
        {
            get { return ap; }
            set
            {
                if (ap != value)
                {
                    ap = value;
                    RaisePropertyChanged(Capitalize.With("AP"));
                }
            }
        }

        [JsonProperty]
        public int Will
        {
            get { return will; }
            set
            {
                if (will != value)
                {
                    will = value;
                    RaisePropertyChanged(Capitalize.With("Will"));
                }
            }
        }

        /// <summary>
        /// Element values come in plain pairs, Fire/FireDef through Dark/DarkDef, each stored
        /// directly with change notification.
        /// </summary>
        [JsonProperty]
        public int Fire
        {
            get { return fire; }
            set
            {
                if (fire != value)
                {
                    fire = value;
                    RaisePropertyChanged(Capitalize.With("Fire"));
                }
            }
        }

        [JsonProperty]
        public int FireDef
        {
            get { return fireDef; }
            set
            {
                if (fireDef != value)
                {
                    fireDef = value;
                    RaisePropertyChanged(Capitalize.With("FireDef"));
                }
            }
        }

        [JsonProperty]
        public int Wind
        {
            get { return wind; }
            set
            {
                if (wind != value)
                {
                    wind = value;
                    RaisePropertyChanged(Capitalize.With("Wind"));
                }
            }
        }

        [JsonProperty]
        public int WindDef
        {
            get { return windDef; }
            set
            {
                if (windDef != value)
                {
                    windDef = value;
                    RaisePropertyChanged(Capitalize.With("WindDef"));
                }
            }
        }

        [JsonProperty]
        public int Water
        {
            get { return water; }
            set
            {
                if (water != value)
                {
                    water = value;
                    RaisePropertyChanged(Capitalize.With("Water"));
                }
            }
        }

        [JsonProperty]
        public int WaterDef
        {
            get { return waterDef; }
            set
            {
                if (waterDef != value)
                {
                    waterDef = value;
                    RaisePropertyChanged(Capitalize.With("WaterDef"));
                }
            }
        }

        [JsonProperty]
        public int Earth
        {
            get { return earth; }
            set
            {
                if (earth != value)
                {
                    earth = value;
                    RaisePropertyChanged(Capitalize.With("Earth"));
                }
            }
        }

        [JsonProperty]
        public int EarthDef
        {
            get { return earthDef; }
            set
            {
                if (earthDef != value)
                {
                    earthDef = value;
                    RaisePropertyChanged(Capitalize.With("EarthDef"));
                }
            }
        }

        [JsonProperty]
        public int Light
        {
            get { return light; }
            set
            {
                if (light != value)
                {
                    light = value;

                    RaisePropertyChanged(Capitalize.With("Light"));
                }
            }
        }

        [JsonProperty]
        public int LightDef
        {
            get { return lightDef; }
            set
            {
                if (lightDef != value)
                {
                    lightDef = value;
                    RaisePropertyChanged(Capitalize.With("LightDef"));
                }

            }
        }

        [JsonProperty]
        public int Dark
        {
            get { return dark; }
            set
            {
                if (dark != value)
                {
                    dark = value;
                    RaisePropertyChanged(Capitalize.With("Dark"));
                }
            }
        }

        [JsonProperty]
        public int DarkDef
        {
            get { return darkDef; }
            set
            {
                if (darkDef != value)
                {
                    darkDef = value;
                    RaisePropertyChanged(Capitalize.With("DarkDef"));
                }
            }
        }

        /// <summary>
        /// Combined stat: the stored AtkField plus the Atk held in BasicStatusRevision. JSON
        /// ignores BasicStatusRevision but not this property, so the serialized Atk is the combined
        /// total.
        /// </summary>
        [JsonProperty]
        public int Atk
        {
            get
            {
                // With no bonus object yet, the stored field is the whole value.
                if (BasicStatusRevision != null)
                {
                    return BasicStatusRevision.Atk + AtkField;
                }
                else
                {
                    return AtkField;
                }
            }
            // A write is turned back into the stored part by removing the current bonus. Example:
            // with a bonus of 6, setting Atk to 10 stores 4 and reads back 10; if the bonus later
            // becomes 8, Atk reads 12 while the field stays 4.
            set
            {
                if (BasicStatusRevision != null)
                { 
                    value -= BasicStatusRevision.Atk;
                }

                // The comparison uses the adjusted value, so writing back exactly what the getter
                // returned raises nothing.
                if (AtkField != value)
                {
                    AtkField = value;
                    RaisePropertyChanged(Capitalize.With("Atk"));
                }
            }
        }

        /// <summary>
        /// Dice count stored apart from Atk and not used by Atk's getter. A change still notifies
        /// Atk as well, so listeners bound to Atk are refreshed too.
        /// </summary>
        [JsonProperty]
        public int AtkDice
        {
            get
            {
                return AtkDiceField;
            }
            set
            {
                if (AtkDiceField != value)
                {
                    AtkDiceField = value;
                    RaisePropertyChanged(Capitalize.With("AtkDice"));
                    RaisePropertyChanged(Capitalize.With("Atk"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk: DefField plus the Def bonus, which ApplyBasicStatusBonus fills from
        /// the Constitution status bonus.
        /// </summary>
        [JsonProperty]
        public int Def
        {
            get
            {
                if (BasicStatusRevision != null)
                {
                    return  BasicStatusRevision.Def + DefField;
                }
                else
                {
                    return DefField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Def;
                }

                if (DefField != value)
                {
                    DefField = value;
                    RaisePropertyChanged(Capitalize.With("Def"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk, with the bonus taken from the Intelligence status bonus.
        /// </summary>
        [JsonProperty]
        public int Matk
        {
            get
            {
                if (BasicStatusRevision != null)
                {
                    return BasicStatusRevision.Matk + MatkField;
                }
                else
                {
                    return MatkField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Matk;
                }

                if (MatkField != value)
                {
                    MatkField = value;
                    RaisePropertyChanged(Capitalize.With("Matk"));
                }
            }
        }

        /// <summary>
        /// As with AtkDice, a change notifies both this property and Matk.
        /// </summary>
        [JsonProperty]
        public int MatkDice
        {
            get
            {
                return MatkDiceField;
            }
            set
            {
                if (MatkDiceField != value)
                {
                    MatkDiceField = value;
                    RaisePropertyChanged(Capitalize.With("MatkDice"));
                    RaisePropertyChanged(Capitalize.With("Matk"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk. The bonus comes from the Sense status bonus, which Resist also uses.
        /// </summary>
        [JsonProperty]
        public int Mdef
        {
            get
            {

                if (BasicStatusRevision != null)
                {
                   return BasicStatusRevision.Mdef + MdefField;
                }
                else
                {
                    return MdefField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Mdef;
                }

                if (MdefField != value)
                {
                    MdefField = value;
                    RaisePropertyChanged(Capitalize.With("Mdef"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk, with the bonus taken from the Dexterity status bonus.
        /// </summary>
        [JsonProperty]
        public int Hit
        {
            get
            {
                if (BasicStatusRevision != null)
                {
                    return BasicStatusRevision.Hit + HitField;

                }
                else
                {
                    return HitField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Hit;
                }

                if (HitField != value)
                {
                     HitField = value;
                    RaisePropertyChanged(Capitalize.With("Hit"));
                }
            }
        }

        [JsonProperty]
        public int HitDice
        {
            get
            {
                return HitDiceField;
            }
            set
            {
                if (HitDiceField != value)
                {
                    HitDiceField = value;
                    RaisePropertyChanged(Capitalize.With("HitDice"));
                    RaisePropertyChanged(Capitalize.With("Hit"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk, with the bonus taken from the Agility status bonus.
        /// </summary>
        [JsonProperty]
        public int Flee
        {
            get
            {
                if (BasicStatusRevision != null)
                {
                    return BasicStatusRevision.Flee + FleeField;
                }
                else
                {
                    return FleeField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Flee;
                }

                if (FleeField != value)
                {
                    FleeField = value;
                    RaisePropertyChanged(Capitalize.With("Flee"));
                }
            }
        }

        [JsonProperty]
        public int FleeDice
        {
            get
            {
                return FleeDiceField;
            }
            set
            {
                if (FleeDiceField != value)
                {
                    FleeDiceField = value;
                    RaisePropertyChanged(Capitalize.With("FleeDice"));
                    RaisePropertyChanged(Capitalize.With("Flee"));
                }
            }
        }

        /// <summary>
        /// Same split as Atk. The bonus is the Sense status bonus, the same value given to Mdef.
        /// </summary>
        [JsonProperty]
        public int Resist
        {
            get
            {
                if (BasicStatusRevision != null)
                {
                    return BasicStatusRevision.Resist + ResistField;
                }
                else
                {
                    return ResistField;
                }
            }
            set
            {
                if (BasicStatusRevision != null)
                {
                    value -= BasicStatusRevision.Resist;
                }


                if (ResistField != value)
                {
                    ResistField = value;
                    RaisePropertyChanged(Capitalize.With("Resist"));
                }
            }
        }

        [JsonProperty]
        public int ResistDice
        {
            get
            {
                return ResistDiceField;
            }
            set
            {
                if (ResistDiceField != value)
                {
                    ResistDiceField = value;
                    RaisePropertyChanged(Capitalize.With("ResistDice"));
                    RaisePropertyChanged(Capitalize.With("Resist"));
                }
            }
        }

        /// <summary>
        /// Cut, Sting and Blow each pair with a Def counterpart. These and the values down to
        /// DamageType are plain stored values with change notification and no bonus part.
        /// </summary>
        [JsonProperty]
        public int Cut
        {
            get { return CutField; }
            set
            {
                if (CutField != value)
                {
                    CutField = value;
                    RaisePropertyChanged(Capitalize.With("Cut"));
                }
            }
        }

        [JsonProperty]
        public int CutDef
        {
            get { return CutDefField; }
            set
            {
                if (CutDefField != value)
                {
                    CutDefField = value;
                    RaisePropertyChanged(Capitalize.With("CutDef"));
                }
            }
        }

        [JsonProperty]
        public int Sting
        {
            get { return StingField; }
            set
            {
                if (StingField != value)
                {
                    StingField = value;
                    RaisePropertyChanged(Capitalize.With("Sting"));
                }
            }
        }

        [JsonProperty]
        public int StingDef
        {
            get { return StingDefField; }
            set
            {
                if (StingDefField != value)
                {
                    StingDefField = value;
                    RaisePropertyChanged(Capitalize.With("StingDef"));
                }
            }
        }

        [JsonProperty]
        public int Blow
        {
            get { return BlowField; }
            set
            {
                if (BlowField != value)
                {
                    BlowField = value;
                    RaisePropertyChanged(Capitalize.With("Blow"));
                }
            }
        }

        [JsonProperty]
        public int BlowDef
        {
            get { return BlowDefField; }
            set
            {
                if (BlowDefField != value)
                {
                    BlowDefField = value;
                    RaisePropertyChanged(Capitalize.With("BlowDef"));
                }
            }
        }

        [JsonProperty]
        public int Speed
        {
            get
            {
                return SpeedField;
            }
            set
            {
                if (SpeedField != value)
                {
                    SpeedField = value;
                    RaisePropertyChanged(Capitalize.With("Speed"));
                }
            }
        }

        [JsonProperty]
        public int Range
        {
            get
            {
                return RangeField;
            }
            set
            {
                if (RangeField != value)
                {
                    RangeField = value;
                    RaisePropertyChanged(Capitalize.With("Range"));
                }
            }
        }

        [JsonProperty]
        public int MinRange
        {
            get
            {
                return MinRangeField;
            }
            set
            {
                if (MinRangeField != value)
                {
                    MinRangeField = value;
                    RaisePropertyChanged(Capitalize.With("MinRange"));
                }
            }
        }
        [JsonProperty]
        public int Weight
        {
            get
            {
                return WeightField;
            }
            set
            {
                if (WeightField != value)
                {
                    WeightField = value;
                    RaisePropertyChanged(Capitalize.With("Weight"));
                }
            }
        }

        [JsonProperty]
        public ElementType ElementType
        {
            get
            {
                return ElementTypeField;
            }
            set
            {
                if (ElementTypeField != value)
                {
                    ElementTypeField = value;
                    RaisePropertyChanged(Capitalize.With("ElementType"));
                }
            }
        }

        [JsonProperty]
        public DamageType DamageType
        {
            get
            {
                return DamageTypeField;
            }
            set
            {
                if (DamageTypeField != value)
                {
                    DamageTypeField = value;
                    RaisePropertyChanged(Capitalize.With("DamageType"));
                }
            }
        }

        /// <summary>
        /// These lists raise no notifications. ConditionTypes is marked for JSON, and both lists
        /// are left out of XML.
        /// </summary>
        [JsonProperty]
        [XmlIgnore]
        public List<ConditionType> ConditionTypes { get; set; }
        [XmlIgnore]
        public List<DenyEffect> DenyEffects { get; set; }
        /// <summary>
        /// Every change to this collection rebuilds TolerantText. Only the instance created in the
        /// constructor is watched, so a collection assigned here later does not update the text.
        /// </summary>
        public ObservableCollection<TolerantData> TolerantDatas { get; set; }

        [JsonProperty]
        public string TolerantText
        {
            get { return TolerantTextField; }
            set
            {
                if (TolerantTextField != value)
                {
                    TolerantTextField = value;
                    RaisePropertyChanged(Capitalize.With("TolerantText"));
                }
            }
        }

        /// <summary>
        /// Owner used by the basic-stat setters: while it is set, any basic-stat change recomputes
        /// the bonus from it. It is excluded from JSON and XML.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public Entity.Character Character { get; set; }

        /// <summary>
        /// Holds the basic-status bonus for the seven combined stats, and ApplyBasicStatusBonus
        /// creates it. The instance created there has no bonus object of its own, so its Atk and
        /// the rest read and write their raw fields. It is excluded from JSON and XML, so a
        /// deserialized instance starts without it.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public RevisionData BasicStatusRevision { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public int? Side { get; set; }

        /// <summary>
        /// Creates empty lists and the watched TolerantDatas collection. It then sets the initial
        /// text and types through their setters, so each raises a notification if it differs from
        /// the field default.
        /// </summary>
        public RevisionData()
        {
            DenyEffects = new List<DenyEffect>();
            ConditionTypes = new List<ConditionType>();
            // Assigning through the setter turns the null field default into an empty string
            // before any item is added.
            TolerantText = "";

            TolerantDatas = new ObservableCollection<TolerantData>();
            // Subscribing here keeps TolerantText in step with every change to the collection.
            TolerantDatas.CollectionChanged += TolerantDatas_CollectionChanged;

            DamageType = DamageType.None;
            ElementType = ElementType.None;
        }

        /// <summary>
        /// Rebuilds TolerantText from scratch on each change by joining every item's ToString with
        /// the ideographic comma. For example, items printing A and B give A、B, and an emptied
        /// collection gives an empty string.
        /// </summary>
        void TolerantDatas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            TolerantText = String.Join("、", TolerantDatas.Select(p => p.ToString()));
        }

        /// <summary>
        /// Lets revision effects write their modifiers into this object. The action calls
        /// SetRevision with the owner and this instance, and
        /// EffectUtility.RecurrenceTriggeredAction receives the effects, that action and a
        /// TriggerContext built for the owner.
        /// </summary>
        public void ApplyRevisionEffect(IEnumerable<EffectData> effects, Entity.Character ownerCharacter)
        {
            System.Action<EffectData, IRevisionEffect> action = (effectData, effect) =>
                {
                    effect.SetRevision(ownerCharacter, this);
                };

            TriggerContext context = new TriggerContext(ownerCharacter);

            EffectUtility.RecurrenceTriggeredAction(effects, action, context);
        }

        /// <summary>
        /// Recomputes all seven bonus values from the given character's status bonuses and weapon,
        /// so character and its Equip must be non-null. Each assignment notifies only when the
        /// value changes, and those notifications reach this object's listeners through the
        /// forwarding handler.
        /// </summary>
        public void ApplyBasicStatusBonus(Entity.Character character)
        {
            // The bonus object is created and hooked up once. Later calls reuse it, so the handler
            // is attached only once.
            if (BasicStatusRevision == null)
            {
                BasicStatusRevision = new RevisionData();
                // Because the nested notifications are forwarded, listeners see a bonus change as
                // a change of the combined stat with the same name.
                BasicStatusRevision.PropertyChanged += BasicStatusRevision_PropertyChanged;
            }

            // Atk depends on the weapon type. The other six values each map to one status bonus,
            // with Sense feeding both Mdef and Resist.
            BasicStatusRevision.Atk = GetWeaponAtkBonus(character);
            BasicStatusRevision.Matk = character.GetStatusBonusValue(Statuses.Intelligence);
            BasicStatusRevision.Flee = character.GetStatusBonusValue(Statuses.Agility);
            BasicStatusRevision.Mdef = character.GetStatusBonusValue(Statuses.Sense);
            BasicStatusRevision.Resist = character.GetStatusBonusValue(Statuses.Sense);
            BasicStatusRevision.Def = character.GetStatusBonusValue(Statuses.Constitution);
            BasicStatusRevision.Hit = character.GetStatusBonusValue(Statuses.Dexterity);

        }

        /// <summary>
        /// Picks the Atk bonus formula by the equipped weapon type, then adds a third of the
        /// Strength bonus when a large weapon is equipped. Fractional results are cut toward zero
        /// by the int cast.
        /// </summary>
        private int GetWeaponAtkBonus(Entity.Character character)
        {
            int result = 0;

            var equip = character.Equip;
            var weaponType = equip.GetWeaponType();

            // Bows use the Dexterity bonus alone.
            if (weaponType == ItemType.Bow)
            {
                result = character.GetStatusBonusValue(Statuses.Dexterity);
            }
            else if (weaponType == ItemType.Dagger)
            {
                // Example: a Strength bonus of 5 and a Dexterity bonus of 3 give 7.5 + 1.5 = 9.
                double str = character.GetStatusBonusValue(Statuses.Strength) * 1.5;
                double dex = character.GetStatusBonusValue(Statuses.Dexterity) * 0.5;

                // The cast truncates toward zero, so Strength 3 with Dexterity 0 gives 4.5, stored
                // as 4, and -4.5 becomes -4.
                result = (int)(str + dex);
            }
            else if (weaponType == ItemType.Ax)
            {
                // Axes use Constitution in place of Dexterity with the same weights. Strength 4
                // and Constitution 3 give 6 + 1.5 = 7.5, stored as 7.
                double str = character.GetStatusBonusValue(Statuses.Strength) * 1.5;
                double con = character.GetStatusBonusValue(Statuses.Constitution) * 0.5;

                result = (int)(str + con);
            }
            else
            {
                // Every weapon type not matched above doubles the Strength bonus.
                result = character.GetStatusBonusValue(Statuses.Strength) * 2;
            }

            // The large-weapon extra is added on top of whichever branch ran above.
            if (character.Equip.HasLargeWeapon())
            {
                // This is integer division: a Strength bonus of 7 adds 2, and any bonus from 0 to
                // 2 adds nothing.
                result += character.GetStatusBonusValue(Statuses.Strength) / 3;
            }

            return result;
        }

        /// <summary>
        /// Receives the bonus object's notifications and raises them again on this object under the
        /// same property name.
        /// </summary>
        void BasicStatusRevision_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
