/*
 * When an invitation is cancelled, closes every popup on the root control that holds a
 * character-invite dialog.
 */
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesClientHtml.View;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml.Command
{
    /// <summary>
    /// 招待のキャンセルを処理し、開いている招待のダイアログを閉じます。
    /// </summary>
    [ConsumerType(typeof(CancelMessage))]
    public class CancelMessageConsumer : CancelMessageConsumerBase
    {
        protected override void CloseInviteWindow()
        {
            // The matching popups are copied to a list before any is closed, so the loop does not
            // enumerate the root's controls while they change.
            foreach (var popup in BindManager.Instance.WebView.RootControl.Controls.OfType<Popup>()
                .Where(p => p.Controls.OfType<DialogView>().Any(d => d.NotifyWindowType == NotifyWindowType.CharacterInvite)).ToList())
            {
                popup.Close(false);
            }
        }
    }
}
