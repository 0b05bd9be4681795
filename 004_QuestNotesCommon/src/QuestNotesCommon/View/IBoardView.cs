namespace QuestNotesCommon.View
{
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.ViewModel.Board;

	/// <summary>
	/// ボードの画面のインターフェースです。
	/// </summary>
	public interface IBoardView
	{
		/// <summary>
		/// ビューモデルを取得します。
		/// </summary>
		BoardViewModel ViewModel { get; }

		/// <summary>
		/// 表示されているかどうかを取得または設定します。
		/// </summary>
		bool IsVisible { get; set; }

		/// <summary>
		/// ティップのテキストの色を初期化します。
		/// </summary>
		void ClearTipColor();

		/// <summary>
		/// ティップの表示を更新します。
		/// </summary>
		void LoadTips();

		/// <summary>
		/// オブジェクトを表示します。
		/// </summary>
		void ShowObject(BoardObject boardObject);

		/// <summary>
		/// オブジェクトを削除します。
		/// </summary>
		void DeleteObject(BoardObject boardObject);
	}
}
