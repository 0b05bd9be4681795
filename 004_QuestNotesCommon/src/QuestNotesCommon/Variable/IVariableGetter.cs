using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Variable
{
	/// <summary>
	/// 変数情報を取得するコンポーネントのインターフェースです
	/// </summary>
	public interface IVariableGetter : ISerializedCloneable
	{
		/// <summary>
		/// 取得する変数の値の種類を取得します。
		/// </summary>
		VariableValueType ValueType { get; }
	}
}
