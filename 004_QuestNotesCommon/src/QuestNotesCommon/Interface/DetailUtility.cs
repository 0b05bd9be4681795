/*
 * Turns a detail type name into a DetailType and loads the matching entity by Id from its data
 * container, returning it as IDetailData.
 */
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System;

namespace QuestNotesCommon.Interface
{
	public static class DetailUtility
	{
		public static DetailType GetDetailType(string type)
		{
			// Matching ignores case, so "SKILL" and "skill" both give Skill; any other name throws
			// ArgumentException.
			var value = type.ToLower();

			if (value == DetailType.Character.ToString().ToLower())
			{
				return DetailType.Character;
			}

			if (value == DetailType.Skill.ToString().ToLower())
			{
				return DetailType.Skill;
			}

			if (value == DetailType.Item.ToString().ToLower())
			{
				return DetailType.Item;
			}

			throw new ArgumentException();
		}

		public static Task<IDetailData> Load(DetailType type, string id)
		{
			if (type == DetailType.Character)
			{
				// Each load task is continued to cast its result to IDetailData. A faulted load
				// surfaces when Result is read.
				return DataContainerManager.CharacterContainer.GetOrLoadAsync(id).ContinueWith(p => (IDetailData)p.Result);
			}
			if (type == DetailType.Skill)
			{
				return DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(id).ContinueWith(p => (IDetailData)p.Result);
			}
			if (type == DetailType.Item)
			{
				return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(id).ContinueWith(p => (IDetailData)p.Result);
			}

			throw new ArgumentException();
		}
	}
}
