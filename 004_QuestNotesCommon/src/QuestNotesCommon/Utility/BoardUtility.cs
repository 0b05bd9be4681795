/*
 * Helpers for board ids and board tiles.
 */
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Utility
{
    /// <summary>
    /// ボードに関するユーティリティ
    /// </summary>
    public static class BoardUtility
    {
        /// <summary>
        /// 経路探索で隣の地点として受け入れる条件
        /// </summary>
        public enum AcceptableNeighbors
        {
            /// <summary>
            /// 全ての地点
            /// </summary>
            All,

            /// <summary>
            /// チップのある地点（キャラクターがいても通り抜ける）
            /// </summary>
            Tip,

            /// <summary>
            /// チップがあり、通り抜けられないキャラクターやオブジェクトのいない地点
            /// </summary>
            noCharacterObject,
        }

        /// <summary>
        /// 入室時に付けられた個別ボードの接尾辞（「@キャラクターID」）を除いた、元のボードIDを取得します。
        /// </summary>
        /// <param name="boardId">入室したボードのID</param>
        /// <returns>元のボードID</returns>
        public static string GetOriginalBoardId(this string boardId)
        {
            // Null and empty ids are returned as they are.
            if (string.IsNullOrEmpty(boardId))
            {
                return boardId;
            }

            // The cut is made at the first "@": "forest@c12" gives "forest" and "a@b@c" gives "a",
            // unlike PrivateId, which keeps only the text after the last "@".
            var index = boardId.IndexOf("@");
            if (index < 0)
            {
                return boardId;
            }
            return boardId.Substring(0, index);
        }

        /// <summary>
        /// 現在のボードで指定した地点にチップがあるかを判定します。
        /// </summary>
        /// <param name="location">地点</param>
        /// <returns>チップがある場合はtrue</returns>
        public static bool HasTip(Location location)
        {
            // Delegates to the Location extension, so callers that hold only BoardUtility can test
            // tiles.
            return location.HasTip();
        }
    }
}
