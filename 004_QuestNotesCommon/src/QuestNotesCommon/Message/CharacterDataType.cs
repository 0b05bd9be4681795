namespace QuestNotesCommon.Message
{
    /// <summary>
    /// キャラクターデータタイプ
    /// </summary>
    public enum CharacterDataType
    {
        /// <summary>
        /// メッセージ
        /// </summary>
        Message,

        /// <summary>
        ///説明
        /// </summary>
        Description,

        /// <summary>
        ///サムネイル
        /// </summary>
        Thumbnail,

        /// <summary>
        /// 一時サムネイル
        /// </summary>
        TempThumbnail,

        /// <summary>
        /// 一時顔アイコンid
        /// </summary>
        TempFaceIconIds,

        /// <summary>
        /// 画像
        /// </summary>
        Image,

        /// <summary>
        ///イラストレーター
        /// </summary>
        Illustrator,

        /// <summary>
        ///AI
        /// </summary>
        AI,

        /// <summary>
        /// AI反応
        /// </summary>
        AIReaction,

        /// <summary>
        /// AIデフォルト
        /// </summary>
        AIDefault,

        /// <summary>
        /// ホームポイント
        /// </summary>
        HomePoint,

        /// <summary>
        /// イベント位置
        /// </summary>
        EventPosition,

        /// <summary>
        /// 共有可能かどうか
        /// </summary>
        IsShareable,

        /// <summary>
        /// フレーズ
        /// </summary>
        Phrase,

        /// <summary>
        /// 盤面通知者
        /// </summary>
        BoardNotifier,

        /// <summary>
        /// 操作対象キャラクター
        /// </summary>
        OperateFor,

        /// <summary>
        /// プライベート中
        /// </summary>
        IsInPrivate,

        /// <summary>
        /// ログイン状態
        /// </summary>
        LoginStatus,

        /// <summary>
        /// 盤面上の役割
        /// </summary>
        Role,

        /// <summary>
        /// ライセンス
        /// </summary>
        License,
    }
}
