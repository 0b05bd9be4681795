namespace QuestNotesCommon.ViewModel.Editor
{
	/// <summary>
	/// データ選択ウィンドウの種類です。
	/// </summary>
	public enum DataSelectorType
	{
		/// <summary>
		/// キャラクターです。
		/// </summary>
		Character,

		/// <summary>
		/// スキルです。
		/// </summary>
		Skill,

		/// <summary>
		/// アイテムです。
		/// </summary>
		Item,

		/// <summary>
		/// アクションスキルです。
		/// </summary>
		SkillAction,

		/// <summary>
		/// リアクションスキルです。
		/// </summary>
		SkillReaction,

		/// <summary>
		/// 能力スキルです。
		/// </summary>
		SkillPassive
	}
}
