namespace QuestNotesCommon.View
{
	using QuestNotesCommon.ViewModel;

	/// <summary>
	/// システムメッセージビューのインターフェースです。
	/// </summary>
	public interface ISystemMessageView
	{
		/// <summary>
		/// ビューモデルを取得します。
		/// </summary>
		SystemMessageViewModel ViewModel { get; }
	}
}
