namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// エフェクトを表します。
    /// </summary>
    public interface IEffect
    {
    }
}
