/*
 * Holds which system control to act on and which operation to perform, defaulting to the board and
 * Show; ToString renders both choices through GetText.
 */
using QuestNotesCommon.Attribute;
using System.ComponentModel;

namespace QuestNotesCommon.Command
{
	using CategoryAttribute = QuestNotesCommon.Attribute.CategoryAttribute;
	using DescriptionAttribute = QuestNotesCommon.Attribute.DescriptionAttribute;
	/// <summary>
	/// システムコントロール(ラベル、グループ等)についてのコントロール
	/// </summary>
	[Header("システムコントロールの操作")]
	[Description("システムコントロールを操作します。")]
	[Category("コントロール")]
	public class SystemControlCommand : CommandBase
	{
		/// <summary>
		/// コントロールの種類
		/// </summary>
		[Header("コントロール")]
		[Description("コントロールの種類を設定します。")]
		public SystemControlType ControlType
		{
			get;
			set;
		}

		/// <summary>
		/// コントロールのコマンドタイプ
		/// </summary>
		[Header("タイプ")]
		[Description("操作の種類を設定します。")]
		public SystemControlCommandType ControlCommandType
		{
			get;
			set;
		}

		public SystemControlCommand()
		{
			ControlType = SystemControlType.Board;
			ControlCommandType = SystemControlCommandType.Show;
		}

		public override string ToString()
		{
			// Both enum values go through GetText for the listing text.
			return string.Format("[{0}]　対象：{1}　{2}", Name, ControlType.GetText(), ControlCommandType.GetText());
		}

	}



}
