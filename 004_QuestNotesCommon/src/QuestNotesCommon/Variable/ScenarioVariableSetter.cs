/*
 * Reads one property of a character scenario (name, completion state, master ID, play count or a
 * scenario variable) and returns it as a string. The scenario ID is resolved against the event and
 * then looked up in the local CharacterScenarioContainer; only on a miss is the server asked
 * through QuestNotesClient, blocking in GetValue and by continuation in GetValueAsync. Both paths
 * end in GetScenarioValue, which branches on Type. ToScript and the three-string constructor use
 * the same type, ID, index order, so a script parses back into an equal setter.
 */
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace QuestNotesCommon.Variable
{
	[Attribute.Header("シナリオ")]
	[Description("シナリオのプロパティを変数に代入します。")]
	public class ScenarioVariableSetter : VariableSetterBase
	{
		public ScenarioVariableSetter()
		{
			ScenarioId = "";
			Value = "";
		}

		public ScenarioVariableSetter(string type = null, string argument = null, string index = null)
		{
			// Type names match case-insensitively; a null or unknown type makes Enum.Parse throw,
			// so script text must name a ScenarioVariableType member.
			Type = (ScenarioVariableType)Enum.Parse(typeof(ScenarioVariableType), type, true);
			ScenarioId = argument;
			Value = index;
		}

		public override string ToScript()
		{
			// Example: Type Variable, ID s1 and Value v give \scenario[s1].Variable[v]; an empty
			// ID drops the brackets, giving \scenario.Variable[v].
			return CreateString(Type.ToString(), ScenarioId, Value);
		}

		[Description("参照するシナリオのIDを指定します。")]
		[Attribute.Header("シナリオID")]
		public VariableProperty<string> ScenarioId { get; set; }

		[Description("代入するプロパティの種類を指定します。")]
		[Attribute.Header("タイプ")]
		public ScenarioVariableType Type { get; set; }

		[Description("取得する変数のIDを指定します。")]
		[Attribute.Header("変数ID")]
		public VariableProperty<string> Value { get; set; }

		public override string ToString()
		{
			return string.Format("[{1}] タイプ：{0}", Type.GetText(), Name);
		}

		public override VariableValueType ValueType
		{
			// The reported value type follows the selected Type, so one setter class can yield
			// different kinds of value.
			get { return Type.GetValueType(); }
		}

		#region プロパティ

		public override IEnumerable<string> GetExpression()
		{
			yield return "\\" + VariableName + ".{0}";
			yield return "タイプID";
		}

		#endregion

		#region メソッド

		#region VariableSetterBase

		public override string VariableName
		{
			get { return "scenario"; }
		}

		public override string GetValue(EventInvoker eventInvoker)
		{
			var actualId = ScenarioId.GetActualValue(eventInvoker);
			var characterScenario = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(actualId);
			//存在していた場合はそのまま取得する
			if (characterScenario != null)
			{
				return GetScenarioValue(characterScenario);
			}
			//存在していない場合はサーバへアクセスして取得する
			var task = UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken,
				actualId, false);
			// Wait blocks the calling thread until the server replies; a failed request surfaces
			// here wrapped in an AggregateException.
			task.Wait();
			return GetScenarioValue(task.Result);
		}

		public override Task<string> GetValueAsync(EventInvoker eventInvoker)
		{
			var actualId = ScenarioId.GetActualValue(eventInvoker);
			var characterScenario = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(actualId);
			//存在していた場合はそのまま取得する
			if (characterScenario != null)
			{
				return TaskUtility.AsTask(GetScenarioValue(characterScenario));
			}
			//存在していない場合はサーバへアクセスして取得する
			return UserDataManager.QuestNotesClient.GetCharacterScenarioTaskAsync(UserDataManager.UserToken,
				actualId, false).ContinueWithHandled(p => GetScenarioValue(p.Result));
		}

		/// <summary>
		/// キャラクターシナリオから値を取得する
		/// </summary>
		private string GetScenarioValue(CharacterScenario characterScenario)
		{
			if (characterScenario != null)
			{
				if (Type == ScenarioVariableType.Name)
				{
					return characterScenario.Scenario.Name;
				}
				if (Type == ScenarioVariableType.State)
				{
					return characterScenario.IsCompleted.ToString();
				}
				if (Type == ScenarioVariableType.Master)
				{
					return characterScenario.Scenario.MasterId;
				}
				if (Type == ScenarioVariableType.Variable)
				{
					// Scenario-wide variables win over the character's own: a non-empty scenario
					// value is returned even if the character holds another. Null and empty both
					// count as not found.
					var globalValue = characterScenario.Scenario.VariableContainer.Get(Value);
					if (!string.IsNullOrEmpty(globalValue))
					{
						return globalValue;
					}
					var characterValue = characterScenario.VariableContainer.Get(Value);
					if (!string.IsNullOrEmpty(characterValue))
					{
						return characterValue;
					}
					// After logging, control falls through the Count check, which cannot match, to
					// the empty-string return.
					MasterUtility.AddLog("変数が見つかりません。また、キャラクター変数、グローバル変数以外は読み込めません。", CommandLogType.Error);
				}
				if (Type == ScenarioVariableType.Count)
				{
					return characterScenario.Scenario.PlayCount.ToString();
				}
			}
			// Reached for a null scenario or a Type that no branch handles.
			return "";
		}

		#endregion

		#endregion
	}
}
