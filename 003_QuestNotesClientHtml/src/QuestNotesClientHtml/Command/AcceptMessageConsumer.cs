/*
 * Handles an accepted invitation for the HTML client, and when a trade starts it opens a trade
 * window aimed at the given character.
 */
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesClientHtml.View.Main.Window.Trade;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesClientHtml.Command
{
    /// <summary>
    /// 招待の承諾を処理し、トレードが始まればトレードウィンドウを表示します。
    /// </summary>
    [ConsumerType(typeof(AcceptMessage))]
    public class AcceptMessageConsumer : AcceptMessageConsumerBase
    {
        protected override void AcceptTradeStart(Character character)
        {
            // The object initializer sets TargetId on the window's existing content view before
            // Show, so the trade view opens with its partner's id.
            new WindowView<TradeWindowView>() { WindowContent = { TargetId = character.Id } }.Show();
        }
    }
}
