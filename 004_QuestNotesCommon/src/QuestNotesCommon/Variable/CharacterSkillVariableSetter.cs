/*
 * Turns a skill ID, resolved against the running event, into one field of that character skill as
 * a string. GetValueAsync loads the skill through the data container and passes it to
 * GetSkillValue, and GetValue blocks on that same task. Hit, HitDice and Speed are combined from
 * the base skill and its revision data. Other Type values not handled directly are read by name
 * from the base skill through reflection.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuestNotesCommon.Variable
{
	[Description("スキルの情報を変数に代入します。")]
	[Header("スキル")]
	public class CharacterSkillVariableSetter : VariableSetterBase
	{
		#region プロパティ

		/// <summary>
		/// 代入する情報の値の種類を返します。
		/// </summary>
		public override VariableValueType ValueType { get { return Type.GetValueType(); } }

		/// <summary>
		/// スキルのIDを指定します。
		/// </summary>
		[CommandControlMember(CommandControlMemberType.None)]
		[Description("スキルのIDを指定します。")]
		[Header("スキルID")]
		public VariableProperty<string> CharacterSkillId { get; set; }

		/// <summary>
		/// 代入する情報の種類を指定します。
		/// </summary>
		[Description("代入する情報の種類を指定します。")]
		[Header("タイプ")]
		public CharacterSkillVariableType Type { get; set; }
		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharacterSkillVariableSetter()
		{
			// A new setter starts with an empty ID and reads the skill name.
			CharacterSkillId = "";
			Type = CharacterSkillVariableType.Name;
		}

		/// <summary>
		/// テストコンストラクタ
		/// </summary>
		public CharacterSkillVariableSetter(string type = null, string argument = null, string index = null)
		{
			CharacterSkillId = argument;
			// Parsing ignores case. A null or unknown type name throws rather than choosing a
			// default.
			Type = (CharacterSkillVariableType)Enum.Parse(typeof(CharacterSkillVariableType), type, true);
		}

		#endregion

		#region 文字列への変換
		public override string ToScript()
		{
			return CreateString(Type.ToString(), CharacterSkillId, null);
		}

		public override string ToString()
		{
			return string.Format("[{2}] ID：{0}　タイプ:{1}", CharacterSkillId, Type.GetText(),Name);
		}

		public override IEnumerable<string> GetExpression()
		{
			// The first entry is a template built from VariableName, giving "\skill[{0}].{1}". The
			// next two entries label its {0} and {1} slots.
			yield return "\\" + VariableName + "[{0}].{1}";
			yield return "スキルID";
			yield return "タイプID";
		}

		#endregion

		#region 値の取得

		/// <summary>
		/// 変数設定者の値の取得をします。
		/// </summary>
		/// <param name="eventInvoker"></param>
		/// <returns></returns>
		public override string GetValue(EventInvoker eventInvoker)
		{
			// Result blocks the calling thread until loading completes, and errors arrive wrapped
			// in an AggregateException.
			return GetValueAsync(eventInvoker).Result;
		}

		/// <summary>
		/// 変数設定者の値の取得をします。
		/// </summary>
		/// <param name="eventInvoker"></param>
		/// <returns></returns>
		public override Task<string> GetValueAsync(EventInvoker eventInvoker)
		{
			// The ID is resolved first, because it may refer to another variable rather than a
			// literal.
			string id = CharacterSkillId.GetActualValue(eventInvoker);
			return DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(id).ContinueWithHandled(p => { return GetSkillValue(p.Result); });
		}

		private string GetSkillValue(CharacterSkill skill)
		{
			// A missing skill is logged as an error and gives an empty string, so the caller still
			// receives a value.
			if (skill == null)
			{
				MasterUtility.AddLog("スキルが見つかりません。", CommandLogType.Error);
				return "";
			}
			if (Type == CharacterSkillVariableType.AP) return skill.AP.ToString();
			// The revision adds to the base value. For example, Hit 5 with revision 2 gives "7".
			// HitDice is combined the same way.
			if (Type == CharacterSkillVariableType.Hit) return (skill.Skill.Hit + skill.RevisionData.Hit).ToString();
			if (Type == CharacterSkillVariableType.HitDice) return (skill.Skill.HitDice + skill.RevisionData.HitDice).ToString();
			if (Type == CharacterSkillVariableType.Id) return skill.Id;
			if (Type == CharacterSkillVariableType.BaseId) return skill.Skill.Id;
			if (Type == CharacterSkillVariableType.Name) return ((IDetailData)skill).Name;
			if (Type == CharacterSkillVariableType.Range) return skill.Range.ToString();
			if (Type == CharacterSkillVariableType.SP) return skill.SP.ToString();
			// Speed subtracts the revision instead of adding it. For example, base speed 10 with
			// revision 3 gives "7".
			if (Type == CharacterSkillVariableType.Speed) return (skill.Skill.Speed - skill.RevisionData.Speed).ToString();
			if (Type == CharacterSkillVariableType.Level) return skill.Level.ToString();
			if (Type == CharacterSkillVariableType.IsLocal) return skill.IsLocal.ToString();
			// Unhandled Type names are read as properties of the base skill. A null result becomes
			// an empty string.
			var value = Utility.ReflectionUtility.GetPropertyValue(skill.Skill, Type.ToString());
			if (value != null)
				return value.ToString();
			return "";
		}

		public override string VariableName
		{
			get { return "skill"; }
		}

		#endregion
	}
}
