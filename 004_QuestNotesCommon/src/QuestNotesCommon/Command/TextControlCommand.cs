/*
 * Holds the settings for creating or changing a text control: its content, its font size (default
 * 20) and its color string; the target ID and operation type come from ControlCommandBase.
 */
using System.ComponentModel;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
	using CategoryAttribute = QuestNotesCommon.Attribute.CategoryAttribute;
	using DescriptionAttribute = QuestNotesCommon.Attribute.DescriptionAttribute;
	[Header("テキストコントロールの操作")]
	[Description("テキストコントロールを操作します。")]
	[Category("コントロール")]
	public class TextControlCommand : ControlCommandBase
	{
		/// <summary>
		/// テキストを取得または設定する
		/// </summary>
		[Header("テキスト")]
		[Description("表示するテキストを指定します。")]
		public VariableProperty<string> Content
		{
			get;
			set;
		}

		/// <summary>
		/// サイズを取得または設定する
		/// </summary>
		[Header("文字サイズ")]
		[Description("文字サイズを設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
		public VariableProperty<double> Size
		{
			get;
			set;
		}

		/// <summary>
		/// 色を取得または設定する
		/// </summary>
		[Header("色")]
		[Description("文字の色を設定します。")]
		public string Color
		{
			get;
			set;
		}

		public override string ToString()
		{
			// The text content appears in the listing only for Create.
			if (this.Type == ControlCommandBase.ControlCommandType.Create)
			{
				return string.Format("[{0}]　ID：{1} 操作:{2} 「{3}」", this.Name, TargetId, Type.GetText(), Content);
			}
			else
			{
				return string.Format("[{0}]　ID：{1} 操作:{2}", this.Name, TargetId, Type.GetText());
			}
		}

		/// <summary>
		/// Color is a plain string, while Size and Content are variable properties assigned from
		/// literals.
		/// </summary>
		public TextControlCommand()
		{
			Size = 20;
			Color = "#ff000000";
			Content = "";
		}

	}



}
