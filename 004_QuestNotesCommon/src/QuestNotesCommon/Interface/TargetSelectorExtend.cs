/*
 * Builds a TargetResult by starting from the scene's attending characters. Each target of the
 * selector then acts on that same result in turn, with the given context.
 */
using QuestNotesCommon.Manager;
using System.Linq;
using QuestNotesCommon.Target;
using System;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Interface
{
	public static class TargetSelectorExtend
	{
		/// <summary>
		/// ターゲットの結果を取得します
		/// </summary>
		public static TargetResult GetTargetResult(this ITargetSelector selector, TargetContext context, Func<Character, bool> predicate = null)
		{
			if (predicate == null)
			{
				predicate = character => true;
			}

			var result = new TargetResult();

			// Candidates follow the selector's flags for objects and knocked-out objects before
			// the optional predicate is applied. A null predicate keeps every candidate.
			result.TargetCharacterIds = UserDataManager.Scene.GetAttendCharacters(selector.IsIncludedObject, selector.IsIncludedObjectKnockouted).Where(predicate).Select(p => p.Id).ToList();

			foreach (var target in selector.Targets)
			{
				target.SetTargetCharacter(result, context);
			}

			return result;
		}
	}
}
