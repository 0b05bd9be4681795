namespace QuestNotesCommon.View.Control
{
	/// <summary>
	/// テキストコントロールのインターフェースです。
	/// </summary>
	public interface ITextControl
	{
		/// <summary>
		/// テキストを取得または設定します。
		/// </summary>
		string Text { get; set; }
	}
}
