namespace QuestNotesCommon.View
{
	/// <summary>
	/// 広告の画面のインターフェースです。
	/// </summary>
	public interface IAdView
	{
		/// <summary>
		/// 開きます。
		/// </summary>
		void Open();

		/// <summary>
		/// 閉じます。
		/// </summary>
		void Close();
	}
}
