/*
 * Passes logs whose speaker Id equals CharacterId, so logs with no speaker, such as system
 * messages, fail.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Log.LogFilter
{
	[Header("発言者ID")]
	[Description("発言者のIDでフィルターします。")]
	public class FromLogFilter : LogFilterBase
	{
		[Description("キャラクターIDを指定します。")]
		[Header("キャラクターID")]
		public string CharacterId { get; set; }

		protected override bool IsFilteredActual(ILogFilterContext context)
		{
			if (context.Character == null)
			{
				//発言者がいない場合、通過しない
				return false;
			}

			return context.Character.Id == this.CharacterId;
		}

		public override string ToString()
		{
			return string.Format("発言者[{0}]からのメッセージ{1}", this.CharacterId, GetConnectString());
		}
	}
}
