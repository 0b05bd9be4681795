/*
 * Fires when a character's counter for a chosen condition type satisfies the selected operator
 * against a threshold. IsTriggeredActual resolves the character, reads its counter through
 * GetCount, and passes both numbers to Operator. ToString renders the rule as display text.
 */
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Trigger
{
    /// <summary>
    /// カウントトリガーです。
    /// </summary>
    [Attribute.Header("カウント数")]
    [Description("キャラクターが持っているカウント数で判定します。")]
    public class CountTrigger : CharacterTriggerBase
    {
        [Description("どの状態IDを判定に利用するか選択します。")]
        [Attribute.Header("状態ID")]
        public VariableProperty<string> TypeId { get; set; }

        [Attribute.Header("カウンター数")]
        [Description("カウンターの数を指定します。")]
        public VariableProperty<int> Count { get; set; }

        [Description("演算子を選択します。")]
        [Attribute.Header("演算子")]
        public ComparisonOperator Operator { get; set; }

        public CountTrigger()
        {
            this.TypeId = "";

            this.Count = 0;

            this.Operator = ComparisonOperator.Equal;
        }

        /// <summary>
        /// Takes the first condition whose Type equals the resolved TypeId, and TypeId is resolved
        /// again for each condition checked. A missing condition, or one whose Count has no value,
        /// yields 0. Example: with Equal and Count 0, a character without that condition matches.
        /// </summary>
        private int GetCount(Character character, TriggerContext context)
        {
            var data = character.Condition.Where(p => p.Type == this.TypeId.GetActualValue(context.Invoker)).FirstOrDefault();

            if (data != null)
            {
                if (data.Count.HasValue)
                {
                    return data.Count.Value;
                }
            }

            return 0;
        }

        protected override bool IsTriggeredActual(TriggerContext context)
        {
            Character character = this.GetCharacterOrDefault(context.Invoker, context.Actor);

            // If no character is resolved, the trigger does not fire, whatever the operator.
            if (character != null)
            {

                    int valueInt = this.Count.GetActualValue(context.Invoker);

                    int characterValue = this.GetCount(character, context);

                    return this.Operator.IsMatch(characterValue, valueInt);

      
            }

            return false;
        }

        public override string ToString()
        {
            string defaultOperatorType = this.Operator.GetText("conjunction");

            return string.Format("{0}{1}カウンターが{2}個{3}の場合", this.GetStringPrefix("の"), this.TypeId, this.Count, this.GetConnectString(defaultOperatorType));
        }


    }


}
