/*
 * A reaction effect that redirects another action to a new target character and location. Run
 * picks the new target from ReplaceType, the hit result and the range, and stores it in two
 * private fields. Apply later copies those fields onto the action being reacted to, so on one
 * instance Run must come before Apply. DataReflect and SetEffect carry ReplaceType through
 * EffectData.Tag as the enum name.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Effect
{
    [Description("効果を受ける対象を移し替えます。")]
    [Header("効果の移し替え")]
    public class ReplaceEffect : EffectBase, IReactionEffect
    {
        /// <summary>
        /// These hold the target chosen by the last Run, and Apply writes them out. In the Own
        /// branch with no character, the id stays an empty string and the location a fresh
        /// Location.
        /// </summary>
        private string _targetCharacterId;
        private Location _targetLocation;

        [Header("対象タイプ")]
        [Description("変更先を設定します。")]
        public ReplaceType ReplaceType { get; set; }

        public override void DataReflect()
        {
            EffectData.Tag = ReplaceType.ToString();
        }

        protected override void SetEffect()
        {
            // An empty Tag leaves ReplaceType at its current value.
            if (!string.IsNullOrEmpty(EffectData.Tag))
            {
                ReplaceType = EnumUtility.ToEnum<ReplaceType>(EffectData.Tag);
            }
        }

        public override void Run(IActionData currentData, IActionData action = null)
        {
            // On a restart of either action, the effect is still marked as used (ActualValue 1),
            // but no new target is recorded.
            if (currentData.IsRestartCalled || action.IsRestartCalled)
            {
                EffectData.ActualValue = 1;
                return;
            }
            if (!currentData.HitResult.IsHit())
            {
                return;
            }
            // Actions that have a special target type are never redirected.
            if (action.EffectableData.TargetSpecialType != TargetType.None)
            {
                return;
            }

            var targetCharacterId = "";
            Location location = new Location();
            // Own and Self only take effect when the redirected action targets the same character
            // this effect is attached to.
            if (ReplaceType == ReplaceType.Own || ReplaceType == ReplaceType.Self)
            {
                if (EffectData.TargetCharacterId != action.TargetCharacterId)
                {
                    return;
                }
            }
            // The Self variants move the action onto the reacting character itself. The Own
            // variants use the acting character of the redirected action.
            if (ReplaceType == ReplaceType.Self || ReplaceType == ReplaceType.SelfForce)
            {
                var selfCharacter = currentData.Character;
                targetCharacterId = selfCharacter.Id;
                location = selfCharacter.Location;
            }
            else if (ReplaceType == ReplaceType.Own || ReplaceType == ReplaceType.OwnForce)
            {
                var character = action.Character;
                if (character != null)
                {
                    targetCharacterId = character.Id;
                    location = character.Location;
                }
            }
            else
            {
                // Other types, such as None, take currentData's target. This happens only if the
                // distance from the action's location to currentData's location fits currentData's
                // action range; otherwise the hit becomes FailedByRange and nothing is stored.
                var distance = action.Location.GetDistance(currentData.Location);
                if (!currentData.GetActionRange().IsSuit(distance))
                {
                    currentData.HitResult = HitResult.FailedByRange;
                    return;
                }
                targetCharacterId = currentData.TargetCharacterId;
                location = currentData.Location;
            }

            _targetCharacterId = targetCharacterId;
            _targetLocation = location;
            EffectData.ActualValue = 1;
        }

        public override EditableTimingType EditableTimingType
        {
            get { return EditableTimingType.Reaction; }
        }

        public override string ToString(bool isContinue)
        {
            // Own, Self and None read as the label followed by the change wording. The other types
            // get the target prefix first. isContinue picks a sentence end or a joining ending.
            string part2 = "する。";
            if (isContinue) part2 = "し、";
            if (ReplaceType == ReplaceType.Own || ReplaceType == ReplaceType.Self || ReplaceType == ReplaceType.None)
            {
                var targetClassText = LabelAttribute.GetText(ReplaceType);
                return string.Format("{0}に変更{1}", targetClassText, part2);
            }
            else
            {
                var targetClassText = LabelAttribute.GetText(ReplaceType);
                return string.Format("対象を{0}に変更{1}", targetClassText, part2);
            }
        }

        public bool Apply(IActionData currentData, IActionData action)
        {
            // On a restart, returns false and leaves the action untouched. Otherwise it overwrites
            // the action's target with what Run stored and returns true.
            if (currentData.IsRestartCalled || action.IsRestartCalled)
            {
                return false;
            }
            action.TargetCharacterId = _targetCharacterId;
            action.Location = _targetLocation;
            return true;
        }

        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }
}
