/*
 * Builds link text and navigation addresses for detail data by its concrete entity type. It also
 * checks whether data belongs to the current character or to local scenario data.
 */
using System.Linq;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Interface
{
	public static class IDetailDataExtend
	{
		public static string ToLinkString(this IDetailData data, bool hasBraces = true)
		{
			// An unmatched type leaves the text empty, so with braces the result is just "[]". An
			// Item with Id 12 gives "[item:12]".
			string text = "";

			if (data is Model.Entity.Character)
			{
				text = string.Format("character:{0}", data.Id);
			}

			if (data is Model.Entity.CharacterItem || data is Model.Entity.Item)
			{
				text = string.Format("item:{0}", data.Id);
			}

			if (data is Model.Entity.CharacterSkill || data is Model.Entity.Skill)
			{
				text = string.Format("skill:{0}", data.Id);
			}

			if (hasBraces)
			{
				text = string.Format("[{0}]", text);
			}

			return text;
		}

		public static string ToDetailNavigationLink(this IDetailData data)
		{
			string url = "";

			// Unlike ToLinkString, this also maps CharacterBase. An unmatched type leaves url
			// empty, so only the fixed prefix is returned.
			if (data is Model.Entity.Character || data is Model.Entity.CharacterBase)
			{
				url = string.Format("character/{0}", data.Id);
			}

			if (data is Model.Entity.CharacterItem || data is Model.Entity.Item)
			{
				url = string.Format("item/{0}", data.Id);
			}

			if (data is Model.Entity.CharacterSkill || data is Model.Entity.Skill)
			{
				url = string.Format("skill/{0}", data.Id);
			}

			return string.Format("https://www.game-portal.example/data/{0}", url);
		}

		public static bool IsOwnData(this IDetailData data)
		{
			// Compares only Ids, first against the current character's skills, then against its
			// base items, whatever the data's type.
			if (Manager.UserDataManager.Character.SkillList.List.Any(p => p.Id == data.Id))
			{
				return true;
			}

			if (Manager.UserDataManager.Character.CharacterBase.CharacterItem.Any(p => p.Id == data.Id))
			{
				return true;
			}

			return false;
		}

		public static bool IsLocal(this IDetailData data)
		{
			if (data is Model.Entity.Character)
			{
				return ((Model.Entity.Character)data).IsLocal;
			}

			if (data is Model.Entity.CharacterItem)
			{
				return ((Model.Entity.CharacterItem)data).IsLocal;
			}

			if (data is Model.Entity.CharacterSkill)
			{
				return ((Model.Entity.CharacterSkill)data).IsLocal;
			}

			// Base entities count as local when scenario data holds an entry with the same Id; the
			// other entity types use their own IsLocal flag.
			if (data is Model.Entity.CharacterBase)
			{
				return Manager.UserDataManager.ScenarioData.Characters.Find(data.Id) != null;
			}

			if (data is Model.Entity.Item)
			{
				return Manager.UserDataManager.ScenarioData.Items.Find(data.Id) != null;
			}

			if (data is Model.Entity.Skill)
			{
				return Manager.UserDataManager.ScenarioData.Skills.Find(data.Id) != null;
			}

			return false;
		}
	}
}
