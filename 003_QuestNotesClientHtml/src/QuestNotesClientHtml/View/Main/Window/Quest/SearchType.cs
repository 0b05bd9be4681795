namespace QuestNotesClientHtml.View.Main.Window.Quest
{
    /// <summary>
    /// Only Search, OwnerSearch and TagSearch show the search edit box in QuestSearchWindowView.
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// ピックアップ
        /// </summary>
        Pickup,
        /// <summary>
        /// 新着
        /// </summary>
        New,
        /// <summary>
        /// ランキング
        /// </summary>
        Ranking,
        /// <summary>
        /// 検索
        /// </summary>
        Search,
        /// <summary>
        /// 作者で検索
        /// </summary>
        OwnerSearch,
        /// <summary>
        /// タグで検索
        /// </summary>
        TagSearch,
        /// <summary>
        /// セッション
        /// </summary>
        Session,
    }
}
