using QuestNotesCommon.ViewModel;

namespace QuestNotesCommon.View
{
	/// <summary>
	/// 通知ビューのインターフェースです。
	/// </summary>
	public interface INotifyView : ILogView
	{
		/// <summary>
		/// ビューモデルを取得します。
		/// </summary>
		NotifyViewModel NotifyViewModel { get; }
	}
}
