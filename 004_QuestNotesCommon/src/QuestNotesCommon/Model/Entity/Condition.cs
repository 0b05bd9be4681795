/*
 * Models a status condition held by a character, storing its effect list and its period as
 * serialized strings (Effect and Period) and exposing typed views of them (EffectList and
 * ConditionPeriod). Each typed view goes through a wrapper created on first use and bound to its
 * string property. EffectList also keeps a cached copy, which Reset discards and DataReflect
 * writes back into Effect and Period. Summary and ToString build display text with
 * EffectStringBuilder. GetClearEffect and GetPassiveClearEffect build effect data that removes
 * this condition from a character, either directly or chained under a trigger or action-detect
 * effect.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// 状態異常などのエフェクト情報とタイミング、効果時間の情報を持つエンティティ
    /// 状態異常はキャラクターに属しており、IDは自動生成
    /// </summary>
    [DataContract(IsReference = true)]
    public class Condition : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        /// <summary>
        /// カウンターのバリエーションの最大個数
        /// </summary>
        public const int MaxCount = 30;

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// サムネイル（未使用）
        /// </summary>
        [DataMember]
        public string Thumbnail { get; set; }

        /// <summary>
        /// エフェクト情報群をシリアライズしたデータ
        /// </summary>
        [DataMember]
        public string Effect { get; set; }

        /// <summary>
        /// 表示するかどうか
        /// </summary>
        [DataMember]
        public bool IsVisible { get; set; }

        /// <summary>
        /// 期間情報、エフェクトが効く長さやタイミングを指定する
        /// シリアライズされてサーバー側にデータが格納される
        /// </summary>
        [DataMember]
        public string Period { get; set; }

        /// <summary>
        /// 状態異常の種類
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// カウンター個数、nullの場合はカウンターは無効ということになる。
        /// </summary>
        [DataMember]
        public int? Count { get; set; }

        /// <summary>
        /// 継続時間。ターン数で管理、0になると状態異常が無くなる
        /// </summary>
        [DataMember]
        public int? Expiration { get; set; }

        /// <summary>
        /// キャラクターID、このキャラクターの状態異常だと表すために必要なデータ
        /// </summary>
        [DataMember]
        public string CharacterId { get; set; }

        /// <summary>
        /// キャラクター、ナビゲーションプロパティ
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public virtual Character Character { get; set; }

        /// <summary>
        /// 状態異常をかけた者の名前。シーン途中でRegistして付与するため、操作明記のために付与する
        /// シーン途中で付与しないケースでは付与されない可能性があります
        /// </summary>
        [DataMember]
        public string AttachedBy { get; set; }

        /// <summary>
        /// 期間情報をシリアライズするためのインスタンス
        /// </summary>
        private SerializedProperty<ConditionPeriod> _serializedConditionPeriod;

        /// <summary>
        /// Created on first access and bound to Period through the lambda, so every later read and
        /// write of ConditionPeriod goes through this one wrapper and its Period string.
        /// </summary>
        private SerializedProperty<ConditionPeriod> SerializedConditionPeriod
        {
            get
            {
                if (_serializedConditionPeriod == null) _serializedConditionPeriod = new SerializedProperty<ConditionPeriod>(this, () => Period);
                return _serializedConditionPeriod;
            }
        }

        /// <summary>
        /// エフェクト情報群対象キャラクターをSerializeしたもの
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public ConditionPeriod ConditionPeriod
        {
            get
            {
                // The value is read through the shared wrapper each time, so it reflects the
                // Period string as it stands.
                return SerializedConditionPeriod.GetOrDefault();
            }
            set
            {
                SerializedConditionPeriod.Set(value);
            }
        }

        /// <summary>
        /// エフェクト情報をシリアライズするためのインスタンス
        /// </summary>
        private SerializedListProperty<EffectData> _serializeEffectList;
        /// <summary>
        /// エフェクト情報をシリアライズするためのインスタンス
        /// </summary>
        private SerializedListProperty<EffectData> SerializedEffectList
        {
            get
            {
                // Bound to the Effect string the same way, and reused by every EffectList read and
                // write.
                if (_serializeEffectList == null) _serializeEffectList = new SerializedListProperty<EffectData>(this, () => Effect);
                return _serializeEffectList;
            }
        }

        /// <summary>
        /// 実施エフェクト情報群
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public List<EffectData> EffectList
        {
            get
            {
                // The first read deserializes Effect, passes the result through CloneList and
                // caches it. Later reads return that same cached list, even if Effect has changed
                // since, until Reset or the setter replaces it. Edits made to the cached list
                // reach Effect only through DataReflect.
                if (_effectList != null) return _effectList;
                _effectList = SerializedEffectList.Get().CloneList();
                return _effectList;
            }
            set
            {
                // The cache gets the CloneList result, or null when value is null, in which case
                // the next read rebuilds it from Effect. The caller's own list is what goes to the
                // wrapper.
                _effectList = value != null ? value.CloneList() : null;
                SerializedEffectList.Set(value);
            }
        }

        private List<EffectData> _effectList;

        /// <summary>
        /// 設定情報に反映させる
        /// </summary>
        public void DataReflect()
        {
            // Writes the current EffectList, including in-place edits to the cached list, into
            // Effect, and then writes ConditionPeriod into Period. Call it before the entity's
            // string fields are persisted.
            Effect = SerializeUtility.SerializeList(EffectList);
            Period = SerializeUtility.Serialize(ConditionPeriod);
        }

        /// <summary>
        /// データをリセットする
        /// </summary>
        public void Reset()
        {
            // Clears only the cached list, so the next EffectList read rebuilds it from Effect.
            // The wrappers and the two cached clear effects are left as they are.
            _effectList = null;
        }

        /// <summary>
        /// バインド用のサマリ
        /// </summary>
        [Bindable]
        [IgnoreDataMember]
        [XmlIgnore]
        public string Summary
        {
            get
            {
                // Uses Passive timing for the effect text. The format has a leading space, so Name
                // "A" and Type "t" give " A(t)" followed by ConditionPeriod's text and then the
                // effect text.
                string effectText = new EffectStringBuilder { TimingType = SkillTimingType.Passive }.GetEffectText(EffectList, true);
                return string.Format(" {0}({1}){2}{3}", Name, Type, ConditionPeriod, effectText);
            }
        }

        public override string ToString()
        {
            // A condition with a counter shows its count instead of the period. For example, Count
            // 3 gives " A(t)カウンター 3個。" followed by the effect text, which is added only when
            // EffectList has entries. Without a counter, the Summary text is used.
            if (Count.HasValue)
            {
                var effectText = "";
                if (EffectList != null && EffectList.Any()) effectText = new EffectStringBuilder { TimingType = SkillTimingType.Passive }.GetEffectText(EffectList, true);
                return string.Format(" {0}({1})カウンター {2}個。{3}", Name, Type, Count.Value, effectText);
            }
            else
            {
                return Summary;
            }
        }


        /// <summary>
        /// Built on the first enumeration of GetPassiveClearEffect and then reused for the life of
        /// the instance. The characterId used on that first build stays in the cached effects, even
        /// when later calls pass a different id.
        /// </summary>
        private EffectData _triggerClearEffect;
        private EffectData _detectClearEffect;

        /// <summary>
        /// このキャラクターを対象に削除する用のエフェクト情報を返す
        /// </summary>
        /// <returns></returns>
        public EffectData GetClearEffect(string characterId)
        {
            // The clear effect is keyed on the condition's Type, not its Id, and targets the given
            // character. DataReflect runs after the wrapper's fields are set and before its
            // EffectData is returned.
            var effectClearCondition = new ClearConditionEffect();
            effectClearCondition.EffectData = new EffectData();
            effectClearCondition.EffectData.ClientEffectType = EffectType.ClearCondition;
            effectClearCondition.EffectData.TargetCharacterId = characterId;
            effectClearCondition.ConditionId = Type;
            effectClearCondition.DataReflect();

            return effectClearCondition.EffectData;
        }

        /// <summary>
        /// パッシブ効果解除時のエフェクト情報を一時配列で返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<EffectData> GetPassiveClearEffect(string characterId)
        {
            // Runs lazily as an iterator and yields up to two effects: the trigger one first, then
            // the action-detect one, each present only when the matching ConditionPeriod part is
            // non-null. Each effect carries a fresh clear effect in its ChainedEffect.
            if (ConditionPeriod.Trigger != null)
            {
                if (_triggerClearEffect == null)
                {
                    var effectTrigger = new TriggerEffect();
                    effectTrigger.Trigger = ConditionPeriod.Trigger;
                    effectTrigger.EffectData = new EffectData();
                    effectTrigger.EffectData.ClientEffectType = EffectType.Trigger;
                    effectTrigger.DataReflect();
                    var effectEnd = GetClearEffect(characterId);
                    effectTrigger.EffectData.ChainedEffect.Add(effectEnd);
                    _triggerClearEffect = effectTrigger.EffectData;
                }

                yield return _triggerClearEffect;
            }
            if (ConditionPeriod.ActionDetect != null)
            {
                if (_detectClearEffect == null)
                {
                    var effectDetect = new ActionDetectEffect();
                    effectDetect.Trigger = ConditionPeriod.ActionDetect.Trigger;
                    effectDetect.Target = ConditionPeriod.ActionDetect.Target;
                    effectDetect.EffectData = new EffectData();
                    effectDetect.EffectData.ClientEffectType = EffectType.ActionDetect;
                    effectDetect.DataReflect();
                    var effectEnd = GetClearEffect(characterId);
                    effectDetect.EffectData.ChainedEffect.Add(effectEnd);
                    _detectClearEffect = effectDetect.EffectData;
                }

                yield return _detectClearEffect;
            }
        }


        /// <summary>
        /// デバフフラグを返す
        /// </summary>
        public bool HasNegative()
        {
            // The "injure" type counts as negative whatever its effects are. For any other type,
            // the decision is left to EffectUtility.RecurrenceCheck, with a predicate that tests
            // each effect's IsNegative.
            if (Type == "injure")
            {
                return true;
            }

            return EffectUtility.RecurrenceCheck(EffectList, (effectData) => effectData.GetEffect().IsNegative);
        }

        /// <summary>
        /// アイコンタグを生成して返す
        /// </summary>
        /// <returns></returns>
        public string GetIconText(string characterId)
        {
            // For example, characterId "c1" and Type "t" give "[icon:condition:c1:t]".
            return string.Format("[icon:condition:{0}:{1}]", characterId, Type);
        }

        /// <summary>
        /// True for the types injure, coma, knockout and steal, and for any type starting with
        /// "_skillforbit_". A null Type gets past the equality checks and then throws at
        /// StartsWith.
        /// </summary>
        public bool IsImportant()
        {
            if (Type == "injure" || Type == "coma" || Type == "knockout") return true;
            if (Type == "steal") return true;
            if (Type.StartsWith("_skillforbit_")) return true;
            return false;
        }
    }
}
