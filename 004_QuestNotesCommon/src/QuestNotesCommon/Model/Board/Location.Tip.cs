/*
 * Decides whether the current board has a tip at this location: the last tip the scene lists for
 * the spot wins, including a delete marker, and only otherwise does the board data decide.
 */
using System.Linq;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Board
{
    public partial struct Location
    {
        /// <summary>
        /// 現在のボードでこの地点にチップがあるかを判定します。
        /// シーンで配置・削除されたチップを優先し、なければボードデータのチップを参照します。
        /// </summary>
        /// <returns>チップがある場合はtrue</returns>
        public bool HasTip()
        {
            // A struct's this cannot be captured in a lambda, so a copy is used inside the
            // predicates.
            var location = this;
            if (UserDataManager.Character != null && UserDataManager.Character.Board != null)
            {
                var tip = UserDataManager.Scene.GetTips().LastOrDefault(p => p.Location == location);
                if (tip != null)
                {
                    // A delete marker hides a tip even if the board data has one at this location.
                    return !tip.IsDelete;
                }
            }

            var boardData = UserDataManager.BoardData;
            return boardData != null && boardData.TipDataList.Any(p => p.Location == location);
        }
    }
}
