/*
 * Supplies the editor header and description, the display label and the effect type for a damage
 * effect. It also builds a parenthesised suffix naming the element and the damage type.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Effect
{
    [Description("対象のHPにダメージを与えます。")]
    [Header("ダメージ")]
    public class DamageEffect : DamageEffectBase
    {
        private string GetDamageEffectTypeText()
        {
            return DamageEffectType.GetText();
        }

        public override string GetText()
        {
            return GetDamageEffectTypeText() + "ダメージ";
        }

        public override Model.Effect.EffectType GetEffectType()
        {
            return Model.Effect.EffectType.Damage;
        }

        /// <summary>
        /// The suffix is built in steps. An element alone gives "(E)", a damage type alone gives
        /// "(D)", and both give "(E/D)". When both are None, nothing is appended and the method
        /// returns an empty string, so no stray parentheses appear.
        /// </summary>
        protected override string GetElementText()
        {
            var text = "";
            if (ElementType != Model.Effect.ElementType.None)
            {
                text += String.Format("({0}", ElementType.GetText());
            }
            if (this.DamageType != Model.Effect.DamageType.None)
            {

                if (!String.IsNullOrEmpty(text))
                {
                    text += "/";
                }
                else
                {
                    text += "(";
                }

                text += String.Format("{0}", DamageType.GetText());
            }
            if (!String.IsNullOrEmpty(text))
            {
                text += ")";
            }
            return text;
        }
    }
}
