/*
 * Collects the IDs of board characters matched by a list of target filters and returns them as a
 * collection variable, either the whole serialized list or the element at Index. Targets are
 * serialized into the script as target[json] and deserialized back by the string constructor.
 * Evaluation builds a TargetContext and passes it through GetTargetResult on the ITargetSelector
 * side.
 */
using System.Collections.Generic;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Target;
using QuestNotesCommon.Utility;
using System.Linq;
using System.Xml.Serialization;
using Bridge;

namespace QuestNotesCommon.Variable
{
	[Description("ボードのキャラクターを絞込んでIDを配列変数に代入します。")]
	[Header("ターゲット")]

	public class TargetVariableSetter : VariableSetterBase, ITargetSelector
	{
		[Description("対象の絞り込み方法を指定します。")]
		[Header("ターゲット")]
		public List<TargetBase> Targets { get; set; }
		[Description("対象にオブジェクトを含めるかを指定します。")]
		[Header("オブジェクトを含める")]
		public bool IsIncludedObject { get; set; }

		[Header("戦闘不能を含める")]
		[Description("対象の絞り込み方法に戦闘不能を含めるかを指定します。")]
		public bool IsIncludedObjectKnockouted { get; set; }
		[CommandControlMember(CommandControlMemberType.Number)]
		[Description("配列の位置を指定します。")]
		[Header("位置")]
		public VariableProperty<int?> Index { get; set; }

		public override VariableValueType ValueType
		{
			get { return VariableValueType.Collection; }
		}

		public TargetVariableSetter()
		{
			Targets = new List<TargetBase>();
			Index = new VariableProperty<int?>();
		}

		public TargetVariableSetter(string type = null, string argument = null, string indexString = null)
		{
			Targets = SerializeUtility.DeserializeList<TargetBase>(argument);
			Index = new VariableProperty<int?>(indexString);
		}

		public override IEnumerable<string> GetExpression()
		{
			yield return "特殊のため表記割愛";
		}

		public override string ToString()
		{
			// With no filters the label names the whole board; otherwise only the first filter is
			// named.
			if (!Targets.Any())
			{
				return string.Format("[{0}] ボード全員のID", Name);
			}
			return string.Format("[{1}] {0}のID", Targets.First(), Name);
		}

		public override string ToScript()
		{
			// Index is not written into this script text; only the filters are.
			var json = SerializeUtility.SerializeList(Targets);
			return string.Format("target[{0}]", json);
		}

		#region プロパティ

		public override string VariableName
		{
			get { return "target"; }
		}

		#endregion

		#region メソッド

		#region VariableSetterBase

		public override string GetValue(EventInvoker eventInvoker)
		{
			//他者のターゲットはターゲットのスコープが見つからずエラーになるので、自身をスコープにする
			var context = new TargetContext(UserDataManager.OperateContext.GetCharacter());
			//実行者も同じ
			context.Invoker = eventInvoker;
			// TargetCharacterIds is then narrowed by the resolved Index: null returns the full
			// serialized list, an in-range index returns one ID, and an index past the end returns
			// an empty string.
			var list = this.GetTargetResult(context).TargetCharacterIds;
			var actualIndex = Index.GetActualValue(eventInvoker);
			return GetCollectionOrIndexedData(list, actualIndex);
		}

		#endregion

		#endregion
	}
}
