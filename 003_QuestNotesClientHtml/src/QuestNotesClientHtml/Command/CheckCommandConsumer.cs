/*
 * Shows the check window for a check command and keeps the shown window as the command's
 * CheckWindow.
 */
using QuestNotesClientHtml.View.Main.Window.Check;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;

namespace QuestNotesClientHtml.Command
{
    /// <summary>
    /// 判定コマンドを処理し、判定ウィンドウを表示します。
    /// </summary>
    [ConsumerType(typeof(CheckCommand))]
    public class CheckCommandConsumer : CheckCommandConsumerBase
    {
        protected override void ShowCheckWindow()
        {
            // 判定ウィンドウを表示する
            CheckWindowView.Show(this);
            // Assigned after Show returns, so it takes the instance current at that point.
            this.CheckWindow = CheckWindowView.Instance;
        }
    }
}
