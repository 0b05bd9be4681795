using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// キャラクターのステータス補正を変更するエフェクトを表します。
    /// </summary>
    public interface IRevisionEffect : IEffect
    {
        /// <summary>
        /// キャラクターの補正データにエフェクトを反映します。
        /// </summary>
        /// <param name="character">エフェクトを持つキャラクター</param>
        /// <param name="revisionData">反映先の補正データ</param>
        void SetRevision(Character character, RevisionData revisionData);
    }
}
