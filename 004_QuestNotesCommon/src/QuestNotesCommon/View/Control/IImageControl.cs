namespace QuestNotesCommon.View.Control
{
	/// <summary>
	/// イメージコントロールのインターフェースです。
	/// </summary>
	public interface IImageControl
	{
		/// <summary>
		/// イメージファイルのパスを取得します。
		/// </summary>
		string Source { get; }
	}
}
