namespace QuestNotesCommon.ViewModel.Board
{
	/// <summary>
	/// 移動ティップの種類です。
	/// </summary>
	public enum TipColorType
	{
		/// <summary>
		/// エフェクト選択の色です。
		/// </summary>
		Effect,

		/// <summary>
		/// アクション対象者選択の色です。
		/// </summary>
		ActionTarget,

		/// <summary>
		/// アクション選択の色です。
		/// </summary>
		Action,

		/// <summary>
		/// エネミー移動の色です。
		/// </summary>
		EnemyMove,
	}
}
