namespace QuestNotesClientHtml.View
{
    /// <summary>
    /// 一時的なパネルのインターフェイス
    /// 閉じられたときにパネルコンテナから取り除かれます。
    /// </summary>
    public interface ITemporaryPanel
    {
    }
}
