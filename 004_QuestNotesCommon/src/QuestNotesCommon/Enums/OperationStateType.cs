/*
 * Three mode values without labels; DefaultManual is zero and so the default.
 */
namespace QuestNotesCommon.Enums
{
	public enum OperationStateType
	{
		DefaultManual = 0,
		DefaultAuto,
		MustAuto
	}
}
