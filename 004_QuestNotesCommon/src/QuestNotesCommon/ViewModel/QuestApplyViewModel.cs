namespace QuestNotesCommon.ViewModel
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 募集対象レベル種類です。
	/// </summary>
	public enum InviteLevelType
	{
		/// <summary>
		/// ～10です。
		/// </summary>
		[Label("～10")]
		LevelUnder10,

		/// <summary>
		/// 11～20です。
		/// </summary>
		[Label("11～20")]
		Level10,

		/// <summary>
		/// 21～です。
		/// </summary>
		[Label("21～")]
		Level20,
	}
}
