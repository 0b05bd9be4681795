namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 取得する環境変数データの種類です。
	/// </summary>
	public enum EnvironmentVariableType
	{
		/// <summary>
		/// 自分自身のキャラクターIDを指定します。
		/// </summary>
		[Variable(VariableValueType.String)]
		[Description("任意の変数に自分のキャラクターIDを代入します")]
		[Label("自分のキャラクターID")]
		OwnCharacterId,

		/// <summary>
		/// 起動者のキャラクターIDを指定します。
		/// </summary>
		[Variable(VariableValueType.String)]
		[Label("イベント起動者のID")]
		[Description("任意の変数にイベントを起動したキャラクターIDを代入します")]
		InvokerCharacterId,

		/// <summary>
		/// ボードIDを指定します。
		/// </summary>
		[Label("ボードID")]
		[Description("任意の変数に現在のボードIDを代入します")]
		[Variable(VariableValueType.String)]
		BoardId,

		/// <summary>
		/// シナリオIDを指定します。
		/// </summary>
		[Label("シナリオID")]
		[Variable(VariableValueType.String)]
		[Description("任意の変数に現在プレイしているシナリオIDを代入します")]
		ScenarioId,

		/// <summary>
		/// ユーザーIDを指定します。
		/// </summary>
		[Variable(VariableValueType.String)]
		[Description("任意の変数に自分のユーザーIDを代入します")]
		[Label("自分のユーザーID")]
		OwnerId,

		/// <summary>
		/// ラウンド数を指定します。
		/// </summary>
		[Variable(VariableValueType.Number)]
		[Description("任意の変数に現在のラウンド数を代入します（非アクティブシーンの場合は0）")]
		[Label("ラウンド")]
		Round,

		/// <summary>
		/// 名誉点を指定します。
		/// </summary>
		[Description("自分のユーザーの名誉点を代入します")]
		[Label("名誉点")]
		[Variable(VariableValueType.Number)]
		Honor,

		/// <summary>
		/// アプリケーション種別を指定します。
		/// </summary>
		[Label("アプリ種別")]
		[Description("アプリ種別を代入します。")]
		[Variable(VariableValueType.String)]
		Client,
	}
}
