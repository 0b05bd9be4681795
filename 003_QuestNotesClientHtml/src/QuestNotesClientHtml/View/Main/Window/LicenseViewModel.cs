/*
 * A bindable view model with three boolean flags and a message string; it has no logic.
 */
using PhoneGapSharpCore.Json;

namespace QuestNotesClientHtml.View.Main.Window
{
	public class LicenseViewModel : PhoneGapSharpCore.StructuralObjectBase
	{
		[Bindable]
		public bool BroadcastEnabled { get; set; }
		[Bindable]
		public bool FanfictionEnabled { get; set; }
		[Bindable]
		public bool ReprintEnabled { get; set; }
		[Bindable]
		public string Message { get; set; }
	}
}
