/*
 * Data holder that bundles a character's base record with its item list and skill list, and is
 * marked with Bridge.Reflectable.
 */
using System.Collections.Generic;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model.Character
{
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;

[Bridge.Reflectable]
public class CharacterSource
{
	public CharacterBase CharacterBase { get; set; }
	public List<CharacterItem> CharacterItems { get; set; }
	public List<CharacterSkill> CharacterSkills { get; set; }

	/// <summary>
	/// Both lists start empty rather than null, while CharacterBase stays null until a caller sets
	/// it.
	/// </summary>
	public CharacterSource()
	{
		this.CharacterItems = new List<CharacterItem>();
		this.CharacterSkills = new List<CharacterSkill>();
	}
}
}
