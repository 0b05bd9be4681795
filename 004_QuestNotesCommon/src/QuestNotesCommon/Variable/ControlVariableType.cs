namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 判定変数の種類です。
	/// </summary>
	public enum ControlVariableType
	{
		/// <summary>
		/// コントロールのリストを指定します。
		/// </summary>
		[Label("リスト")]
		[Collection]
		[Variable(VariableValueType.Collection)]
		[Description("存在する全てのコントロールのIDを配列変数に格納します。")]
		List,

		/// <summary>
		/// サイズの横を指定します。
		/// </summary>
		[Label("横幅")]
		[Variable(VariableValueType.Number)]
		[Description("IDで指定したコントロールの横幅を取得します。")]
		Width,

		/// <summary>
		/// サイズの縦を指定します。
		/// </summary>
		[Label("縦幅")]
		[Variable(VariableValueType.Number)]
		[Description("IDで指定したコントロールの縦幅を取得します。")]
		Height,

		/// <summary>
		/// 座標のXを指定します。
		/// </summary>
		[Label("X座標")]
		[Variable(VariableValueType.Number)]
		[Description("IDで指定したコントロールのX座標を取得します。")]
		LocationX,

		/// <summary>
		/// 座標のYを指定します。
		/// </summary>
		[Label("Y座標")]
		[Variable(VariableValueType.Number)]
		[Description("IDで指定したコントロールのY座標を取得します。")]
		LocationY,

		/// <summary>
		/// 深度を指定します。
		/// </summary>
		[Label("深度")]
		[Variable(VariableValueType.Number)]
		[Description("画像の重なり順を取得します。")]
		Depth,

		/// <summary>
		/// クリック時イベントIDを指定します。
		/// </summary>
		[Label("クリックイベントID")]
		[Variable(VariableValueType.String)]
		[Description("IDで指定したコントロールのクリックイベントのIDを取得します。")]
		ClickEventId,

		/// <summary>
		/// カーソル到達時イベントIDを指定します。
		/// </summary>
		[Label("エンターイベントID")]
		[Variable(VariableValueType.String)]
		[Description("IDで指定したコントロールのエンターイベントのIDを取得します。")]
		EnterEventId,
	}
}
