/*
 * Character kinds, each tagged with a label and a description attribute for display; values run in
 * declaration order from Human at zero to Other at ten.
 */
using System;

namespace QuestNotesCommon.Enums
{
	//キャラクター種類
	public enum CharacterType
	{
		/// <summary>
		/// Human is zero, so an unset value reads as Human.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("人系")]
		[QuestNotesCommon.Attribute.Description("人間や亜人種などの人型のキャラクターです。")]
		Human = 0,
		[QuestNotesCommon.Attribute.Label("鳥系")]
		[QuestNotesCommon.Attribute.Description("翼を持ち空を飛ぶキャラクターです。")]
		Bird,
		[QuestNotesCommon.Attribute.Label("獣系")]
		[QuestNotesCommon.Attribute.Description("動物など獣などのキャラクターです。")]
		Beast,
		[QuestNotesCommon.Attribute.Label("悪魔系")]
		[QuestNotesCommon.Attribute.Description("")]
		Deamon,
		[QuestNotesCommon.Attribute.Label("不死系")]
		[QuestNotesCommon.Attribute.Description("")]
		Undead,
		[QuestNotesCommon.Attribute.Label("虫系")]
		[QuestNotesCommon.Attribute.Description("")]
		Insect,
		[QuestNotesCommon.Attribute.Label("植物系")]
		[QuestNotesCommon.Attribute.Description("")]
		Plant,
		[QuestNotesCommon.Attribute.Label("無形系")]
		[QuestNotesCommon.Attribute.Description("")]
		Inanimate,
		[QuestNotesCommon.Attribute.Label("竜系")]
		[QuestNotesCommon.Attribute.Description("")]
		Dragon,
		[QuestNotesCommon.Attribute.Label("水棲系")]
		[QuestNotesCommon.Attribute.Description("")]
		Aquatic,
		/// <summary>
		/// Values follow declaration order, so inserting a member before Other renumbers every
		/// member after it and changes any stored int value.
		/// </summary>
		[QuestNotesCommon.Attribute.Label("その他")]
		[QuestNotesCommon.Attribute.Description("")]
		Other
	}
}
