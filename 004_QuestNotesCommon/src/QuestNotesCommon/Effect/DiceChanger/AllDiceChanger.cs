/*
 * Replaces every die in a roll with a new value from the base class's ChangeDice, and builds the
 * text that describes this change.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect.DiceChanger
{
    /// <summary>
    /// 全てのダイスを変更するダイス変更。
    /// </summary>
    [Description("全てのダイスを変更します。")]
    [Header("全てのダイス")]
    public class AllDiceChanger
        : DiceChangerBase
    {
        /// <summary>
        /// 変更処理を行います。
        /// </summary>
        /// <param name="dices">対象のダイスの一覧。</param>
        /// <returns>対象の変更後のダイスの一覧を返します。</returns>
        public override IEnumerable<int> Change(IEnumerable<int> dices)
        {
            // The input values are ignored, and ChangeDice is called once for each die, so the
            // result has as many entries as the input. ToList makes those calls immediately, so
            // enumerating the result again does not call ChangeDice again.
            return dices.Select(p => this.ChangeDice()).ToList();
        }

        /// <summary>
        /// このオブジェクトの文字列表現を返します。
        /// </summary>
        /// <param name="isPast">過去形にするかを指定します。</param>
        /// <returns>このインスタンスの文字列表現。</returns>
        public override string ToString(bool isPast)
        {
            return "全てのダイスを" + this.GetToText(isPast);
        }
    }
}
