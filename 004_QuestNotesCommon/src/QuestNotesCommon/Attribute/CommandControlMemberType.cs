/*
 * Kinds of target a command property can refer to, with None as the zero value.
 */
namespace QuestNotesCommon.Attribute
{
	/// <summary>
	/// コマンドのプロパティが指す対象の種類
	/// </summary>
	public enum CommandControlMemberType
	{
		None,
		Number,
		BoardObject,
		Variable,
		Control
	}
}
