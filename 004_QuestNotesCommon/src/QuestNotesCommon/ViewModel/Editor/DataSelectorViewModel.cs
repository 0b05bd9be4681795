/*
 * Resolves IDs typed into a data selector to characters, items or skills, and supplies the
 * selector's candidate list and header labels, all switched on Type. Synchronous lookups and lists
 * come from the scenario data held by UserDataManager, or from the character's own items and
 * skills when CharacterBase is set. ShowDetailData instead fetches the record through the
 * QuestNotes client and opens a detail view. Type and CharacterBase are read on every call, so
 * they should be set before any method is used.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.ViewModel.Editor
{
	public class DataSelectorViewModel
	{
		public CharacterBase CharacterBase { get; set; }

		public DataSelectorType Type { get; set; }

		/// <summary>
		/// Chooses the client call by Type. Character unwraps CharacterBase from the fetched
		/// character and yields null when nothing came back, and Item casts the item. Every other
		/// type, including SkillAction, SkillReaction and SkillPassive, is fetched as a skill.
		/// </summary>
		Task<IDetailData> GetDetailData(string id)
		{
			if (Type == DataSelectorType.Character)
			{
				return UserDataManager.QuestNotesClient.GetCharacterTaskAsync(id).ContinueWithHandled(p =>
				{
					if (p.Result == null)
					{
						return null;
					}

					return p.Result.CharacterBase as IDetailData;
				});
			}
			else if (Type == DataSelectorType.Item)
			{
				return UserDataManager.QuestNotesClient.GetItemTaskAsync(id).ContinueWithHandled(p =>
				{
					return p.Result as IDetailData;
				});
			}
			else
			{
				return UserDataManager.QuestNotesClient.GetSkillTaskAsync(id).ContinueWithHandled(p =>
				{
					return p.Result as IDetailData;
				});
			}
		}

		public IDetailData GetData(string id)
		{
			// With a character set, only SkillAction, SkillReaction and Item can produce a match,
			// and any other type reaches the final return null. The id is not checked for
			// emptiness on this path.
			if (this.CharacterBase != null)
			{
				if (Type == DataSelectorType.SkillAction)
				{
					// Matches against the character's owned skill entries, which wrap the skill,
					// so both the timing and the id are read through p.Skill.
					return this.CharacterBase.CharacterSkill.Where(p => p.Skill.SkillTimingType == Enums.SkillTimingType.Action && p.Skill.Id == id).FirstOrDefault();
				}
				else if (Type == DataSelectorType.SkillReaction)
				{
					return this.CharacterBase.CharacterSkill.Where(p => p.Skill.SkillTimingType == Enums.SkillTimingType.Reaction && p.Skill.Id == id).FirstOrDefault();
				}
				else if (Type == DataSelectorType.Item)
				{
					return UserDataManager.ScenarioData.Items.Where(p => p.Id == id).FirstOrDefault();
				}

				// 以降CharacterBaseが*ない*時の処理

			}
			else if (!string.IsNullOrEmpty(id))
			{
				// Without a character, a null or empty id or missing scenario data returns null.
				// Otherwise the scenario-wide lists are searched, and any type not named here,
				// such as Item, falls to the items list.
				if (UserDataManager.ScenarioData != null)
				{
					if (Type == DataSelectorType.Character)
					{
						return UserDataManager.ScenarioData.Characters.Where(p => p.Id == id).FirstOrDefault();
					}
					else if (Type == DataSelectorType.Skill)
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.Id == id).FirstOrDefault();
					}
					else if (Type == DataSelectorType.SkillAction)
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Action && p.Id == id).FirstOrDefault();
					}
					else if (Type == DataSelectorType.SkillReaction)
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Reaction && p.Id == id).FirstOrDefault();
					}
					else if (Type == DataSelectorType.SkillPassive)
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Passive && p.Id == id).FirstOrDefault();
					}
					else
					{
						return UserDataManager.ScenarioData.Items.Where(p => p.Id == id).FirstOrDefault();
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when no scenario data is loaded or Type matches no branch. Character and
		/// Skill always list the whole scenario, while Item and the three skill timings narrow to
		/// the character's own entries when CharacterBase is set.
		/// </summary>
		public IEnumerable<IDetailData> GetItemSource()
		{
			if (UserDataManager.ScenarioData != null)
			{
				if (Type == DataSelectorType.Character)
				{
					return UserDataManager.ScenarioData.Characters;
				}
				else if (Type == DataSelectorType.Item)
				{
					if (this.CharacterBase != null)
					{
						return this.CharacterBase.CharacterItem;
					}
					else
					{
						return UserDataManager.ScenarioData.Items;
					}
				}
				else if (Type == DataSelectorType.Skill)
				{
					return UserDataManager.ScenarioData.Skills;
				}
				else if (Type == DataSelectorType.SkillAction)
				{
					if (this.CharacterBase != null)
					{
						return this.CharacterBase.CharacterSkill.Where(p => p.Skill.SkillTimingType == Enums.SkillTimingType.Action);
					}
					else
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Action);
					}
				}
				else if (Type == DataSelectorType.SkillPassive)
				{
					if (this.CharacterBase != null)
					{
						return this.CharacterBase.CharacterSkill.Where(p => p.Skill.SkillTimingType == Enums.SkillTimingType.Passive);
					}
					else
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Passive);
					}
				}
				else if (Type == DataSelectorType.SkillReaction)
				{
					if (this.CharacterBase != null)
					{
						return this.CharacterBase.CharacterSkill.Where(p => p.Skill.SkillTimingType == Enums.SkillTimingType.Reaction);
					}
					else
					{
						return UserDataManager.ScenarioData.Skills.Where(p => p.SkillTimingType == Enums.SkillTimingType.Reaction);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Both header methods return an empty string when scenario data is absent, even though the
		/// labels do not depend on it. The four skill types share the skill label.
		/// </summary>
		public string GetHeaderText()
		{
			if (UserDataManager.ScenarioData != null)
			{
				if (Type == DataSelectorType.Character)
				{
					return "キャラクターID";
				}
				else if (Type == DataSelectorType.Item)
				{
					return "アイテムID";
				}
				else if (Type == DataSelectorType.SkillAction ||
					Type == DataSelectorType.SkillPassive ||
					Type == DataSelectorType.SkillReaction ||
					Type == DataSelectorType.Skill)
				{
					return "スキルID";
				}
			}
			return "";
		}

		public string GetSelectorHeader()
		{
			if (UserDataManager.ScenarioData != null)
			{
				if (Type == DataSelectorType.Character)
				{
					return "キャラクター";
				}
				else if (Type == DataSelectorType.Item)
				{
					return "アイテム";
				}
				else if (Type == DataSelectorType.Skill ||
					Type == DataSelectorType.SkillAction ||
					Type == DataSelectorType.SkillPassive ||
					Type == DataSelectorType.SkillReaction)
				{
					return "スキル";
				}
			}
			return "";
		}

		public void ShowDetailData(string id)
		{
			if (!string.IsNullOrEmpty(id))
			{
				// The id passes through TextUtility.ReplaceAllSpecialText before the lookup, and
				// this replaced value, not the raw input, is what the not-found log message shows.
				var newValue = TextUtility.ReplaceAllSpecialText(id);
				// The result is handled on the dispatcher because it either opens a view or writes
				// to the log view.
				this.GetDetailData(newValue).ContinueWithOnDispatcher(p =>
				{
					if (p.Result != null)
					{
						DependencyUtility.Current.ShowDetailViewTaskAsync(p.Result);
					}
					else
					{
						UserDataManager.MainView.LogView.AddMessage(string.Format("ID[{0}]のデータが見つかりませんでした。", newValue));
					}
				});
			}
		}
	}
}
