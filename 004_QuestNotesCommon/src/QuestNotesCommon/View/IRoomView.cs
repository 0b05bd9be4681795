namespace QuestNotesCommon.View
{
    /// <summary>
    /// 入室しているルームのチャットビューのインターフェースです。
    /// </summary>
    public interface IRoomView : ILogView
    {
    }
}
