/*
 * Gives a character a tolerance of a given kind for one damage type and element. DataReflect
 * stores the three editor properties in the tag as a TolerantData, and SetEffect reads them back.
 * SetRevision, from IRevisionEffect, builds the same TolerantData and adds it to the character's
 * revision list, first removing an existing entry that IsSameType matches. Run only marks
 * ActualValue as 1. The effect is passive and counts as negative when the tolerance is Weak.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Effect
{
    [Description("タイプによる耐性を変更します。")]
    [Header("タイプ耐性変更")]
    public class TolerantStatusChangeTypeEffect : EffectBase, IRevisionEffect
    {
        //================================================================================
        // イベント関連
        //================================================================================

        public override EditableTimingType EditableTimingType
        {
            get
            {
                // Editable only as a passive effect.
                return EditableTimingType.Passive;
            }
        }

        
        //================================================================================
        // プロパティ
        //================================================================================

        [Header("タイプ")]
        [Description("ダメージの種類を設定します。")]
        public DamageType DamageType { get; set; }

        [Header("属性")]
        [Description("属性を設定します。")]
        public ElementType ElementType { get; set; }

        [Description("耐性を設定します。")]
        [Header("耐性")]
        public TolerantType TolerantType { get; set; }
         
        //================================================================================
        // アクション関連
        //================================================================================
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            // Marks the effect as applied; the tolerance itself is changed through SetRevision.
            EffectData.ActualValue = 1; 
        }

        /// <summary>
        /// A null character is ignored.
        /// </summary>
        public void SetRevision(Character character, RevisionData revisionData)
        {
            if (character != null)
            { 
                var tolerantData = new TolerantData()
                {
                    DamageType = DamageType,
                    ElementType = ElementType,
                    TolerantType = TolerantType
                };
                // For example, if the list holds an entry that IsSameType matches, that entry is
                // removed and the new one is appended, so the latest call wins. Only the first
                // match is removed.
                var targetData = character.RevisionData.TolerantDatas.Where(p => p.IsSameType(tolerantData)).FirstOrDefault();
                if (targetData != null)
                {
                    character.RevisionData.TolerantDatas.Remove(targetData);
                }

                // Added whether or not an entry was removed.
                character.RevisionData.TolerantDatas.Add(tolerantData);
            }
        }
        //================================================================================
        // エフェクト設定
        //================================================================================
        /// <summary>
        /// エフェクトを設定します。
        /// </summary>
        protected override void SetEffect()
        {
            var tolerantData = EffectData.GetTagObject<TolerantData>();
            if (tolerantData != null)
            {
                DamageType = tolerantData.DamageType;
                ElementType = tolerantData.ElementType;
                TolerantType = tolerantData.TolerantType;
            }
            // Base set-up runs after the tolerance fields are restored.
            base.SetEffect();
        }

        public override void DataReflect()
        {
            var tolerantData = new TolerantData()
            {
                DamageType = DamageType,
                ElementType = ElementType,
                TolerantType = TolerantType
            };
            EffectData.SetTagObject<TolerantData>(tolerantData);

            base.DataReflect();
        }
        //================================================================================
        // テキスト関連
        //================================================================================
        public override string ToString(bool isContinue)
        {
            // A temporary TolerantData is built only to reuse its ToString for the text;
            // isContinue is not used.
            var tolerantData = new TolerantData()
            {
                DamageType = DamageType,
                ElementType = ElementType,
                TolerantType = TolerantType
            };

            return String.Format("{0}を得る。", tolerantData.ToString()); 
        }
        public override string GetChainedText()
        {
            // No chained text, and a timing of None below, so nothing chains after this effect.
            return ""; 
        }
        //================================================================================
        // イベント関連
        //================================================================================
        public override EditableTimingType GetChainedEditableTimingType(Enums.EditableTimingType current)
        {
            return EditableTimingType.None;
        }

        public override bool IsNegative
        {
            get
            {
                // Only Weak counts as negative; any other tolerance type does not.
                return (TolerantType == TolerantType.Weak);
            }
        }
    }


}
