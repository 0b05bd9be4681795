/*
 * Adds GetLocation to any ILocationCommand. It resolves LocationX and LocationY against the given
 * event and packs them into a Location. BoardEffectCommandConsumer uses it to place its action.
 */
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 座標の指定をするコマンドの拡張
    /// </summary>
    public static class ILocationCommandExtend
    {
        /// <summary>
        /// 座標を取得
        /// </summary>
        public static Location GetLocation(this ILocationCommand locationCommand, EventInvoker invoker)
        {
            var x = locationCommand.LocationX.GetActualValue(invoker);
            var y = locationCommand.LocationY.GetActualValue(invoker);
            return new Location(x,y);
        }
    }
}
