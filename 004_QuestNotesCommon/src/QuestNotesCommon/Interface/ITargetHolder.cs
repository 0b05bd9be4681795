using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 対象を保持するオブジェクトのインターフェースを表す。
    /// </summary>
    public interface ITargetHolder
    {
        /// <summary>
        /// 場所を取得または設定する。
        /// </summary>
        Location Location { get; set; }

        /// <summary>
        /// 対象キャラクターを取得または設定する。
        /// </summary>
        string TargetCharacterId { get; set; }
    }
}
