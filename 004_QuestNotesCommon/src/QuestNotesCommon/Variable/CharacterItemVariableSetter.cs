/*
 * Turns an item ID, resolved against the running event, into one field of that character item as a
 * string. GetValueAsync loads the item through the data container and passes it to GetItemValue,
 * and GetValue blocks on that same task. GetItemValue handles a few Type values directly and reads
 * any other Type by name from the base item through reflection. ToScript and GetExpression produce
 * the script form of the variable, and ToString produces its display form.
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
	[Description("アイテムの情報を変数に代入します。")]
	[Header("アイテム")]
	public class CharacterItemVariableSetter : VariableSetterBase
	{
		#region プロパティ

		/// <summary>
		/// アイテムのIDを指定します。
		/// </summary>
		[Header("アイテムID")]
		[Description("アイテムのIDを指定します。")]
		[CommandControlMember(CommandControlMemberType.None)]
		public VariableProperty<string> CharacterItemId { get; set; }

		/// <summary>
		/// 代入する情報の種類を指定します。
		/// </summary>
		[Description("代入する情報の種類を指定します。")]
		[Header("タイプ")]
		public CharacterItemVariableType Type { get; set; }

		/// <summary>
		/// 代入する情報の値の種類を返します。
		/// </summary>
		public override VariableValueType ValueType { get { return Type.GetValueType(); } }

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharacterItemVariableSetter()
		{
			// A new setter starts with an empty ID and reads the item name.
			CharacterItemId = "";
			Type = CharacterItemVariableType.Name;
		}

		/// <summary>
		/// テストコンストラクタ
		/// </summary>
		public CharacterItemVariableSetter(string type = null, string argument = null, string index = null)
		{
			CharacterItemId = argument;
			// Enum.Parse ignores case here, so "level" selects Level. A null or unknown name
			// throws instead of falling back to a default.
			Type = (CharacterItemVariableType)Enum.Parse(typeof(CharacterItemVariableType), type, true);
		}

		#endregion

		#region 文字列への変換

		public override string ToScript()
		{
			return CreateString(Type.ToString(), CharacterItemId, null);
		}

		public override string ToString()
		{
			return string.Format("[{2}] ID：{0}　タイプ:{1}", CharacterItemId, Type.GetText(),Name);
		}

		public override IEnumerable<string> GetExpression()
		{
			// The first entry is a template built from VariableName, giving "\item[{0}].{1}". The
			// next two entries are labels for its {0} and {1} slots.
			yield return "\\" + VariableName + "[{0}].{1}";
			yield return "アイテムID";
			yield return "タイプID";
		}

		#endregion

		#region 値の取得

		public override string VariableName
		{
			get { return "item"; }
		}

		/// <summary>
		/// 変数設定者の値の取得をします。
		/// </summary>
		/// <param name="eventInvoker"></param>
		/// <returns></returns>
		public override string GetValue(EventInvoker eventInvoker)
		{
			// Result blocks the caller until the load finishes, and any failure surfaces wrapped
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
			// The ID may be a reference, so it is resolved against the current event before the
			// lookup.
			string id = CharacterItemId.GetActualValue(eventInvoker);
			return DataContainerManager.CharacterItemContainer.GetOrLoadAsync(id).ContinueWithHandled(p => { return GetItemValue(p.Result); });
		}

		private string GetItemValue(CharacterItem item)
		{
			// A missing item is logged as an error and yields an empty string instead of throwing.
			if (item == null)
			{
				MasterUtility.AddLog("アイテムが見つかりません。", CommandLogType.Error);
				return "";
			}
			if (Type == CharacterItemVariableType.Id) return item.Id;
			if (Type == CharacterItemVariableType.SeriesId) return item.SeriesId;
			if (Type == CharacterItemVariableType.Level) return item.Level.ToString();
			// The name is read through the IDetailData interface.
			if (Type == CharacterItemVariableType.Name) return ((IDetailData)item).Name;
			if (Type == CharacterItemVariableType.BaseId) return item.Item.Id;
			if (Type == CharacterItemVariableType.IsLocal) return item.IsLocal.ToString();
			// Any other Type is used as a property name on the base item. For example, a Type
			// called Price would read item.Item.Price. A null value gives an empty string.
			var value = Utility.ReflectionUtility.GetPropertyValue(item.Item, Type.ToString());
			if (value != null)
				return value.ToString();
			return "";
		}
		#endregion
	}
}
