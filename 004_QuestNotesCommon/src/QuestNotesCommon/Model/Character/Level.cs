/*
 * Static level arithmetic: max CP is 60 plus 8 per level, used CP is derived from the stored CP,
 * and five fixed checkpoint levels are compared with the level or with used CP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Character
{
	public static class Level
	{

		private static IEnumerable<int> GetCheckPointLevels()
		{
			yield return 5;
			yield return 10;
			yield return 15;
			yield return 20;
			yield return 25;
		}


		/// <summary>
		/// Returns the smallest checkpoint at or above the actual level: level 12 gives 15, level
		/// 10 gives 10, and above 25 FirstOrDefault yields 0.
		/// </summary>
		public static int GetNearestCheckPoint(Entity.Character character)
		{
			var level = character.GetActualLevel();
			var checkPoint = GetCheckPointLevels().Where(p => p >= level).FirstOrDefault();
			if (checkPoint == 0)
			{
				return 0;
			}
			return checkPoint;
		}

		/// <summary>
		/// Level 12 gives 7, and any level of 5 or less gives 2.
		/// </summary>
		public static int GetFindPlayerMin(int level)
		{
			level -= 5;
			if (level <= 0)
			{
				return 2;
			}
			return level;
		}

		public static IEnumerable<Tuple<int, int>> GetCheckPointCPs()
		{
			return GetCheckPointLevels().Select(p => new Tuple<int, int>(p, GetMaxCP(p)));
		}

		public static int GetMaxCP(int level)
		{
			return 60 + level * 8;
		}

		public static int GetRemainCP(PlayerCharacter character)
		{
			return Level.GetMaxCP(character.CharacterBase.Level) - character.UsedCP;
		}

		/// <summary>
		/// Treats PlayerCharacter.CP as the remaining CP, so used CP is the max minus it.
		/// </summary>
		public static int GetUsedCP(CharacterBase characterBase)
		{
			var max = GetMaxCP(characterBase.Level);
			var remain = characterBase.PlayerCharacter.CP;
			return max - remain;
		}

		/// <summary>
		/// Yields the checkpoint levels whose max CP is at most used: used 150 gives 5 (100) and 10
		/// (140), but not 15 (180).
		/// </summary>
		public static IEnumerable<int> GetAvailableCheckPoints(int used)
		{
			return GetCheckPointCPs().Where(p => p.Item2 <= used).Select(p => p.Item1);
		}

		public static IEnumerable<int> GetAvailableCheckPoints(CharacterBase characterBase)
		{
			var used = GetUsedCP(characterBase);
			return GetAvailableCheckPoints(used);
		}

		public static int GetRequireExperience(CharacterBase characterBase)
		{
			if (characterBase.Level < 10)
			{
				return (characterBase.Level + 3) * 10;
			}
			if (characterBase.Level < 20)
			{
				return 120;
			}
			return 140;
		}

	}
}
