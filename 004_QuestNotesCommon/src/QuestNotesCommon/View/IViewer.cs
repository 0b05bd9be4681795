namespace QuestNotesCommon.View
{
	/// <summary>
	/// シナリオ実行時に値を必要とする表示を行うビューのインターフェースです。
	/// </summary>
	public interface IViewer
	{
		/// <summary>
		/// ブレイクします。
		/// </summary>
		void Break();
	}
}
