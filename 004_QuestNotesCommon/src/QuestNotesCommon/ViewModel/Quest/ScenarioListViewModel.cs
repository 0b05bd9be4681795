namespace QuestNotesCommon.ViewModel.Quest
{
	using QuestNotesCommon.Attribute;

	/// <summary>
	/// シナリオの種類です。
	/// </summary>
	public enum ScenarioType
	{
		/// <summary>
		/// なしです。
		/// </summary>
		[Label("-")]
		None,

		/// <summary>
		/// シングルシナリオです。
		/// </summary>
		[Label("シングル")]
		Single,

		/// <summary>
		/// マルチシナリオです。
		/// </summary>
		[Label("マルチ")]
		Multi,

		/// <summary>
		/// パブリックシナリオです。
		/// </summary>
		[Label("パブリック")]
		Public,

		/// <summary>
		/// すべてです(絞り込みなし、None の別名)。
		/// </summary>
		All = None
	}

	/// <summary>
	/// 検索種類です。
	/// </summary>
	public enum SearchQueryType
	{
		/// <summary>
		/// 検索語句です。
		/// </summary>
		[Label("キーワード")]
		Search,

		/// <summary>
		/// マスターです。
		/// </summary>
		[Label("マスター")]
		Owner,

		/// <summary>
		/// ハッシュタグです。
		/// </summary>
		[Label("タグ")]
		Tag,

		/// <summary>
		/// 検索語句です(Search の別名)
		/// </summary>
		QuestSearch = Search,

		/// <summary>
		/// マスターです(Owner の別名)
		/// </summary>
		OwnerSearch = Owner,

		/// <summary>
		/// ハッシュタグです(Tag の別名)
		/// </summary>
		TagSearch = Tag
	}
}
