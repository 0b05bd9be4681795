/*
 * Two hooks a panel implements, one for being shown, one for being closed.
 */
namespace QuestNotesClientHtml.View
{
    /// <summary>
    /// パネルのインターフェイス
    /// </summary>
    public interface IPanel
    {
        void OnShowed();

        void OnClosed();
    }
}
