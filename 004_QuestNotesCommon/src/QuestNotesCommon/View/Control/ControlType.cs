namespace QuestNotesCommon.View.Control
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// コントロールの種類です。
	/// </summary>
	public enum ControlType
	{
		/// <summary>
		/// ボタンです。
		/// </summary>
		[Label("ボタン")]
		Button,

		/// <summary>
		/// イメージです。
		/// </summary>
		[Label("画像")]
		Image,

		/// <summary>
		/// テキストです。
		/// </summary>
		[Label("テキスト")]
		Text,
	}
}
