using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Effect.ValueModifier
{
    /// <summary>
    /// エフェクトの値を補正するものを表します。
    /// </summary>
    public interface IValueModifier
    {
        /// <summary>
        /// 補正を適用します。
        /// </summary>
        /// <param name="action">アクションデータ。</param>
        /// <param name="effectData">エフェクトのデータ。</param>
        /// <param name="value">対象の値。</param>
        /// <returns>補正した値。</returns>
        int Apply(IActionData action, EffectData effectData, int value);

        /// <summary>
        /// 文字列の表現を取得します。
        /// </summary>
        /// <param name="statusText">ステータスのテキスト。</param>
        /// <param name="valueText">値テキスト。</param>
        /// <returns>作成したテキスト。</returns>
        string ToString(string statusText, string valueText);

        /// <summary>
        /// 値を持つエフェクトの実行時に使用する値の式を取得します。
        /// </summary>
        /// <param name="character">このValueを持つエフェクトの主。</param>
        /// <param name="effectData">このValueを持つエフェクトのデータ。</param>
        /// <returns>値の式。</returns>
        string ToExpression(Character character, EffectData effectData);
    }
}
