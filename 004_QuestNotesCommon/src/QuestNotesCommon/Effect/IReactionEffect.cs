using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 対象のアクションに作用するリアクションのエフェクトを表します。
    /// </summary>
    public interface IReactionEffect : IEffect
    {
        /// <summary>
        /// 対象のアクションにエフェクトを適用します。
        /// </summary>
        /// <param name="currentData">実行中のリアクション</param>
        /// <param name="action">対象のアクション</param>
        /// <returns>対象のアクションの処理をやり直す必要がある場合はtrue</returns>
        bool Apply(IActionData currentData, IActionData action);
    }
}
