namespace QuestNotesCommon.View
{
	/// <summary>
	/// 会話ビューのインターフェースです。
	/// </summary>
	public interface ITalkView : ILogView
	{
		/// <summary>
		/// キャラクターIDを取得または設定します。
		/// </summary>
		string CharacterId { get; set; }
	}
}
