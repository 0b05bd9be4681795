namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 誰でも使える基本アクション・基本リアクション（攻撃、移動、回避等）の行使データを表します。
    /// </summary>
    public interface IDefaultAction
    {
    }
}
