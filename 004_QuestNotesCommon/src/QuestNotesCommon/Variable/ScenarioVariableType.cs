namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 取得するシナリオデータの種類です。
	/// </summary>
	public enum ScenarioVariableType
	{
		/// <summary>
		/// 名前を指定します。
		/// </summary>
		[Label("シナリオ名")]
		[Description("参照されたシナリオの名前を代入します。")]
		[Variable(VariableValueType.String)]
		Name,
		
		/// <summary>
		/// マスターのユーザーIDを指定します。
		/// </summary>
		[Label("マスターID")]
		[Variable(VariableValueType.String)]
		[Description("参照されたシナリオのマスターのユーザーIDを代入します")]
		Master,
		
		/// <summary>
		/// クリア済みかを指定します。
		/// </summary>
		[Description("参照されたシナリオがクリア済みかを代入します。")]
		[Variable(VariableValueType.Boolean)]
		[Label("クリア済み")]
		State,
		
		/// <summary>
		/// 指定した変数の値を取得します。
		/// </summary>
		[Variable(VariableValueType.String)]
		[Label("変数")]
		[Description("参照されたシナリオの変数の値を代入します。")]
		Variable,
		
		/// <summary>
		/// アクセス数を取得します。
		/// </summary>
		[Variable(VariableValueType.Number)]
		[Label("アクセス数")]
		[Description("参照されたシナリオのアクセス数を代入します")]
		Count,
	}
}
