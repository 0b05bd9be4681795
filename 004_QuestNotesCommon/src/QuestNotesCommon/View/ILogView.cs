namespace QuestNotesCommon.View
{
	using QuestNotesCommon.Interface;
	using QuestNotesCommon.Model.Log;
	using QuestNotesCommon.ViewModel;

	/// <summary>
	/// ログを表示するビューのインターフェースです。
	/// </summary>
	public interface ILogView
	{
		/// <summary>
		/// ビューモデルを取得します。
		/// </summary>
		LogViewModel ViewModel { get; }
		
		/// <summary>
		/// テキストをログに追加します。
		/// </summary>
		/// <param name="content">テキスト</param>
		/// <param name="detailData">コマンドの詳細データ</param>
		void AddMessage(string content, IDetailData detailData = null);

		/// <summary>
		/// ログ情報を追加します。
		/// </summary>
		/// <param name="log">メッセージログ情報</param>
		/// <param name="addHistory">履歴に追加するかどうか</param>
		void AddMessageLog(MessageLog log, bool addHistory);

		/// <summary>
		/// ログをファイルに保存します。
		/// </summary>
		void Save();
	}
}
