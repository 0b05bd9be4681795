using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Media
{
    /// <summary>
    /// サウンド操作
    /// </summary>
    public enum SoundOperation
    {
        /// <summary>
        /// 再生
        /// </summary>
        /// <remarks>
        /// 再生または、一時停止中・消音中のサウンドを再開します。
        /// </remarks>
        [Label("再生")]
        [Description("再生または、一時停止中・消音中のサウンドを再開します。")]
        Play,

        /// <summary>
        /// 停止
        /// </summary>
        [Label("停止")]
        [Description("再生を止めます。")]
        Stop,

        /// <summary>
        /// 消音
        /// </summary>
        [Label("消音")]
        [Description("音量をなくします。")]
        Mute,

        /// <summary>
        /// 一時停止
        /// </summary>
        [Label("一時停止")]
        [Description("再生を現在の位置で止めます。")]
        Pause,
    }
}
