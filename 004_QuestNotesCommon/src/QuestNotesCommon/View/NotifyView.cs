namespace QuestNotesCommon.View
{
	/// <summary>
	/// 通知ビューの通知の種類です。
	/// </summary>
	public enum NotifyIconType
	{
		/// <summary>
		/// メール通知です。
		/// </summary>
		Mail,

		/// <summary>
		/// 店舗会話通知です。
		/// </summary>
		Talk,

		/// <summary>
		/// 会話バルーン通知です。
		/// </summary>
		Room,

		/// <summary>
		/// メッセージ通知です。
		/// </summary>
		Message,
	}
}
