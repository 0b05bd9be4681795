namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 他の型の別名として、編集可能なタイミングだけを変えて同じ機能を提供する型を表します。
    /// </summary>
    public interface IAlias
    {
    }
}
