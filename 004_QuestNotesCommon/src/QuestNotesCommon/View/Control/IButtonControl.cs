namespace QuestNotesCommon.View.Control
{
	/// <summary>
	/// ボタンコントロールのインターフェースです。
	/// </summary>
	public interface IButtonControl
	{
		/// <summary>
		/// テキストを取得または設定します。
		/// </summary>
		string Text { get; set; }
	}
}
