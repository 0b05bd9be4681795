namespace QuestNotesCommon.Variable
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// 取得する日時データの種類です。
	/// </summary>
	public enum DateTimeVariableType
	{
		/// <summary>
		/// 年を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の年を指定します")]
		[QuestNotesCommon.Attribute.Label("年")]
		Year,

		/// <summary>
		/// 月を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の月を指定します")]
		[QuestNotesCommon.Attribute.Label("月")]
		Month,

		/// <summary>
		/// 日を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の日を指定します")]
		[QuestNotesCommon.Attribute.Label("日")]
		Day,

		/// <summary>
		/// 曜日を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の曜日（日曜日=0）を指定します")]
		[QuestNotesCommon.Attribute.Label("曜日")]
		DayOfWeek,

		/// <summary>
		/// 時を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の時を指定します")]
		[QuestNotesCommon.Attribute.Label("時")]
		Hour,

		/// <summary>
		/// 分を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の分を指定します")]
		[QuestNotesCommon.Attribute.Label("分")]
		Minute,

		/// <summary>
		/// 秒を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在の秒を指定します")]
		[QuestNotesCommon.Attribute.Label("秒")]
		Second,

		/// <summary>
		/// ミリ秒を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("現在のミリ秒を指定します")]
		[QuestNotesCommon.Attribute.Label("ミリ秒")]
		Millisecond,

		/// <summary>
		/// ログイン時間からの経過した秒を指定します
		/// </summary>
		[QuestNotesCommon.Attribute.Variable(VariableValueType.Number)]
		[QuestNotesCommon.Attribute.Description("ログインからの秒数を指定します")]
		[QuestNotesCommon.Attribute.Label("ログインからの秒数")]
		FromLogin,
	}
}
