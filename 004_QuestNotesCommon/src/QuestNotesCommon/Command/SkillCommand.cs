/*
 * Grants a skill to a character, or removes one, by sending an UpdateTempDataMessage that carries
 * a TempSkill; the character's skill list is not edited here. SkillCommand holds the settings. Its
 * consumer's Invoke queues Run on the dispatcher and returns the task source. Run settles that
 * task source with true on every path, including failed validation. The target and skill IDs are
 * resolved through the event invoker, checked by Validate, and a message is sent only in the
 * notify role.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Command
{
	using Validation = QuestNotesCommon.Attribute.Validation;
	/// <summary>
	/// スキルの操作を行います。
	/// </summary>
	[Header("スキルの操作")]
	[Description("キャラクターのスキルを変更します。")]
	[Category("キャラクター")]
	[Shared]
	[RequiredAPI]
	public class SkillCommand : CommandBase
	{
		/// <summary>
		/// Returns OwnWithQuest whatever the settings are.
		/// </summary>
		public override CommandInvokeType CommandInvokerType
		{
			get { return CommandInvokeType.OwnWithQuest; }
		}

		/// <summary>
		/// 操作の種類を取得または設定します。
		/// </summary>
		[Header("種類")]
		[Description("スキルの操作の種類を指定します。")]
		public SkillCommandType Type
		{
			get;
			set;
		}

		/// <summary>
		/// 対象のキャラクターのIDを取得または設定します。
		/// </summary>
		/// <value>The target character identifier.</value>
		[Header("対象ID")]
		[Description("対象のキャラクターのIDを指定します。")]
		[CommandControlMember(CommandControlMemberType.BoardObject)]
		[Validation.Required()]
		public VariableProperty<string> TargetCharacterId
		{
			get;
			set;
		}

		/// <summary>
		/// スキルのIDを取得または設定します。
		/// </summary>
		[Header("スキル")]
		[Description("対象のスキルのIDを指定します。")]
		[Validation.Required()]
		public VariableProperty<string> SkillId
		{
			get;
			set;
		}

		public bool IsLocal
		{
			get;
			set;
		}

		/// <summary>
		/// Defaults are empty target and skill IDs, the Get operation, and IsLocal set to true.
		/// </summary>
		public SkillCommand()
		{
			SkillId = "";
			TargetCharacterId = "";
			Type = SkillCommandType.Get;
			IsLocal = true;
		}

		public override string ToString()
		{
			// The skill ID is also used as a key into CharacterItemContainer. When an item is
			// found, its IDetailData name is shown; otherwise the raw ID stays.
			var skillName = (string)SkillId;
			CharacterItem characterItem = DataContainerManager.CharacterItemContainer.Get((string)SkillId);
			if (characterItem != null)
			{
				skillName = ((IDetailData)characterItem).Name;
			}
			return string.Format("[{0}] キャラクター：{1} タイプ：{2} スキルID：{3} ",
						Name,
								TargetCharacterId,
								Type.GetText(),
								skillName.RemoveIf(30));
		}
	}

	/// <summary>
	/// スキルの操作を行います。
	/// </summary>
	[ConsumerType(typeof(SkillCommand))]
	public class SkillCommandConsumer : CommandConsumerBase<SkillCommand>
	{
		public override Task<bool> Invoke(EventInvoker eventInvoker)
		{
			base.Invoke(eventInvoker);
			// Run executes later on the dispatcher, so the task returned below finishes only when
			// Run calls TrySetResult.
			UserDataManager.AsyncContext.DispatcherBeginInvoke (Run, eventInvoker);
			return TaskSource.Task;
		}

		private void Run(EventInvoker eventInvoker)
		{
			if (eventInvoker.IsInNotifyRole ())
			{
				// Both IDs go through GetActualValue with this invoker, so any variable references
				// are evaluated when the command runs.
				var id = Command.TargetCharacterId.GetActualValue(eventInvoker);
				var skillId = this.Command.SkillId.GetActualValue(eventInvoker);
				var character = DataContainerManager.CharacterContainer.Get(id);

				// A failed check has already been logged by Validate. The task still completes
				// with true, so the event moves past this command.
				if (Validate(skillId, character) == false)
				{
					TaskSource.TrySetResult(true);
					return;
				}

				var message = new UpdateTempDataMessage();
				message.TargetCharacterId = id;
				// 取得
				if (Command.Type == SkillCommandType.Get)
				{
					// This repeats the outer notify-role check, so the send happens under the same
					// condition.
					if (eventInvoker.IsInNotifyRole())
					{
						message.TempDataItem = new TempSkill() { SkillId = skillId };
						UserDataManager.QuestNotesClient.SendMessage(message, false);
					}
				}
				// 削除
				else if (Command.Type == SkillCommandType.Delete)
				{
					// An entry matches by its own Id or by its Skill's Id, and the first match is
					// used. For example, an entry with Id "e1" and Skill.Id "s9" is found with
					// SkillId "e1", and the deletion message then carries "s9".
					var skill = character.SkillList.List.Where(p => p.Id == skillId || p.Skill.Id == skillId).FirstOrDefault();
					if (skill != null)
					{
						if (eventInvoker.IsInNotifyRole())
						{
							message.TempDataItem = new TempSkill() { IsDeleted = true, SkillId = skill.Skill.Id };
							UserDataManager.QuestNotesClient.SendMessage(message, false);
						}
					}
					else
					{
						// When no entry matches, no message is sent, and the task is still
						// completed below.
						MasterUtility.AddLog("スキルが見つかりません", CommandLogType.Error);
					}
				}
			}
			// This is also reached when the invoker is not in the notify role.
			TaskSource.TrySetResult(true);
		}


		private bool Validate(string skillId, Model.Entity.Character character)
		{
			// The skill ID is checked before the character, so an empty ID logs only the ID error
			// even when the character is also missing.
			if (string.IsNullOrEmpty(skillId))
			{
				MasterUtility.AddLog("スキルIDが正しくありません。", CommandLogType.Error);
				return false;
			}
			if (character == null)
			{
				MasterUtility.AddLog("キャラクターが見つかりません", CommandLogType.Error);
				return false;
			}
			return true;
		}
	}




}
