/*
 * Base class for effects that carry a value and a number of extra dice. Value and ValueDice are
 * strings: either text that EffectVariableSetter.Parse accepts as a variable expression, or text
 * that TextUtility converts to an integer. SetEffect and DataReflect copy these, the dependency
 * status and, except for elemental and support effects, the value modifier between the properties
 * and EffectData. GetEffectValue adds the actor's status bonus and status dice, rolls or fixes the
 * dice, and records HitDices and HitValue, which value modifiers read later. The text builders
 * render the same parts as a dice-and-value expression.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Effect.ValueModifier;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 値の参照を持ったエフェクトの基本実装。
    /// </summary>
    public abstract class ValueEffectBase
        : EffectBase
    {
        /// <summary>
        /// エフェクトに必要なプロパティへEffectDataの値を設定する処理を派生先で行わせます。
        /// </summary>
        protected override void SetEffect()
        {
            // Elemental and support effects neither read nor write the modifier through the tag.
            // For every other effect, a ValueModifierBase found in the tag replaces ValueModifier,
            // and a missing one leaves it unchanged.
            if ((this is ElementalValueEffectBase) == false && (this is SupportEffect) == false)
            {
                var modifier = this.EffectData.GetTagObject<ValueModifierBase>();
                if (modifier != null)
                {
                    this.ValueModifier = modifier;
                }
            }
            // The subclass properties are filled before base.SetEffect runs.
            this.Value = this.EffectData.Value;
            this.ValueDice = this.EffectData.ValueDice;
            this.DependencyStatus = this.EffectData.DependencyStatus;
            base.SetEffect();
        }

        /// <summary>
        /// EffectDataにプロパティの値を反映させます。
        /// </summary>
        public override void DataReflect()
        {
            // Uses the same exclusion as SetEffect. ValueModifier is written even when it is null.
            if ((this is ElementalValueEffectBase) == false && (this is SupportEffect) == false)
            {
                this.EffectData.SetTagObject(this.ValueModifier);
            }
            this.EffectData.Value = this.Value;
            this.EffectData.ValueDice = this.ValueDice;
            this.EffectData.DependencyStatus = this.DependencyStatus;
            base.DataReflect();
        }

        /// <summary>
        /// 参照するプロパティ名を取得、設定します。
        /// </summary>
        [Description("依存するステータスを設定します。")]
        [Header("ステータス")]
        [Category("エフェクト")]
        public virtual Statuses DependencyStatus { get; set; }

        /// <summary>
        /// Valueを取得、設定します。
        /// </summary>
        [Description("補正する値を設定します。")]
        [Header("補正値")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public string Value { get; set; }

        /// <summary>
        /// 値に加えるダイスの数を取得、設定します。
        /// </summary>
        [Description("値に加えるダイスの数を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Header("ダイス")]
        public string ValueDice { get; set; }

        /// <summary>
        /// 値の変更を設定します。
        /// </summary>
        [Header("値変更")]
        [Optional]
        [Description("値の変更を設定します。")]
        public ValueModifierBase ValueModifier { get; set; }

        /// <summary>
        /// 値を持っているかを取得します。
        /// </summary>
        /// <returns>値を持っている場合はtrue、それ以外はfalse。</returns>
        public bool HasValue()
        {
            // True when either Value or ValueDice is a variable expression or evaluates to a
            // nonzero integer. For example, Value 0 with ValueDice 2 gives true.
            if (this.HasValue(this.Value))
            {
                return true;
            }
            if (this.HasValue(this.ValueDice))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 可変値を持っているかを取得します。
        /// </summary>
        /// <returns>可変値を持っている場合はtrue、それ以外はfalse。</returns>
        public bool HasVariableValue()
        {
            // Only variable expressions count here; literal numbers, even nonzero ones, return
            // false.
            if (EffectVariableSetter.Parse(this.Value) != null)
            {
                return true;
            }
            if (EffectVariableSetter.Parse(this.ValueDice) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// テキストが値を持っているかを取得します。
        /// </summary>
        /// <param name="value">テキスト。</param>
        /// <returns>値を持っている場合はtrue、それ以外はfalse。</returns>
        private bool HasValue(string value)
        {
            // A text that parses as a variable counts as having a value without being evaluated.
            // Any other text counts only if its integer result is not 0.
            if (EffectVariableSetter.Parse(value) != null)
            {
                return true;
            }
            return TextUtility.ReplaceAllSpecialTextAsInt(value, 0, this.EffectData.Invoker) != 0;
        }

        /// <summary>
        /// Valueの値を取得、設定します。
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ValueInt
        {
            get
            {
                // Evaluated against the effect data's invoker. The setter stores the number as
                // text, which replaces any variable expression in Value.
                return TextUtility.ReplaceAllSpecialTextAsInt(this.Value, 0, this.EffectData.Invoker);
            }
            set
            {
                this.Value = value.ToString();
            }
        }

        /// <summary>
        /// コンテキストを生成します。
        /// </summary>
        /// <param name="character">キャラクター。</param>
        /// <param name="currentData">自身のアクションデータ。</param>
        /// <param name="actionData">相手のアクションデータ。</param>
        /// <returns>コンテキストのインスタンス。</returns>
        private EffectContext CreateContext(Character character, IActionData currentData, IActionData actionData = null)
        {
            // Bundles the actor, both action data, this effect data and its invoker, so that a
            // variable expression can be evaluated.
            return new EffectContext()
            {
                Actor = character,
                ActionData = currentData,
                TargetActionData = actionData,
                EffectData = this.EffectData,
                Invoker = this.EffectData.Invoker,
            };
        }

        /// <summary>
        /// Valueの値を取得します。
        /// </summary>
        /// <param name="currentData">自身のアクションデータ。</param>
        /// <param name="actionData">相手のアクションデータ。</param>
        /// <returns>値。</returns>
        public int GetValue(Character character, IActionData currentData, IActionData actionData = null)
        {
            // A variable Value is evaluated against a new context. Otherwise the number stored in
            // EffectData.ValueInt is used, not this class's Value property. SupportValue is added
            // in both cases, so a stored 3 with SupportValue 2 gives 5.
            var variableSetter = EffectVariableSetter.Parse(this.Value);
            if (variableSetter != null)
            {
                var context = this.CreateContext(character, currentData, actionData);
                return variableSetter.GetValue(context) + this.EffectData.SupportValue;
            }
            return this.EffectData.ValueInt + this.EffectData.SupportValue;
        }

        /// <summary>
        /// ValueDiceの値を取得します。
        /// </summary>
        /// <param name="currentData">自身のアクションデータ。</param>
        /// <param name="actionData">相手のアクションデータ。</param>
        /// <returns>値。</returns>
        public int GetValueDice(Character character, IActionData currentData, IActionData actionData = null)
        {
            // Works like GetValue for the dice count: a variable expression, or else
            // EffectData.ValueDiceInt, plus SupportValueDice.
            var variableSetter = EffectVariableSetter.Parse(this.ValueDice);
            if (variableSetter != null)
            {
                var context = this.CreateContext(character, currentData, actionData);
                return variableSetter.GetValue(context) + this.EffectData.SupportValueDice;
            }
            return this.EffectData.ValueDiceInt + this.EffectData.SupportValueDice;
        }

        /// <summary>
        /// ValueDiceの値を取得、設定します。
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ValueDiceInt
        {
            get
            {
                return TextUtility.ReplaceAllSpecialTextAsInt(this.ValueDice, 0, this.EffectData.Invoker);
            }
            set
            {
                this.ValueDice = value.ToString();
            }
        }

        /// <summary>
        /// エフェクトが適用する値を取得します。
        /// </summary>
        /// <param name="actionData">行動データ。</param>
        /// <param name="includeOppositeValue">自身が防御行動の場合に対抗値を含めるか。</param>
        /// <returns>値。</returns>
        protected virtual int GetEffectValue(IActionData actionData, IActionData target = null, bool includeOppositeValue = true)
        {
            // The status bonus is added to the value and the status dice to the dice count. Both
            // come from the effect data's DependencyStatus, not from the property.
            var own = actionData.Character;
            var value = this.GetValue(actionData.Character, actionData, target);
            var valueDice = this.GetValueDice(actionData.Character, actionData, target);
            var status = this.EffectData.DependencyStatus;
            value += own.GetStatusBonusValue(status);
            valueDice += own.GetStatusDice(status);

            var dices = new List<int>();
            var effectDice = valueDice;
            // On a critical hit, every die counts as 6 without a roll; otherwise that many
            // six-sided dice are rolled. Enumerable.Repeat needs a count that is not negative.
            if (this.EffectData.HitResult == HitResult.Critical)
            {
                dices.AddRange(Enumerable.Repeat(6, effectDice));
            }
            else
            {
                dices.AddRange(DiceUtility.Rolls(6, effectDice));
            }
            // When will dice are enabled, each Value will declared in the action adds one more die
            // fixed at 6.
            if (this.IsEnabledWillDice())
            {
                var addDices = actionData.Wills.Where(p => p == WillType.Value).Select(p => 6);
                dices.AddRange(addDices);
            }
            // The new dice are appended to HitDices, and the sum covers every entry in the list.
            // With an empty list, dice 4 and 6 and a value of 2 give 12.
            this.EffectData.HitDices.AddRange(dices);
            var hitValue = this.EffectData.HitDices.Sum() + value;
            // HitValue keeps the raw sum even when it is negative, while the returned value is
            // raised to 0. A sum of -3 stores -3 and returns 0.
            this.EffectData.HitValue = hitValue;
            if (hitValue < 0)
            {
                hitValue = 0;
            }
            return hitValue;
        }

        /// <summary>
        /// 値補正を含めた値式を作成します。
        /// </summary>
        /// <returns>値補正を含めた値式。</returns>
        public string CreateValueTextWithModifier()
        {
            // The modifier wraps the plain value text and is given an empty status text.
            var valueText = this.CreateValueText();
            if (this.ValueModifier != null)
            {
                return this.ValueModifier.ToString("", valueText);
            }
            return valueText;
        }

        /// <summary>
        /// 値式を作成します。
        /// </summary>
        /// <returns>作成した式。</returns>
        public string CreateValueText(bool hasSignOnlyValue = true)
        {
            // Each part is its number plus its support value, so ValueDiceInt 2 with
            // SupportValueDice 1 gives 3. When the text is a variable expression, the part is the
            // expression followed by the support value as signed text from GetPrefixString.
            var diceText = (this.ValueDiceInt + this.EffectData.SupportValueDice).ToString();
            var variableSetter = EffectVariableSetter.Parse(this.ValueDice);
            if (variableSetter != null)
            {
                diceText = variableSetter.ToString() + TextUtility.GetPrefixString(this.EffectData.SupportValueDice, true);
            }
            var valueText = (this.ValueInt + this.EffectData.SupportValue).ToString();
            variableSetter = EffectVariableSetter.Parse(this.Value);
            if (variableSetter != null)
            {
                valueText = variableSetter.ToString() + TextUtility.GetPrefixString(this.EffectData.SupportValue, true);
            }
            return TextUtility.GetDiceValueText(diceText, valueText, hasSignOnlyValue);
        }

        /// <summary>
        /// ステータスと値の式を取得します。
        /// </summary>
        /// <returns>式。</returns>
        protected string GetValueString(bool hasSignOnlyValue = true)
        {
            var valueText = this.CreateValueText(hasSignOnlyValue);
            // A leading space is added only when a dependency status is set and the value text is
            // not empty.
            if (this.EffectData.DependencyStatus != Statuses.Empty && string.IsNullOrEmpty(valueText) == false)
            {
                valueText = " " + valueText;
            }
            return valueText;
        }
    }
}
