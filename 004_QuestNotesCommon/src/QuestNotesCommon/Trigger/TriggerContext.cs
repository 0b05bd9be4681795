/*
 * Carries the data a trigger is evaluated with: the acting character, the root character, the
 * current and target action data, the effect data and the invoker. The copying constructor swaps
 * in a new Actor and keeps every other field, which lets nested triggers re-run the same situation
 * for another character. The single-character constructor makes that character both Actor and
 * RootCharacter.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Trigger
{
	public class TriggerContext : IContext
	{
		public Character Actor { get; set; }
		public Character RootCharacter { get; set; }
		public IActionData TargetActionData { get; set; }
		public IActionData ActionData { get; set; }
		public EventInvoker Invoker { get; set; }
		public EffectData EffectData { get; set; }

		public TriggerContext()
		{
		}
		public TriggerContext(Character character)
		{
			Actor = character;
			RootCharacter = character;
		}
		public TriggerContext(Character character, Character rootCharacter)
		{
			Actor = character;
			RootCharacter = rootCharacter;
		}
		public TriggerContext(Character character, TriggerContext context)
		{
			Actor = character;
			RootCharacter = context.RootCharacter;
			TargetActionData = context.TargetActionData;
			ActionData = context.ActionData;
			EffectData = context.EffectData;
			Invoker = context.Invoker;
		}
	}
}
