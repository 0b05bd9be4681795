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
		YesNoCancel,

		/// <summary>
		/// 〇と×のボタンです。
		/// </summary>
		YesNo,

		/// <summary>
		/// 閉じるボタンです。
		/// </summary>
		CloseButton,

		/// <summary>
		/// OKボタンです(OK の別名)。
		/// </summary>
		Ok = OK,

		/// <summary>
		/// OKとキャンセルのボタンです(OKCancel の別名)。
		/// </summary>
		OkCancel = OKCancel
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
		None,

		/// <summary>
		/// 質問です。
		/// </summary>
		[Label("質問")]
		Question,

		/// <summary>
		/// 成功です。
		/// </summary>
		[Label("成功")]
		Success,

		/// <summary>
		/// ユーザー(キャラクターの画像を表示)です。
		/// </summary>
		[Label("ユーザー")]
		User,

		/// <summary>
		/// 長文用の大きなウィンドウです。
		/// </summary>
		[Label("情報")]
		XLarge,

		/// <summary>
		/// 確認です。
		/// </summary>
		[Label("確認")]
		Ok,

		/// <summary>
		/// 情報です(Info の別名)。
		/// </summary>
		Information = Info,

		/// <summary>
		/// 警告です(Caution の別名)。
		/// </summary>
		Warning = Caution
	}
}
