using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 座標の指定をするコマンドを表します。
    /// </summary>
    public interface ILocationCommand
    {
        /// <summary>
        /// X座標を取得します。
        /// </summary>
        VariableProperty<int> LocationX { get; }

        /// <summary>
        /// Y座標を取得します。
        /// </summary>
        VariableProperty<int> LocationY { get; }
    }
}
