namespace QuestNotesCommon.View
{
	using QuestNotesCommon.Command;

	/// <summary>
	/// 入力値を必要とする表示を行うビューのインターフェースです。
	/// </summary>
	public interface IMessageViewer : IViewer
	{
		/// <summary>
		/// 実行の可否を設定します。
		/// </summary>
		bool IsEnabled { get; set; }
		
		/// <summary>
		/// メッセージコマンドの処理者を取得または設定します。
		/// </summary>
		IMessageCommandConsumer MessageCommandConsumer { get; set; }

		/// <summary>
		/// 入力値を返します。
		/// </summary>
		/// <returns>入力値</returns>
		string GetInputValue();

		/// <summary>
		/// 表示速度の変更を通知します。
		/// </summary>
		/// <param name="textAmount">表示速度</param>
		void OnChangedProcessMode(string textAmount);

		/// <summary>
		/// 見えているテキストを返します。
		/// </summary>
		string GetCurrentText();

		/// <summary>
		/// 画面表示を更新する際の処理をします。
		/// </summary>
		void Refresh();

		/// <summary>
		/// 次へボタンを有効化します。
		/// </summary>
		void EnableNextButton();

		/// <summary>
		/// 自動送りのためのタイマー処理を終了させます。
		/// </summary>
		void StopAutoTimer();

		/// <summary>
		/// 自動送りのためのタイマー処理を開始します。
		/// </summary>
		void StartAutoTimer(int spanTime);
	}
}
