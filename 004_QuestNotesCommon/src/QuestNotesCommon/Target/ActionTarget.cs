/*
 * Narrows a target list using one recorded action from the context. In Invoker mode it keeps only
 * the acting character, and only if that character was already in the list. In the other mode it
 * replaces the list with the action's own target character, or uses the action's location when
 * there is none. Its subclass reuses this narrowing for the action being reacted to.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Target
{
	[Description("自身のアクションから対象を絞ります。")]
	[Header("アクション")]
	public class ActionTarget : TargetBase
	{
		[Description("どの対象にするかを設定します。")]
		[Header("対象")]
		public ActionTargetType TargetType
		{
			get;
			set;
		}

		public ActionTarget()
		{
			TargetType = Target.ActionTargetType.Target;
		}

        public override EditableTimingType EditableTimingType
        {
            get
            {
                return EditableTimingType.Reaction | EditableTimingType.Action | EditableTimingType.CanNest;
            }
        }

        /// <summary>
        /// Without action data in the context, the incoming result is left as it is rather than
        /// cleared.
        /// </summary>
        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
            if (context.ActionData != null)
            {
                this.SetTargetFromAction(targetResult, context.ActionData);
            }
        }

        protected void SetTargetFromAction(TargetResult targetResult, IActionData action)
        {
            if (this.TargetType == ActionTargetType.Invoker)
            {
                // Example: incoming ids [a, b] with action.CharacterId b finds b, and the list
                // becomes [b]; with CharacterId c the match is null and the list ends up empty.
                var ids = targetResult.TargetCharacterIds.Where(p => p == action.CharacterId).FirstOrDefault();

                targetResult.TargetCharacterIds.Clear();

                if (ids != null)
                {
                    targetResult.TargetCharacterIds.Add(ids);
                }
            }


            else
            {

                targetResult.TargetCharacterIds.Clear();


                if (!string.IsNullOrEmpty(action.TargetCharacterId))
                {
                    targetResult.TargetCharacterIds.Add(action.TargetCharacterId);
                }
                // This is reached with an empty list only when the action had no target character
                // id, so such an action yields its location instead of ids.
                if (targetResult.TargetCharacterIds.Count == 0)
                {
                    targetResult.TargetLocation = action.Location;
                }
            }
        }

        public override string ToString()
        {

			if (TargetType== Target.ActionTargetType.Invoker)
			{
				return "自分";
			}
			else
			{
				return LabelAttribute.GetText(TargetType, null);
			}
		}

        public override bool IsSingleSelection
        {
            get
            {
                return true;
            }
        }
    }
}
