namespace QuestNotesCommon.Dependency
{
    /// <summary>
    /// クライアントが動作している端末の種類です。
    /// 小文字にした名前が端末IDとしてサーバーに送られます。
    /// </summary>
    public enum Devices
    {
        /// <summary>
        /// 不明です。
        /// </summary>
        None,

        /// <summary>
        /// ブラウザです。
        /// </summary>
        Web,

        /// <summary>
        /// HTMLクライアントを載せたアプリです。
        /// </summary>
        HtmlApp,

        /// <summary>
        /// iOSです。
        /// </summary>
        iOS,

        /// <summary>
        /// Silverlightです。
        /// </summary>
        Silverlight,
    }
}
