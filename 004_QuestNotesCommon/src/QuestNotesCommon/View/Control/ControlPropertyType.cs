namespace QuestNotesCommon.View.Control
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// コントロールのプロパティ種別です。
	/// </summary>
	public enum ControlPropertyType
	{
		/// <summary>
		/// 座標のXです。
		/// </summary>
		[Label("X座標")]
		[Description("対象を上下に移動させます。")]
		LocationX,

		/// <summary>
		/// 座標のYです。
		/// </summary>
		[Label("Y座標")]
		[Description("対象を左右に移動させます。")]
		LocationY,

		/// <summary>
		/// 横幅です。
		/// </summary>
		[Label("横")]
		[Description("対象を横のサイズを変更します。")]
		Width,

		/// <summary>
		/// 縦幅です。
		/// </summary>
		[Label("縦")]
		[Description("対象を縦のサイズを変更します。")]
		Height,

		/// <summary>
		/// 不透明度です。
		/// </summary>
		[Label("不透明")]
		[Description("透明度を変更します。0（透明）～1（不透明）の数値を小数点まで含め使用できます。")]
		Opacity,
	}
}
