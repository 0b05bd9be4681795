/*
 * Resolves a set of target characters and turns each chained effect into one copy per target, then
 * replaces the chained list with those copies. Run clears the tag and calls GetTargetResult, which
 * builds a TargetContext and passes it to the context overload. It keeps at most ValueInt
 * character IDs, then uses CreateClonedEffect to point each copy and its own chained effects at
 * one character. SetEffect loads Targets and the two include flags from the effect data's tag, and
 * DataReflect writes them back. ToString and GetTargetCountText describe the targets, the
 * inclusion rules and the count.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using QuestNotesCommon.Target;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// エフェクトを指定した対象に与えます。
    /// </summary>
    [Header("ターゲット")]
    [Description("エフェクトを指定した対象全員に与えます。")]
    public class TargetEffect
        : EffectBase, ITargetSelector
    {
        /// <summary>
        /// 対象を取得、設定します。
        /// </summary>
        [Header("ターゲット")]
        [XmlIgnore]
        [Description("対象を変更するターゲットを設定します。")]
        public List<TargetBase> Targets { get; set; }

        /// <summary>
        /// 対象にオブジェクトを含めるかを取得、設定します。
        /// </summary>
        [XmlIgnore]
        [Header("オブジェクトを含める")]
        [Description("対象にオブジェクトを含めるかを指定します。")]
        public bool IsIncludedObject { get; set; }

        /// <summary>
        /// 対象に戦闘不能を含めるかを取得、設定します。
        /// </summary>
        [XmlIgnore]
        [Header("戦闘不能を含める")]
        [Description("対象の絞り込み方法に戦闘不能を含めるかを指定します。")]
        public bool IsIncludedObjectKnockouted { get; set; }

        /// <summary>
        /// エフェクトの処理を実行します。
        /// </summary>
        /// <param name="currentData">このエフェクトを格納するアクションデータ。</param>
        /// <param name="actionData">対象のアクションデータ。</param>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // Run removes the stored target settings from the tag. ActualValue is set to 1 on
            // every run, even when no target is found.
            this.EffectData.Tag = null;
            this.EffectData.ActualValue = 1;
            // The arguments change roles here: the caller's actionData becomes the context's
            // TargetActionData, and currentData becomes its ActionData.
            var result = this.GetTargetResult(this.EffectData.TargetCharacterId, this.EffectData.Location, actionData, currentData);

            // A ValueInt of 0 means there is no cap. Otherwise only the first ValueInt IDs are
            // kept, so 5 IDs with ValueInt 2 leave the first two. A negative value makes Take
            // return no IDs.
            if (this.EffectData.ValueInt != 0)
            {
                result.TargetCharacterIds = result.TargetCharacterIds.Take(this.EffectData.ValueInt).ToList();
            }

            // The copies are collected separately, because the chained list is being enumerated
            // and is replaced only after the loop ends.
            var targetEffects = new List<EffectData>();

            // Each chained effect gets one copy per target, grouped by chained effect. With 2
            // chained effects and 3 targets, the chained list ends with 6 entries.
            foreach (var chainedEffect in this.EffectData.ChainedEffect)
            {
                // When the result carries a location, the targets are all characters attending
                // that location in the current scene. The ValueInt cap above does not apply on
                // this path.
                if (result.TargetLocation.HasValue)
                {
                    foreach (var targetCharacter in UserDataManager.Scene.GetAttendCharactersByLocation(result.TargetLocation.Value))
                    {
                        var newEffect = this.CreateClonedEffect(chainedEffect, targetCharacter);
                        targetEffects.Add(newEffect);
                    }
                }
                else
                {
                    foreach (var characterId in result.TargetCharacterIds)
                    {
                        var targetCharacter = DataContainerManager.CharacterContainer.Get(characterId);
                        // An ID that the character container does not resolve is skipped, and no
                        // copy is made for it.
                        if (targetCharacter != null)
                        {
                            var newEffect = this.CreateClonedEffect(chainedEffect, targetCharacter);
                            targetEffects.Add(newEffect);
                        }
                    }
                }
            }

            // The chained effects are replaced by their per-target copies. If no target was found,
            // the chained list ends up empty.
            this.EffectData.ChainedEffect.Clear();
            foreach (var targetEffect in targetEffects)
            {
                this.EffectData.ChainedEffect.Add(targetEffect);
            }
        }

        /// <summary>
        /// Clones a chained effect and sets its target character ID and location to the given
        /// character's. The same change is applied to the clone's chained effects through
        /// EffectUtility.RecurrenceChange.
        /// </summary>
        private EffectData CreateClonedEffect(EffectData effectData, Character target)
        {
            var newEffect = effectData.Clone();
            newEffect.TargetCharacterId = target.Id;
            newEffect.Location = target.Location;
            EffectUtility.RecurrenceChange(newEffect.ChainedEffect, p =>
            {
                p.TargetCharacterId = target.Id;
                p.Location = target.Location;
            });
            return newEffect;
        }

        /// <summary>
        /// 現在のデータでエフェクトを適用できるかのサポートをします。
        /// </summary>
        /// <param name="own">自分の値。</param>
        /// <param name="target">対象の値。</param>
        /// <param name="actionData">アクションデータ。</param>
        /// <param name="targetAction">対象のアクションデータ。</param>
        /// <returns>適用可能な場合はtrue、それ以外はfalse。</returns>
        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction =null)
        {
            // Only the chained effects decide whether this effect applies; the target settings
            // play no part here.
            return this.IsChainedEffectable(own, target, actionData, targetAction);
        }

        /// <summary>
        /// ターゲットの一覧を取得します。
        /// </summary>
        /// <param name="characterId">対象のキャラクターのId。</param>
        /// <param name="location">対象の座標。</param>
        /// <param name="targetActionData">使用時の設定。</param>
        /// <param name="actionData">使用時の設定。</param>
        /// <returns>ターゲットの対象を返します。</returns>
        public TargetResult GetTargetResult(string characterId, Location location, IActionData targetActionData, IActionData actionData)
        {
            TargetContext context = null;
            // The test is on the effect data's TargetCharacterId, but the character looked up is
            // the one for the characterId argument. When no ID is set, the context is built around
            // location instead.
            if (this.EffectData.TargetCharacterId != null)
            {
                context = new TargetContext(DataContainerManager.CharacterContainer.Get(characterId));
            }
            else
            {
                context = new TargetContext(location);
            }
            // The invoker, this effect data and both action data are put on the context before the
            // context overload resolves the targets.
            context.Invoker = this.EffectData.Invoker;
            context.EffectData = this.EffectData;
            context.ActionData = actionData;
            context.TargetActionData = targetActionData;
            return this.GetTargetResult(context);
        }

        /// <summary>
        /// エフェクトに必要なプロパティへEffectDataの値を設定する処理を派生先で行わせます。
        /// </summary>
        protected override void SetEffect()
        {
            // A TargetData object in the tag is used first. Otherwise the tag is read as a
            // serialized TargetBase list, and in that case both include flags become true. If
            // neither form is found, the properties keep their current values.
            var targetData = this.EffectData.GetTagObject<TargetData>();
            if (targetData != null)
            {
                this.Targets = targetData.Targets;
                this.IsIncludedObject = targetData.IsIncludedObject;
                this.IsIncludedObjectKnockouted = targetData.IsIncludedObjectKnockouted;
                return;
            }
            var targets = SerializeUtility.DeserializeList<TargetBase>(this.EffectData.Tag);
            if (targets != null)
            {
                this.Targets = targets;
                this.IsIncludedObject = true;
                this.IsIncludedObjectKnockouted = true;
            }
        }

        /// <summary>
        /// EffectDataにプロパティの値を反映させます。
        /// </summary>
        public override void DataReflect()
        {
            // Always writes the TargetData form, so a tag that was read as a plain list is stored
            // as TargetData after the next reflect.
            var targetData = new TargetData();
            targetData.Targets = this.Targets;
            targetData.IsIncludedObjectKnockouted = this.IsIncludedObjectKnockouted;
            targetData.IsIncludedObject = this.IsIncludedObject;
            this.EffectData.SetTagObject(targetData);
        }

        /// <summary>
        /// TargetEffectクラスのインスタンスを生成します。
        /// </summary>
        public TargetEffect()
            : base()
        {
            // These defaults match the list-form fallback in SetEffect: no targets, with objects
            // and knocked-out characters both included.
            this.Targets = new List<TargetBase>();
            this.IsIncludedObject = true;
            this.IsIncludedObjectKnockouted = true;
        }

        /// <summary>
        /// このオブジェクトの文字列表現を返します。
        /// </summary>
        /// <returns>このインスタンスの文字列表現。</returns>
        public override string ToString(bool isContinue)
        {
            var text = new System.Text.StringBuilder();
            // When both flags are false, one combined exclusion phrase is written. When only one
            // is false, the phrase for that flag is written. When both are true, nothing is
            // written.
            if (this.IsIncludedObject == false && this.IsIncludedObjectKnockouted == false)
            {
                text.Append("戦闘不能とオブジェクトを含まない");
            }
            else if (this.IsIncludedObjectKnockouted == false)
            {
                text.Append("戦闘不能を含まない");
            }
            else if (this.IsIncludedObject == false)
            {
                text.Append("オブジェクトを含まない");
            }

            // lastTarget only records that an item has already been written, so the Japanese comma
            // goes between items; three targets give A、B、C.
            TargetBase lastTarget = null;
            for (int i = 0; i < this.Targets.Count; i++)
            {
                if (lastTarget != null)
                {
                    text.Append("、");
                }
                var target = this.Targets[i];
                text.Append(target.ToString());
                lastTarget = target;
            }
            // The count text is followed by the particle に. With no targets, only 全てに follows the
            // exclusion phrase.
            text.Append(this.GetTargetCountText() + "に");
            return text.ToString();
        }

        /// <summary>
        /// With no targets the count is 全て, and any single-selection target drops the count. A
        /// ValueInt of 0 also gives 全て, which matches the no-cap rule in Run. Otherwise ValueInt 3
        /// gives 3体.
        /// </summary>
        private string GetTargetCountText()
        {
            if (this.Targets.Any() == false)
            {
                return ("全て");
            }
            if (this.Targets.Any(p => p.IsSingleSelection))
            {
                return "";
            }

            if (this.EffectData.ValueInt == 0)
            {
                return ("全て");
            }

            return (this.EffectData.ValueInt).ToString() + "体";
        }
    }
}
