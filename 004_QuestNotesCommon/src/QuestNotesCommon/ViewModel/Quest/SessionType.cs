namespace QuestNotesCommon.ViewModel.Quest
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// ロード対象のタイプです。
	/// </summary>
	public enum SessionType
	{
		/// <summary>
		/// すべてです。
		/// </summary>
		[Label("すべて")]
		All,

		/// <summary>
		/// フレンドです。
		/// </summary>
		[Label("フレンド")]
		Friend
	}
}
