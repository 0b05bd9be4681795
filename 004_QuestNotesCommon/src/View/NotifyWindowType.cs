namespace QuestNotesCommon.View
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 通知ウィンドウのボタン表示の種類です。
	/// </summary>
	public enum NotifyWindowButton
	{
		/// <summary>
		/// OKボタンです。
		/// </summary>
		OK,

		/// <summary>
		/// OKとキャンセルのボタンです。
		/// </summary>
		OKCancel,

		/// <summary>
		/// 〇と×とキャンセルのボタンです。
		/// </summary>
		YesNoCancel
	}

	/// <summary>
	/// 通知ウィンドウのウィンドウタイプの種類です。
	/// </summary>
	public enum NotifyWindowType
	{
		/// <summary>
		/// エラーです。
		/// </summary>
		[Label("エラー")]
		Error,

		/// <summary>
		/// 注意です。
		/// </summary>
		[Label("警告")]
		Caution,

		/// <summary>
		/// 情報です。
		/// </summary>
		[Label("情報")]
		Info,

		/// <summary>
		/// チュートリアルです。
		/// </summary>
		[Label("チュートリアル")]
		Tutorial,

		/// <summary>
		/// キャラクター招待です。
		/// </summary>
		[Label("キャラクター")]
		CharacterInvite,

		/// <summary>
		/// なしです。
		/// </summary>
		[Label("なし")]
		None
	}
}
