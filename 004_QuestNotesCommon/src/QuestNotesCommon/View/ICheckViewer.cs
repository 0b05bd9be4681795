namespace QuestNotesCommon.View
{
	using QuestNotesCommon.Command.Check;

	/// <summary>
	/// シナリオ実行時に判定を表示するビューのインターフェースです。
	/// </summary>
	public interface ICheckViewer : IViewer
	{
		/// <summary>
		/// パーティの判定結果を表示します。
		/// </summary>
		void ShowResultParty();

		/// <summary>
		/// 行動判定結果を表示します。
		/// </summary>
		/// <param name="checkResult">結果データ</param>
		/// <param name="checkResultTarget">対象者判定</param>
		void ShowResult(CheckResult checkResult, CheckResult checkResultTarget = null);

		/// <summary>
		/// 実行モードの変更を通知します。
		/// </summary>
		void OnChangedProcessMode();
	}
}
