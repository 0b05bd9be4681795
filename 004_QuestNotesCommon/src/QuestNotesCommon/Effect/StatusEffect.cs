/*
 * A passive revision effect that adds a flat value and a dice bonus to one status of a character.
 * DependencyStatus selects the status and defaults to Atk when loaded as None. SetRevision
 * computes the values without action context, applies the optional ValueModifier, and adds the
 * results to the matching RevisionData field. IsEffectable is always false, and IsNegative judges
 * the sign from the value and the dice count.
 */
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.AI;

namespace QuestNotesCommon.Effect
{
    [Header("ステータス修正")]
    [Description("ステータスを修正します。")]
    public class StatusEffect : ValueEffectBase, IRevisionEffect
    {
        protected override void SetEffect()
        {
            // Base setup runs first, so the Atk default only replaces a None loaded from the data.
            base.SetEffect();
            if (DependencyStatus == Statuses.None)
            {
                DependencyStatus = Statuses.Atk;
            }
        }

        [Category("ステータス")]
        [Description("ステータスを設定します。")]
        public override Statuses DependencyStatus { get; set; }

        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Passive; }
        }

        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            EffectData.ActualValue = 1;
        }

        public void SetRevision(Character character, RevisionData revisionData)
        {
            // Both values are computed from the character alone, with null action data.
            int diceValue = GetValueDice(character, null, null);
            int value = GetValue(character, null, null);
            // HitValue keeps the value from before the modifier.
            EffectData.HitValue = value;
            if (ValueModifier != null)
            {
                // The modifier changes only the flat value; the dice count is added unmodified.
                value = ValueModifier.Apply(null, EffectData, value);
            }
            // Atk, Matk, Flee, Hit and Resist take both the value and the dice. The six attributes
            // below take only the flat value.
            if (DependencyStatus == Statuses.Atk)
            {
                revisionData.Atk += value;
                revisionData.AtkDice += diceValue;
            }
            else if (DependencyStatus == Statuses.Matk)
            {
                revisionData.Matk += value;
                revisionData.MatkDice += diceValue;
            }
            else if (DependencyStatus == Statuses.Flee)
            {
                revisionData.Flee += value;
                revisionData.FleeDice += diceValue;
            }
            else if (DependencyStatus == Statuses.Hit)
            {
                revisionData.Hit += value;
                revisionData.HitDice += diceValue;
            }
            else if (DependencyStatus == Statuses.Resist)
            {
                revisionData.Resist += value;
                revisionData.ResistDice += diceValue;
            }
            else if (DependencyStatus == Statuses.Agility)
            {
                revisionData.Agility += value;
            }
            else if (DependencyStatus == Statuses.Dexterity)
            {
                revisionData.Dexterity += value;
            }
            else if (DependencyStatus == Statuses.Intelligence)
            {
                revisionData.Intelligence += value;
            }
            else if (DependencyStatus == Statuses.Sense)
            {
                revisionData.Sense += value;
            }
            else if (DependencyStatus == Statuses.Strength)
            {
                revisionData.Strength += value;
            }
            else if (DependencyStatus == Statuses.Constitution)
            {
                revisionData.Constitution += value;
            }
            else if (DependencyStatus == Statuses.Side)
            {
                // Side is assigned rather than added, so the last effect applied wins.
                revisionData.Side = value;
            }
            else if (DependencyStatus != Statuses.None)
            {
                // Any other status falls back to reflection on a RevisionData property with the
                // enum's name, read as an int. A null property value is skipped.
                var statusObj = ReflectionUtility.GetPropertyValue(revisionData, DependencyStatus.ToString());
                if (statusObj != null)
                {
                    int num = (int)statusObj;
                    ReflectionUtility.SetPropertyValue(revisionData, DependencyStatus.ToString(), (num + value));
                }
            }
        }

        public override string ToString(bool isContinue)
        {
            if (DependencyStatus == Statuses.Side)
            {
                // For Side, ValueInt is read as an AISideType.
                var side = LabelAttribute.GetText(EnumUtility.ToEnum<AISideType>(ValueInt));
                return string.Format("サイドを[{0}]に変更する。", side);
            }

            var statusText = GetStatusText();
            var strValue = CreateValueTextWithModifier();

            // No value text means no description at all.
            if (!string.IsNullOrEmpty(strValue))
            {
                var last = "の修正を与える。";
                if (isContinue) last = "、";
                return string.Format("{0} {1}{2}", statusText, strValue, last);
            }
            return "";
        }

        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }

        public override bool IsEffectable(Character own, Character target, IActionData actionData, IActionData targetAction = null)
        {
            return false;
        }

        public override bool IsNegative
        {
            get
            {
                // Counts each die as 3.5. ValueInt -4 with one die gives -0.5 and is negative;
                // ValueInt -3 with one die gives 0.5 and is not.
                return this.ValueInt + this.ValueDiceInt * (3.5d) < 0;
            }
        }
    }
}
