using QuestNotesCommon.Command;

namespace QuestNotesCommon.View.Control
{
	/// <summary>
	/// コントロールのインターフェースです。
	/// </summary>
	public interface IControl
	{
		/// <summary>
		/// ID を取得または設定します。
		/// </summary>
		string Id { get; set; }

		/// <summary>
		/// 横幅を取得または設定します。
		/// </summary>
		double Width { get; set; }

		/// <summary>
		/// 縦幅を取得または設定します。
		/// </summary>
		double Height { get; set; }

		/// <summary>
		/// 座標の X を取得または設定します。
		/// </summary>
		double LocationX { get; set; }

		/// <summary>
		/// 座標の Y を取得または設定します。
		/// </summary>
		double LocationY { get; set; }

		/// <summary>
		/// 不透明度を取得または設定します。
		/// </summary>
		double Opacity { get; set; }

		/// <summary>
		/// 深度を取得または設定します。
		/// </summary>
		int Depth { get; set; }

		/// <summary>
		/// クリック時処理命令を取得または設定します。
		/// </summary>
		ControlCommandBase Command { get; set; }

		/// <summary>
		/// 表示されているかを取得または設定します。
		/// </summary>
		bool IsVisible { get; set; }

		/// <summary>
		/// コントロールの種類を取得または設定します。
		/// </summary>
		ControlType Type { get; set; }
	}
}
