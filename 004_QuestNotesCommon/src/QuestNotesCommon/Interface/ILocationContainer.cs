using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Interface
{
    /// <summary>
    /// 地点を持っているコンテナのインターフェース
    /// </summary>
    public interface ILocationContainer
    {
        /// <summary>
        /// 地点を取得する。
        /// </summary>
        /// <param name="characterId">キャラクターId</param>
        /// <returns>地点</returns>
        Location? GetLocation(string characterId);

        /// <summary>
        /// 遠隔を計算する。
        /// </summary>
        /// <param name="characterId">キャラクターId</param>
        /// <param name="target">対象</param>
        /// <returns>距離</returns>
        int GetDistance(string characterId, ITargetHolder target);

        /// <summary>
        /// 地点の在席キャラクターを取得する。
        /// </summary>
        /// <param name="location">地点</param>
        /// <returns>キャラクターの列挙</returns>
        IEnumerable<Character> GetAttendCharactersByLocation(Location location);
    }
}
