namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 取得するイベント変数データの種類です。
	/// </summary>
	public enum EventVariableType
	{
		/// <summary>
		/// 引数を指定します。
		/// </summary>
		[Label("引数")]
		[Description("イベント呼び出し時に指定された値を指定します。")]
		[Variable(VariableValueType.String)]
		Argument,

		/// <summary>
		/// 戻り値を指定します。
		/// </summary>
		[Label("戻り値")]
		[Description("イベント終了時に設定する値を指定します。")]
		[Variable(VariableValueType.String)]
		Return,
	}
}
