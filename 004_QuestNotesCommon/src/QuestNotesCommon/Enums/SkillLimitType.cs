/*
 * Skill use limit with labels: none, once per quest or once per scene; None is zero.
 */
using System;

namespace QuestNotesCommon.Enums
{
	//特技制限
	public enum SkillLimitType
	{
		[QuestNotesCommon.Attribute.Label("なし")]
		None = 0,
		[QuestNotesCommon.Attribute.Label("1クエスト1回")]
		Quest,
		[QuestNotesCommon.Attribute.Label("1シーン1回")]
		Scene,

		/// <summary>
		/// NoLimit aliases None.
		/// </summary>
		NoLimit = None
	}
}
