using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ウィンドウコマンドで表示させるウィンドウの種類
    /// </summary>
    public enum WindowCommandType
    {
        /// <summary>
        /// 移動先を選択するウィンドウを表示する
        /// </summary>
        [Label("移動")]
        NavigateWindow,

        /// <summary>
        /// ルームを表示する
        /// </summary>
        [Label("ルーム")]
        RoomOpen,

        /// <summary>
        /// 値のIDのクエストのウィンドウを表示する
        /// </summary>
        [Label("クエスト")]
        QuestOpen,

        /// <summary>
        /// クエスト検索ウィンドウを表示する
        /// </summary>
        [Label("クエスト検索")]
        QuestSearchOpen,

        /// <summary>
        /// ボード検索ウィンドウを表示する
        /// </summary>
        [Label("ボード検索")]
        MarkSearchOpen,

        /// <summary>
        /// パーティー検索を表示する
        /// </summary>
        [Label("パーティー検索")]
        PartySearchOpen,

        /// <summary>
        /// フレンド検索を表示する
        /// </summary>
        [Label("フレンド検索")]
        FriendSearchOpen,

        /// <summary>
        /// 倉庫を表示する
        /// </summary>
        [Label("倉庫")]
        BufferOpen,

        /// <summary>
        /// クラフトウィンドウを表示する
        /// </summary>
        [Label("クラフト")]
        CraftOpen,

        /// <summary>
        /// 値のIDのキャラクターの詳細を表示する
        /// </summary>
        [Label("キャラクター詳細")]
        CharacterOpen,

        /// <summary>
        /// 値のIDのアイテムの詳細を表示する
        /// </summary>
        [Label("アイテム詳細")]
        ItemOpen,

        /// <summary>
        /// 値のIDのスキルの詳細を表示する
        /// </summary>
        [Label("スキル詳細")]
        SkillOpen,

        /// <summary>
        /// 値のURLのRSSを表示する
        /// </summary>
        [Label("RSS")]
        RssOpen,

        /// <summary>
        /// 値のURLのお知らせを表示する
        /// </summary>
        [Label("お知らせ")]
        NoticeOpen,

        /// <summary>
        /// カスタマイズウィンドウを表示する
        /// </summary>
        [Label("カスタマイズ")]
        CustomizeOpen,

        /// <summary>
        /// キャラクターパネルを表示する
        /// </summary>
        [Label("キャラクターパネル")]
        CharacterPanelOpen,

        /// <summary>
        /// アイテムパネルを表示する
        /// </summary>
        [Label("アイテムパネル")]
        ItemPanelOpen,

        /// <summary>
        /// パーティーパネルを表示する
        /// </summary>
        [Label("パーティーパネル")]
        PartyPanelOpen,

        /// <summary>
        /// アイテム作成パネルを表示する
        /// </summary>
        [Label("アイテム作成パネル")]
        ItemCreatePanelOpen,

        /// <summary>
        /// スキル作成パネルを表示する
        /// </summary>
        [Label("スキル作成パネル")]
        SkillCreatePanelOpen,

        /// <summary>
        /// 設定パネルを表示する
        /// </summary>
        [Label("設定パネル")]
        ConfigPanelOpen,

        /// <summary>
        /// ユーザーパネルを表示する
        /// </summary>
        [Label("ユーザーパネル")]
        UserPanelOpen,

        /// <summary>
        /// ログパネルを表示する
        /// </summary>
        [Label("ログパネル")]
        LogPanelOpen,

        /// <summary>
        /// ルームパネルを表示する
        /// </summary>
        [Label("ルームパネル")]
        RoomPanelOpen,

        /// <summary>
        /// フレンドパネルを表示する
        /// </summary>
        [Label("フレンドパネル")]
        FriendPanelOpen,

        /// <summary>
        /// ニュースパネルを表示する
        /// </summary>
        [Label("ニュースパネル")]
        NewsPanelOpen,

        /// <summary>
        /// ブックマークパネルを表示する
        /// </summary>
        [Label("ブックマークパネル")]
        BookmarkPanelOpen,
    }
}
