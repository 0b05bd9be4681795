namespace QuestNotesCommon.Model.Board
{
    /// <summary>
    /// 移動通知タイプ
    /// </summary>
    public enum MoveNotificationType 
    {
        /// <summary>
        /// 通知しない
        /// </summary>
        None,

        /// <summary>
        /// 片道（移動先の地点から見ることを指す。）
        /// </summary>
        OneWay,

        /// <summary>
        /// 往復
        /// </summary>
        Both,
    }   
}
