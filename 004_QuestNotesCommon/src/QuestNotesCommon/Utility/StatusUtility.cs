/*
 * Gives the CP cost of raising a base status by one, and the CP refunded when lowering it, both
 * from one step formula.
 */
namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// 基礎ステータスの成長に使うCPを扱うユーティリティ
    /// </summary>
    public static class StatusUtility
    {
        /// <summary>
        /// 必要CPが1増えるステータスの間隔
        /// </summary>
        private const int CostStep = 5;

        /// <summary>
        /// ステータスを現在値から1上げるのに必要なCPを取得します。
        /// 6から10までは2CP(リセット時の6から初期値の10まで、ひとつのステータスにつき8CP)、以降5ごとに1CP増えます。
        /// </summary>
        /// <param name="value">現在のステータス値</param>
        public static int GetRequipreNextCP(int value)
        {
            if (value < 0)
            {
                value = 0;
            }
            // The cost is value / 5 + 1: values 5 to 9 cost 2, 10 costs 3 and 15 costs 4. Negative
            // values are clamped to 0 and cost 1.
            return value / CostStep + 1;
        }

        /// <summary>
        /// ステータスを現在値から1下げた時に戻るCPを取得します(1下の値から上げた時に必要なCP)。
        /// </summary>
        /// <param name="value">現在のステータス値</param>
        public static int GetRequiprePrevisouCP(int value)
        {
            // The refund equals the cost of the step being undone, so lowering from 10 returns
            // GetRequipreNextCP(9) = 2.
            return GetRequipreNextCP(value - 1);
        }
    }
}
