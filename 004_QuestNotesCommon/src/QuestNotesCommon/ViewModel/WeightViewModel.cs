/*
 * Reports the current character's weight limits and a text summary of the status corrections
 * caused by carried weight. Body and hand corrections for the same status are shown as one summed
 * value. Reading EffectText also shows the weight tutorial when any correction exists.
 */
using System;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.ViewModel
{
    public class WeightViewModel : StructuralObjectBase
    {
        public int MaxWeightProtective
        {
            get
            {
                // Five times Constitution, so Constitution 12 gives 60.
                return UserDataManager.Character.GetStatusValue(Statuses.Constitution) * 5;
            }
        }
        public int MaxWeightWeapon
        {
            get
            {
                // Five times Strength, so Strength 8 gives 40.
                return UserDataManager.Character.GetStatusValue(Statuses.Strength) * 5;
            }
        }
        
        public string EffectText
        {
            get
            {
                return this.GetEffectText();
            }
        }

        private string GetEffectText()
        {
            var character = UserDataManager.Character;
            var text = "";
            var bodyEffects = character.Weight.GetBodyWeightEffect();
            var handEffects = character.Weight.GetHandWeightEffect();

            // Each body correction absorbs the hand correction for the same status by adding it
            // into its Value. Body -2 and hand -1 on Strength print as the Strength revision
            // label, then -3, then two spaces.
            foreach (var bodyEffect in bodyEffects)
            {
                var handEffect = handEffects.Where(p => p.DependencyStatus == bodyEffect.DependencyStatus).FirstOrDefault();
                if (handEffect != null)
                {
                    bodyEffect.Value += handEffect.Value;
                }
                var statusRevision = LabelAttribute.GetText(bodyEffect.DependencyStatus, "revision");
                text += string.Format("{0}{1}{2}", statusRevision, bodyEffect.Value, "  ");
            }

            // Hand corrections whose status has no body correction are printed on their own.
            foreach (var handEffect in handEffects.Where(p => bodyEffects.Where(p2 => p2.DependencyStatus == p.DependencyStatus).FirstOrDefault() == null))
            {
                var statusRevision = LabelAttribute.GetText(handEffect.DependencyStatus, "revision");
                text += string.Format("{0}{1}{2}", statusRevision, handEffect.Value, "  ");
            }

            // The tutorial is shown as a side effect of building the text whenever either list is
            // non-empty.
            if (bodyEffects.Count() + handEffects.Count() != 0)
                TutorialUtility.ShowTutorial(TutorialType.Weight);

            return text;
        }
    }
}
