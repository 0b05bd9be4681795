namespace QuestNotesCommon.ViewModel.Quest
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// ランキング種別です。
	/// </summary>
	public enum RankingType
	{
		/// <summary>
		/// 合計です
		/// </summary>
		[Label("合計")]
		PlayCount,

		/// <summary>
		/// 月間です
		/// </summary>
		[Label("月間")]
		MonthlyPlayCount,

		/// <summary>
		/// 週間です
		/// </summary>
		[Label("週間")]
		WeeklyPlayCount,

		/// <summary>
		/// 日間です
		/// </summary>
		[Label("24時間")]
		DailyPlayCount,

		/// <summary>
		/// すべての期間です(PlayCount の別名)
		/// </summary>
		All = PlayCount,

		/// <summary>
		/// 新着です
		/// </summary>
		[Label("新着")]
		New = 4
	}
}
