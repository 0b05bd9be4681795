/*
 * Event arguments that carry which equip position changed and the id string of the character item
 * involved.
 */
using System;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Model.Character
{
	public class EquipChangeEventArg:EventArgs
	{
		public EquipPositions EquipPosition { get; set; }
		public string CharacterItemId { get; set; }

		public EquipChangeEventArg(EquipPositions position, string id)
		{
			this.EquipPosition = position;
			this.CharacterItemId = id;
		}
	}
}
