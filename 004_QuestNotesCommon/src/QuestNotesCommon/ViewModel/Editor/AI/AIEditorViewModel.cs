/*
 * Builds a default AIItem that auto-inserts a move action. A reaction item targets the action's
 * Target; any other item is a stop action and gets a TriggerTarget with an Enemy SideTrigger, then
 * a Nearest RangeTarget.
 */
using System;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Target;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.ViewModel.Editor.AI
{
    public class AIEditorViewModel
    {
        public AIItem CreateDefaultItem(bool isReaciton)
        {
            var defaultItem = new AIItem();
            defaultItem.HasAutoInsertMoveAction = true;

            if (isReaciton)
            {
                defaultItem.Targets.Add(new TargetActionTarget() { TargetType = ActionTargetType.Target} );
            }
            else
            {
                defaultItem.IsStopAction = true;
                defaultItem.Targets.Add(new TriggerTarget()
                {
                    Trigger = new SideTrigger()
                    {
                        Type = SideType.Enemy
                    }
                });
                defaultItem.Targets.Add(new RangeTarget()
                {
                     SpecialRangeType = SpecialRangeType.Nearest
                });
                
            }

            return defaultItem;
        }
    }
}
