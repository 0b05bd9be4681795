using System;

namespace QuestNotesCommon.Enums
{
	//状態異常種類
	public enum ConditionType
	{
		//なし
		[QuestNotesCommon.Attribute.Label("なし")]
		[QuestNotesCommon.Attribute.Description("")]
		None = 0,

		//アクション不可
		[QuestNotesCommon.Attribute.Label("アクション不可")]
		[QuestNotesCommon.Attribute.Description("スキルやアイテムを含むアクションができません。")]
		Action,

		//移動不可
		[QuestNotesCommon.Attribute.Label("移動不可")]
		[QuestNotesCommon.Attribute.Description("移動を行う行動ができません。")]
		Move,

		//スキル不可
		[QuestNotesCommon.Attribute.Label("スキル不可")]
		[QuestNotesCommon.Attribute.Description("スキルの使用ができません。")]
		Skill,

		//Will使用不可
		[QuestNotesCommon.Attribute.Label("Will使用不可")]
		[QuestNotesCommon.Attribute.Description("Willの使用を含む行動ができません。")]
		Will,

		//リアクション不可
		[QuestNotesCommon.Attribute.Label("リアクション不可")]
		[QuestNotesCommon.Attribute.Description("スキルやアイテムを含むリアクションができません。")]
		Reaction,

		//ファンブル増加
		[QuestNotesCommon.Attribute.Label("ファンブル増加")]
		[QuestNotesCommon.Attribute.Description("ファンブルをする確率が50%になります。")]
		Fumble,

		//物理スキル不可
		[QuestNotesCommon.Attribute.Label("物理スキル不可")]
		[QuestNotesCommon.Attribute.Description("物理スキルの使用ができません。")]
		Arts,

		//魔法スキル不可
		[QuestNotesCommon.Attribute.Label("魔法スキル不可")]
		[QuestNotesCommon.Attribute.Description("魔法の使用ができません。")]
		Spell,

		//ステルス
		[QuestNotesCommon.Attribute.Label("ステルス")]
		[QuestNotesCommon.Attribute.Description("パーティー以外のプレイヤーから見えなくなります。")]
		Stealth,
	}
}
