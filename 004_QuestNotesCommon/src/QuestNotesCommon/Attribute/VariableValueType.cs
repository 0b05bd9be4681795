/*
 * Kinds of value a variable can hold, as returned through the Variable attribute lookup.
 */
namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// 変数に代入される値の種類
	/// </summary>
	public enum VariableValueType
	{
		Number,
		String,
		Boolean,
		Collection,
		Enum,
		Unknown
	}
}
